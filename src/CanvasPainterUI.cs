/*
 * Runs the easel painting panel for one interaction session. BeginSession binds the agent's
 * animator, starts a painting if the easel has none, starts painting, poses the painting for its
 * orientation and notes openTime. The button handlers act on the shared session and painter,
 * adding painting time into the easel's painting measured from openTime. Done can start
 * PaintingPlacer, which hides the panel and lets the player drag the painting onto an empty frame
 * (Fire1) or send it back to the easel (Fire2). Close and placement both report through the
 * session's onFinished and clear session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CanvasPainterUI : MonoBehaviour 
{ 
    public CanvasPainter painter { get; private set; }

    [SerializeField]
    private RawImage canvas;

    [SerializeField]
    private Texture2D cursorTexture;

    /// <summary>
    /// Per-interaction state, set by BeginSession and cleared after close or a successful
    /// placement.
    /// </summary>
    private class Session
    {
        public InteractableEasel easel;
        public AgentInteractionContext agentContext;
        public Action<InteractableEasel.CompletionResult> onFinished;
    }
    private Session session;
    
    /// <summary>
    /// Copies the swatch colours into _colors in list order, selects the first swatch and sets the
    /// brush size from the child Slider, so colors must not be empty.
    /// </summary>
    void Initialize()
    {   
        painter = GetComponentInChildren<CanvasPainter>();
        _colors = colors.ConvertAll(x => x.color).ToArray();

        selectedColor = colors[0];
        painter.color.Value = selectedColor.color;
        selectedColor.GetComponent<Outline>().enabled = true;

        ChangeBrushSize(GetComponentInChildren<Slider>());
    }

    void Update() { }

    void OnDoneButtonPressed()
    {
        // Banks the elapsed time and restarts openTime so it is not counted twice. Placement
        // starts only if some InteractablePainting container is empty.
        session.easel.painting.timeSpent += Time.time - openTime;
        openTime = Time.time;
        if (FindObjectsOfType<InteractablePainting>().Any(x => !x.container.hasPainting))
          StartCoroutine(PaintingPlacer());
    }

    /// <summary>
    /// Hides the children rather than this object, so this component stays active and its coroutine
    /// keeps running.
    /// </summary>
    private void SetVisibility(bool visible)
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(visible);
    }

    private System.Collections.IEnumerator PaintingPlacer() 
    {
        // Pausing is switched off for the whole placement and switched back on at both exits.
        ActManager.inst.pausingEnabled = false;
        ResetCursor(); 
        UISystem.instance.speechManager.inWorld = true;
        painter.passparnim.SetBool ("Painting", false);
        painter.StopPainting();
        
        this.SetVisibility(false);
        // The camera pose is saved so that Fire2 can pan back to it.
        Vector3  curCamPos = CameraController.main.transform.position;
        Quaternion curCamRot = CameraController.main.transform.rotation;
        CameraController.main.PanTowards(session.easel.camPlacementPoint, CameraController.RotationBlendMode.BlendFromToOnly, 1);

        InteractablePainting snap = null;
        Painting painting = session.easel.TakeCurrentPainting();
        while (true)
        {
            RaycastHit hit;
            // snap becomes the frame under the cursor on the Interactable layer, or null if that
            // frame already holds a painting. The previous frame's preview is cleared unless Fire1
            // is held.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, LayerMask.GetMask("Interactable")))
            {
                if (snap != null && !Input.GetButton("Fire1"))
                    snap.UpdateFrame(null);
                snap = hit.transform.GetComponent<InteractablePainting>();
                if (snap != null && snap.container.hasPainting)
                    snap = null;
            }
            else
            {
	            if (snap != null && !Input.GetButton("Fire1"))
		            snap.UpdateFrame(null);
                snap = null;
            }

            if (Input.GetButtonDown("Fire1") && snap)
            {
                // Frames pass between turning the obstacle off and the agent on, so the two
                // navigation components are never enabled together.
                session.agentContext.agent.GetComponent<NavMeshObstacle>().enabled = false;

                yield return null;
                yield return null;
                yield return null;

                session.agentContext.agent.GetComponent<NavMeshAgent>().enabled = true;
                
                painting.isPortrait = painter.isPortrait;
                snap.container.PutPainting(painting);
                snap.UpdateFrame(painting);

                // Finalize gets the stroke record, the palette and a canvas copy. The callback
                // receives the chosen frame, and only afterwards is session cleared.
                var record = painter.TakeStrokeRecord();
                var texture = painter.GetCanvasCopy();
                painting.Finalize(record, _colors, texture);
                this.session.onFinished(new InteractableEasel.CompletionResult() { paintingPlacementLocation = snap });
                session = null;
                SetVisibility(true);
                UISystem.instance.PopPanelState();

                Debug.Log(snap);
                ActManager.inst.pausingEnabled = true;
                yield break;
            }

            // Returns the painting to the easel with the orientation's local pose and resumes
            // painting. openTime is reset so the time spent placing is not counted.
            if (Input.GetButtonDown("Fire2"))
            {
                UISystem.instance.speechManager.inWorld = false;
                
                painting.transform.parent = session.easel.transform;
                session.easel.painting = painting;
                if (session.easel.painting.isPortrait)
                {
                    session.easel.painting.transform.localPosition = Vector3.zero;
                    session.easel.painting.transform.localRotation = Quaternion.identity;
                }
                else
                {
                    session.easel.painting.transform.localPosition = Painting.LandscapeOffset;
                    session.easel.painting.transform.localRotation = Painting.LandscapeRotator;
                }

                CameraController.main.PanTowards(curCamPos, curCamRot, CameraController.RotationBlendMode.BlendFromToOnly, 1);
                SetVisibility(true);
                
                painter.passparnim.SetBool("Painting", true);
                painter.BeginPainting();
            
                openTime = Time.time;
                ActManager.inst.pausingEnabled = true;
                yield break; 
            }

            // Previews on the frame. A landscape painting is rotated by LandscapeRotator and
            // offset in the frame's space, plus 0.28 up when the canvas is landscape and the
            // frame's painting has SwitchFrame set.
            if(snap)
            {
                if (painting.isPortrait)
                {
                    painting.transform.position = snap.transform.position;
                    painting.transform.rotation = snap.transform.rotation;
                }
                else
                {
                    painting.transform.rotation = snap.transform.rotation * Painting.LandscapeRotator;
                    painting.transform.position = snap.transform.position + snap.transform.rotation * (Painting.LandscapeOffset + 
                        (painter.isPortrait || !snap.GetComponentInParent<InteractablePainting>().SwitchFrame ? Vector3.zero : Vector3.up * 0.28f));
                }
                
                snap.UpdateFrame(painting);
            }
            else
            {
                Vector3 intersection;
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                // With no frame hit, the cursor ray meets a horizontal plane at height 1.5. The
                // point is clamped to the bounds at ground level, then lifted back up.
                if (Math3d.LinePlaneIntersection(out intersection, r.origin, r.direction, Vector3.up, Vector3.up * 1.5f))
                {
                    intersection -= Vector3.up * 1.5f;
                    Debug.DrawLine(Vector3.zero, intersection, Color.yellow);
                    intersection = PaintingPlacementBoundingBox.instance.ConstrainToBounds(intersection);
                    intersection += Vector3.up * 1.5f;

                    if (painting.isPortrait)
                    {
                        painting.transform.position = intersection;
                        painting.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(-Camera.main.transform.forward, Vector3.up).normalized, Vector3.up);
                    }
                    else
                    {
                        painting.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(-Camera.main.transform.forward, Vector3.up).normalized, Vector3.up) * Painting.LandscapeRotator;
                        // rotation × inverse(LandscapeRotator) is just the camera-facing rotation,
                        // so the offset is applied in the unrotated facing frame.
                        painting.transform.position = intersection + painting.transform.rotation * Quaternion.Inverse(Painting.LandscapeRotator) * Painting.LandscapeOffset;
                    }
                }
            }

            yield return null;
        }
    }

    void OnClearButtonPressed()
    {
        painter.Clear();
        // Includes the current stretch. With 150 s banked and 40 s since openTime, 190 ≥ 180
        // unlocks the achievement before the counter resets.
        if (session.easel.painting.timeSpent + (Time.time - openTime) >= 180)
        {
            MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.Clear3Min);
        }
        session.easel.painting.timeSpent = 0;
        openTime = Time.time;
    }

    void OnCloseButtonPressed()
    {
        session.easel.painting.timeSpent += Time.time - openTime;
        painter.ResetCache();
        ResetCursor();
        UISystem.instance.speechManager.inWorld = true;
        UISystem.instance.PopPanelState();
        painter.passparnim.SetBool("Painting", false);
        // An empty result means no placement location; the painting stays on the easel.
        this.session.onFinished(new InteractableEasel.CompletionResult());
        this.session = null;
    }

    void ResetCursor()
    {
        Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto);
    }

    void OnClickOutsideUI()
    {
        
    }

    void OnCanvasFlipButtonPressed()
    {
        painter.FlipCanvas();
        // Keeps the painting's orientation flag in sync with the flipped canvas, then re-poses it
        // on the easel.
        session.easel.painting.isPortrait = painter.isPortrait;
        if(session.easel.painting.isPortrait)
        {
            session.easel.painting.transform.localPosition = Vector3.zero;
            session.easel.painting.transform.localRotation = Quaternion.identity;
        }
        else
        {
            session.easel.painting.transform.localPosition = Painting.LandscapeOffset + Vector3.up*0.055f;
            session.easel.painting.transform.localRotation = Painting.LandscapeRotator;
        }
    }

    void OnDisable()
    {
        ResetCursor();
    }

    public void BeginSession(AgentInteractionContext context, InteractableEasel caller, System.Action<InteractableEasel.CompletionResult> onFinished)
    {
        // An existing session is only warned about and then overwritten below.
        if (session != null)
        {
            Debug.LogWarning("Starting new session with old one still around. Did you load a new scene while interacting?");
        }
        painter.passparnim = context.agent.GetComponentInChildren<Animator>();
        // A new painting is started only when the easel has none, and the painter is bound to its
        // renderer; an existing painting keeps its content.
        if (!caller.painting)
        {
            caller.StartNewPainting();
            painter.NewPainting(caller.painting.GetComponent<MeshRenderer>());
        }
        painter.passparnim.SetBool ("Painting", true);
        painter.BeginPainting();

        UISystem.instance.speechManager.inWorld = false;

        session = new Session { agentContext = context, easel = caller, onFinished = onFinished };
        openTime = Time.time;

        this.session.easel.painting.isPortrait = painter.isPortrait;
        if (session.easel.painting.isPortrait)
        {
            session.easel.painting.transform.localPosition = Vector3.zero;
            session.easel.painting.transform.localRotation = Quaternion.identity;
        }
        else
        {
            session.easel.painting.transform.localPosition = Painting.LandscapeOffset + Vector3.up * 0.055f;
            session.easel.painting.transform.localRotation = Painting.LandscapeRotator;
        }
    }

    /// <summary>
    /// Swatch images whose colours form the palette; the index order of _colors follows this list.
    /// </summary>
    [SerializeField]
    private List<Image> colors;
    private Color[] _colors;
    private Image selectedColor;
    /// <summary>
    /// The outline marks the selected swatch. PlayCCSound is sent upwards without requiring a
    /// receiver.
    /// </summary>
    public void ChangeBrushColor(Image col)
    {
        painter.color.Value = col.color;
        SendMessageUpwards("PlayCCSound", SendMessageOptions.DontRequireReceiver);
        if (selectedColor != null)
        {
            selectedColor.GetComponent<Outline>().enabled = false;
        }
        selectedColor = col;
        selectedColor.GetComponent<Outline>().enabled = true;
    }

    public void ChangeBrushSize(Slider slider)
    {
        // A slider value v becomes a size of 2v + 1.
        ChangeBrushSize(slider.value * 2 + 1);
    }

    public void ChangeBrushSize(float size)
    {
        // Forces an odd size: even n becomes n + 1 and odd n stays, so 4 gives 5, 5 gives 5 and
        // 6.4 gives 7.
        painter.brushSize.Value = 2 * (int)(size / 2) + 1;
    }

    public void AlterBrushSize(float alterBy)
    {
        var slider = GetComponentInChildren<Slider>();
        // Clamping keeps the value within the slider's range before the brush size is recomputed.
        slider.value = Mathf.Clamp(slider.value + alterBy, slider.minValue, slider.maxValue);
        ChangeBrushSize(slider);
    }

    private bool firstClickOutsideArea;
    /// <summary>
    /// Start of the current timed stretch, reset whenever time is banked or discarded.
    /// </summary>
    private float openTime;
}
