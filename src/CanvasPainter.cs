/*
 * Lets the user paint with a choice of brush tools into a RenderTexture shown on this RawImage,
 * and mirrors the result onto a world mesh. Each frame LateUpdate passes the mouse position to the
 * current tool, which draws into renderTex. LateUpdate then uses clearShader pass 1 to combine
 * that paint layer with the mesh's original texture into canvasRenderTex, which the mesh displays.
 * A CPU copy in canvasCache is refreshed whenever Fire1 is released and is used to refill
 * renderTex if the GPU texture is not created. The fields set in Initialize must exist, and
 * NewPainting must have run, before LateUpdate, Clear or FlipCanvas can work.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class CanvasPainter : MonoBehaviour
{
    /// <summary>
    /// Passed to each tool on Activate and given the "Portrait" bool whenever the orientation is
    /// applied.
    /// </summary>
    public Animator passparnim;

    /// <summary>
    /// The extra brushes count as enabled exactly while their toggles are interactable, so
    /// EnableLazyBrushTool, EnableSprayTool and DisableExtraBrushes switch them on and off.
    /// </summary>
    public bool IsLazyBrushEnabled => lazyBrushToggle.interactable;
    public bool IsSprayBrushEnabled => sprayBrushToggle.interactable;

    public ObservableValue<Color> color { get; private set; } = new ObservableValue<Color>();
    public ObservableValue<float> brushSize { get; private set; } = new ObservableValue<float>();
    /// <summary>
    /// Paint layer the tools draw into; NewPainting destroys and replaces it for each painting.
    /// </summary>
    public ObservableValue<RenderTexture> renderTex { get; private set; } = new ObservableValue<RenderTexture>();
    /// <summary>
    /// Starts true; FlipCanvas inverts it and moves the canvas between the two anchors.
    /// </summary>
    public bool isPortrait { get; private set; } = true;

    /// <summary>
    /// Combined image assigned as the world mesh's main texture; stays null until NewPainting,
    /// which is why LateUpdate and Clear check it.
    /// </summary>
    private RenderTexture canvasRenderTex;
    /// <summary>
    /// CPU-side copy of the paint layer, read back from renderTex, and blitted into it again when
    /// the GPU texture reports it is not created.
    /// </summary>
    private Texture2D canvasCache;
    /// <summary>
    /// The mesh's main texture taken at NewPainting, used as the base under the paint layer.
    /// </summary>
    private Texture targetCanvas;

    [SerializeField] private Toggle paintBrushToggle = null;
    [SerializeField] private Toggle sprayBrushToggle = null;
    [SerializeField] private Toggle lazyBrushToggle = null;

    [SerializeField] private BrushTool paintBrushTool = null;
    [SerializeField] private BrushTool sprayBrushTool = null;
    [SerializeField] private BrushTool lazyBrushTool = null;

    [SerializeField] private RectTransform portraitAnchor = null;
    [SerializeField] private RectTransform landscapeAnchor = null;

    [SerializeField] private Button portraitCloseButton = null;
    [SerializeField] private Button landscapeCloseButton = null;

    private Material clearShader;
    private RectTransform rectTransform;
    private BrushTool currentTool;
    private RawImage rawImage;
    private StrokeRecorder strokeRecorder;
    /// <summary>
    /// True when the painter is enabled while Fire1 is already held, so that press draws nothing
    /// until it is released.
    /// </summary>
    private bool isWaitingForProperClick = false;

    private void Initialize()
    {
        clearShader = new Material(Shader.Find("Hidden/ClearShader"));
        rectTransform = GetComponent<RectTransform>();
        currentTool = paintBrushTool;
        rawImage = GetComponent<RawImage>();

        // Sized from the rect with truncation, e.g. a 512.7 x 300.2 rect gives a 512 x 300
        // texture, matching the render textures NewPainting makes.
        canvasCache = new Texture2D((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height);

        // Turning a toggle off also fires onValueChanged with false; only the true call switches
        // tools.
        paintBrushToggle.onValueChanged.AddListener((b) => { if (b) { SetTool(paintBrushTool); } });
        sprayBrushToggle.onValueChanged.AddListener((b) => { if (b) { SetTool(sprayBrushTool); } });
        lazyBrushToggle.onValueChanged.AddListener((b) => { if (b) { SetTool(lazyBrushTool); } });

        // Calls a Construct method on every component of this GameObject and its children.
        BroadcastMessage("Construct");

        // Spray and lazy brushes start locked until one of the Enable methods is called.
        lazyBrushToggle.interactable = false;
        sprayBrushToggle.interactable = false;
    }

    private void OnEnable()
    {
        isWaitingForProperClick = Input.GetButton("Fire1");
        Debug.Log(isWaitingForProperClick);
        if (currentTool != null)
        {
            // If the selected extra brush was locked while disabled, switch back to the paint
            // brush via the toggles, whose listener calls SetTool.
            if (currentTool == sprayBrushTool && !IsSprayBrushEnabled)
            {
                sprayBrushToggle.isOn = false;
                paintBrushToggle.isOn = true;
            }
            else if (currentTool == lazyBrushTool && !IsLazyBrushEnabled)
            {
                lazyBrushToggle.isOn = false;
                paintBrushToggle.isOn = true;
            }

            // Resyncs the tool with the current orientation each time the painter is shown.
            currentTool.OnCanvasFlipChange(isPortrait);
        }
    }

    private void Update()
    {
        // Hotkeys for the three tools; locked brushes are skipped, and the currentTool check stops
        // the active tool from being reselected.
        if (Input.GetButtonDown("Tool1") && currentTool != paintBrushTool)
        {
            SetTool(paintBrushTool);
            paintBrushToggle.isOn = true;
        } else if (Input.GetButtonDown("Tool2") && IsSprayBrushEnabled && currentTool != sprayBrushTool)
        {
            SetTool(sprayBrushTool);
            sprayBrushToggle.isOn = true;
        } else if (Input.GetButtonDown("Tool3") && IsLazyBrushEnabled && currentTool != lazyBrushTool)
        {
            SetTool(lazyBrushTool);
            lazyBrushToggle.isOn = true;
        }
    }

    private void LateUpdate()
    {
        if (Input.mouseScrollDelta.y != 0)
        {
            // One wheel notch changes the first Slider found under the grandparent by the scroll
            // delta, e.g. +1 per notch up.
            transform.parent.parent.GetComponentInChildren<Slider>().value += Input.mouseScrollDelta.y;
        }
        
        // If the GPU texture has not been created, create it and restore the last cached paint.
        if (!renderTex.Value.IsCreated())
        {
            renderTex.Value.Create();
            Graphics.Blit(canvasCache, renderTex.Value);
        }

        // On mouse release, snapshot the paint layer into canvasCache; ReadPixels reads from the
        // active render texture, so it is swapped in and the previous one restored.
        if (Input.GetButtonUp("Fire1"))
        {
            RenderTexture oldRT = RenderTexture.active;


            RenderTexture.active = this.renderTex.Value;
            canvasCache.ReadPixels(new Rect(0, 0, canvasCache.width, canvasCache.height), 0, 0);
            canvasCache.Apply();

            RenderTexture.active = oldRT;
        }

        // The frame that releases the held button clears the flag, and drawing proceeds from that
        // frame on.
        if (isWaitingForProperClick)
        {
            if (Input.GetButtonUp("Fire1"))
                isWaitingForProperClick = false;
            else
                return;
        }

        Rect rect = rectTransform.rect;
        // Null camera means screen-space overlay; the tool only draws while the conversion
        // succeeds and gets the rect size to map the local point.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, null, out Vector2 point))
        {
            // strokeRecorder may be null after TakeStrokeRecord until Clear or NewPainting sets a
            // new one.
            currentTool.DrawUpdate(point, new Vector2(rect.width, rect.height), strokeRecorder);
        }

        if (canvasRenderTex != null)
        {
            // Rebuilds the mesh's texture every frame so strokes appear on the world object
            // immediately.
            clearShader.SetTexture("_PaintTex", renderTex.Value);
            Graphics.Blit(targetCanvas, canvasRenderTex, clearShader, 1);
        }
    }

    public void FlipCanvas()
    {
        // Assigns and tests at once: starting from true, the first call sets false and goes to the
        // landscape anchor.
        if (isPortrait = !isPortrait)
        {
            transform.SetParent(portraitAnchor);
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            portraitCloseButton.gameObject.SetActive(true);
            landscapeCloseButton.gameObject.SetActive(false);
        } else
        {
            transform.SetParent(landscapeAnchor);
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            portraitCloseButton.gameObject.SetActive(false);
            landscapeCloseButton.gameObject.SetActive(true);
        }

        // Tool and animator are told the new orientation only after the canvas is reparented.
        currentTool.OnCanvasFlipChange(isPortrait);
        passparnim.SetBool("Portrait", isPortrait);
    }

    public void EnableLazyBrushTool(bool highlight = true)
    {
        lazyBrushToggle.interactable = true;
        // With highlight false the brush is unlocked silently.
        if (highlight) lazyBrushToggle.GetComponent<Highlighted>().Highlight();
    }

    public void EnableSprayTool(bool highlight = true)
    {
        sprayBrushToggle.interactable = true;
        if (highlight) sprayBrushToggle.GetComponent<Highlighted>().Highlight();
    }

    public void DisableExtraBrushes()
    {
        sprayBrushToggle.interactable = false;
        sprayBrushToggle.GetComponent<Highlighted>().UnHighlight();
        lazyBrushToggle.interactable = false;
        lazyBrushToggle.GetComponent<Highlighted>().UnHighlight();
    }

    private void SetTool(BrushTool tool)
    {
        // currentTool must be non-null here; the old tool is deactivated before the new one gets
        // the animator.
        currentTool.Deactivate();
        currentTool = tool;
        currentTool.Activate(passparnim);
    }

    public StrokeRecorder TakeStrokeRecord()
    {
        // Hands the recorder over and drops this class's reference, unlike ReadStrokeRecord, which
        // keeps it.
        StrokeRecorder record = strokeRecorder;
        strokeRecorder = null;
        return record;
    }
    public StrokeRecorder ReadStrokeRecord()
    {
        return strokeRecorder;
    }

    public Texture2D GetCanvasCopy()
    {
        // Returns a new Texture2D that the caller owns, read back from the current paint layer.
        Texture2D copy = new Texture2D(renderTex.Value.width, renderTex.Value.height);

        RenderTexture oldRT = RenderTexture.active;

        RenderTexture.active = this.renderTex.Value;
        copy.ReadPixels(new Rect(0, 0, copy.width, copy.height), 0, 0);
        copy.Apply();

        RenderTexture.active = oldRT;
        return copy;
    }

    public void ResetCache()
    {
        RenderTexture oldRT = RenderTexture.active;

        RenderTexture.active = this.renderTex.Value;
        canvasCache.ReadPixels(new Rect(0, 0, canvasCache.width, canvasCache.height), 0, 0);
        canvasCache.Apply();

        RenderTexture.active = oldRT;
    }

    public void Clear()
    {
        // Caches the paint as it was before clearing.
        ResetCache();
        // Pass 0 with no source overwrites the whole paint layer, and pass 1 then refreshes the
        // mesh texture to match.
        Graphics.Blit(null, renderTex.Value, clearShader, 0);
        if (canvasRenderTex != null)
        {
            Graphics.Blit(targetCanvas, canvasRenderTex, clearShader, 1);
        }
        // Each clear starts a fresh stroke record.
        strokeRecorder = new StrokeRecorder();

        RenderTexture oldRT = RenderTexture.active;


        RenderTexture.active = this.renderTex.Value;
        // Reads back again so the cache now holds the cleared canvas, which is what a lost texture
        // is refilled with.
        canvasCache.ReadPixels(new Rect(0, 0, canvasCache.width, canvasCache.height), 0, 0);
        canvasCache.Apply();

        RenderTexture.active = oldRT;
    }

    public void NewPainting(MeshRenderer worldMesh)
    {
        Debug.Log("Making new painting!");

        // The previous paint layer is destroyed before being replaced.
        if (renderTex.Value != null) Destroy(renderTex.Value);
        renderTex.Value = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24, RenderTextureFormat.ARGB32);
        renderTex.Value.wrapMode = TextureWrapMode.Repeat;
        rawImage.texture = renderTex.Value;

        // Whatever the mesh shows now becomes the base, and the mesh is switched to show the
        // combined texture.
        targetCanvas = worldMesh.material.mainTexture;
        canvasRenderTex = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24);
        canvasRenderTex.wrapMode = TextureWrapMode.Repeat;
        canvasRenderTex.Create();

        worldMesh.material.mainTexture = canvasRenderTex;

        // Clear gives a blank layer, a new stroke record and a matching cache.
        Clear();
    }

    public void NewPainting(MeshRenderer worldMesh, Texture fromSource, StrokeRecorder strokeRecord)
    {
        Debug.Log("Making new painting!");

        if (renderTex.Value != null) Destroy(renderTex.Value);
        renderTex.Value = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24);
        renderTex.Value.wrapMode = TextureWrapMode.Repeat;
        rawImage.texture = renderTex.Value;

        targetCanvas = worldMesh.material.mainTexture;
        canvasRenderTex = new RenderTexture((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height, 24);
        canvasRenderTex.wrapMode = TextureWrapMode.Repeat;

        worldMesh.material.mainTexture = canvasRenderTex;

        // Restores a saved painting: the paint layer is filled from fromSource and the composite
        // is built once, with no Clear.
        Graphics.Blit(fromSource, renderTex.Value);

        clearShader.SetTexture("_PaintTex", renderTex.Value);
        Graphics.Blit(targetCanvas, canvasRenderTex, clearShader, 1);

        // Keeps the caller's stroke record so further strokes extend it.
        strokeRecorder = strokeRecord;
    }
    public void BeginPainting()
    {
        // Activates the current tool and applies the stored orientation to the animator.
        currentTool.Activate(passparnim);
        passparnim.SetBool("Portrait", isPortrait);
    }

    public void StopPainting()
    {
        currentTool.Deactivate();
    }
}
