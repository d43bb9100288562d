// Painting (J08–J15): the easel panel of the UI canvas, and builders for the painting objects of an act scene (the easel,
// the wall slots, the player, the camera on its rail, the floor and the placement bounds). Build the act's ActManager
// (with its DayCycle) before the player: the player's controller waits on DayCycle.instance.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static partial class GameScenes
{
    // The palette's 24 colours: black, two greys and 21 hues round the colour wheel (the score adds white as colour 0).
    public static readonly Color[] Palette = new[] { Color.black, new Color(0.33f, 0.33f, 0.33f), new Color(0.66f, 0.66f, 0.66f) }
        .Concat(Enumerable.Range(0, 21).Select(i => Hue(i / 21f))).ToArray();

    // A saturated colour of the hue (0..1 round the wheel).
    static Color Hue(float h)
    {
        float Channel(float c) => 0.15f + 0.75f * Mathf.Clamp01(c);
        return new Color(Channel(Mathf.Abs(h * 6f - 3f) - 1f), Channel(2f - Mathf.Abs(h * 6f - 2f)), Channel(2f - Mathf.Abs(h * 6f - 4f)));
    }

    // The painted canvas's size in pixels, standing portrait.
    public const int EaselCanvasWidth = 240, EaselCanvasHeight = 320;

    // The easel panel: CanvasPainterUI on the panel; the painted canvas (RawImage, CanvasPainter and the three brush tools,
    // 240 x 320 pixels, bottom left at the screen's centre less (120, 160)) under its portrait anchor, a landscape anchor
    // turned a quarter; tool toggles with highlights, colour buttons with Outline (and their sound), the size slider (1–20) and
    // the Done, Clear, Flip and two Close buttons.
    static partial void BuildEaselPanel(GameObject panel)
    {
        var ui = panel.AddComponent<CanvasPainterUI>();
        var portrait = panel.Child("PortraitAnchor", typeof(RectTransform));
        portrait.transform.localPosition = new Vector3(-120, -160, 0);
        var landscape = panel.Child("LandscapeAnchor", typeof(RectTransform));
        landscape.transform.localPosition = new Vector3(160, -120, 0);
        landscape.transform.localRotation = Quaternion.Euler(0, 0, 90);

        var canvasGo = portrait.Child("Canvas", typeof(RectTransform), typeof(RawImage));
        var rt = (RectTransform)canvasGo.transform;
        rt.sizeDelta = new Vector2(EaselCanvasWidth, EaselCanvasHeight);
        rt.pivot = Vector2.zero;
        var painter = canvasGo.AddComponent<CanvasPainter>();
        var basic = canvasGo.AddComponent<BasicBrushTool>();
        basic.paintingSound = canvasGo.AddComponent<AudioSource>();
        var spray = canvasGo.AddComponent<SprayBrushTool>();
        spray.Set("sprayLoopSource", Sound(canvasGo, "SprayLoop", 1)).Set("sprayStartSource", Sound(canvasGo, "SprayStart", 0.2f))
            .Set("sprayEndSource", Sound(canvasGo, "SprayEnd", 0.2f));
        var lazy = canvasGo.AddComponent<LazyBrushTool>().Set("lagCursor", new Texture2D(16, 16)).Set("brushSpeed", 8f);
        lazy.paintingSound = basic.paintingSound;

        var tools = panel.Child("Tools", typeof(RectTransform));
        Toggle ToolToggle(string name)
        {
            var toggle = tools.Add<Toggle>(name);
            toggle.gameObject.AddComponent<Highlighted>().Set("highlightImage", toggle.gameObject.Add<Image>("Highlight"));
            return toggle;
        }
        var toggles = new[] { ToolToggle("Brush"), ToolToggle("Spray"), ToolToggle("SteadyPen") };
        toggles[0].isOn = true;
        void OneOn(Toggle toggle, Toggle a, Toggle b) => toggle.onValueChanged.AddListener(on => { if (on) { a.isOn = false; b.isOn = false; } });
        OneOn(toggles[0], toggles[1], toggles[2]); // one tool on at a time, as their toggle group keeps them
        OneOn(toggles[1], toggles[0], toggles[2]);
        OneOn(toggles[2], toggles[0], toggles[1]);
        painter.Set("paintBrushToggle", toggles[0]).Set("sprayBrushToggle", toggles[1]).Set("lazyBrushToggle", toggles[2])
            .Set("paintBrushTool", basic).Set("sprayBrushTool", spray).Set("lazyBrushTool", lazy)
            .Set("portraitAnchor", (RectTransform)portrait.transform).Set("landscapeAnchor", (RectTransform)landscape.transform)
            .Set("portraitCloseButton", panel.Button("PortraitClose", ui, "OnCloseButtonPressed"))
            .Set("landscapeCloseButton", panel.Button("LandscapeClose", ui, "OnCloseButtonPressed"));
        ((Button)painter.Get("landscapeCloseButton")).gameObject.SetActive(false);

        var colours = panel.Child("Colours", typeof(RectTransform));
        var images = Palette.Select((c, i) =>
        {
            var button = colours.Add<Button>("Colour" + i);
            var image = button.gameObject.AddComponent<Image>();
            image.color = c;
            button.gameObject.AddComponent<Outline>().enabled = false;
            button.onClick.AddListener(() => ui.ChangeBrushColor(image));
            return image;
        }).ToList();

        var slider = panel.Add<Slider>("BrushSize");
        slider.minValue = 1; slider.maxValue = 20; slider.value = 4;
        slider.onValueChanged.AddListener(v => ui.ChangeBrushSize(slider));

        var sound = panel.AddComponent<ChangeColorSound>();
        sound.CCAudioSource = panel.AddComponent<AudioSource>();
        sound.CCSounds = new[] { Host.NewAudioClip("ChangeColour1", 0.3f), Host.NewAudioClip("ChangeColour2", 0.3f) };

        panel.Button("Done", ui, "OnDoneButtonPressed");
        panel.Button("Clear", ui, "OnClearButtonPressed");
        panel.Button("Flip", ui, "OnCanvasFlipButtonPressed");
        ui.Set("canvas", canvasGo.GetComponent<RawImage>()).Set("cursorTexture", new Texture2D(32, 32)).Set("colors", images);
    }

    static AudioSource Sound(GameObject go, string name, float seconds)
    {
        var source = go.Add<AudioSource>(name);
        source.clip = Host.NewAudioClip(name, seconds);
        return source;
    }

    static Material PlainMaterial() => new Material(Shader.Find("Standard"));

    // Returns the easel (layer Interactable, with its own box collider and renderer): the canvas quad mesh and white
    // canvas material its paintings are made from, the spot the player stands at, the camera's look point (1.2 m in front
    // of the canvas) and the point the camera pulls back to while a painting is being placed.
    public static InteractableEasel Easel(Vector3 position, Quaternion rotation)
    {
        var go = new GameObject("Easel", typeof(BoxCollider), typeof(MeshRenderer));
        go.layer = LayerMask.NameToLayer("Interactable");
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.GetComponent<BoxCollider>().size = new Vector3(1, 2, 0.3f);
        go.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0);
        go.GetComponent<MeshRenderer>().material = PlainMaterial();
        var stand = go.Child("Stand");
        stand.transform.localPosition = new Vector3(0, 0, -1);
        var look = go.Child("CamLookPoint");
        look.transform.localPosition = new Vector3(0, 1.4f, -1.2f);
        var place = go.Child("CamPlacementPoint");
        place.transform.localPosition = new Vector3(0, 2, -5);
        var mesh = new Mesh
        {
            vertices = new[] { new Vector3(-0.3f, 1, 0), new Vector3(0.3f, 1, 0), new Vector3(0.3f, 1.8f, 0), new Vector3(-0.3f, 1.8f, 0) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
            triangles = new[] { 0, 1, 2, 2, 3, 0 },
        };
        return go.AddComponent<InteractableEasel>().Set("interactionTransform", stand.transform).Set("camLookPoint", look.transform)
            .Set("camPlacementPoint", place.transform).Set("canvasMesh", mesh).Set("canvasMaterial", PlainMaterial());
    }

    // Returns the wall's PaintingSlotIndexer, holding one gallery slot (BuildGallerySlot: InteractablePainting, box collider on
    // layer Interactable, camera view point) with a switching frame at each position, in order.
    public static PaintingSlotIndexer WallSlots(params Vector3[] positions)
    {
        var wall = new GameObject("Wall");
        var slots = positions.Select(p => SwitchingFrame(BuildGallerySlot(p))).ToArray();
        foreach (var slot in slots) slot.transform.parent.SetParent(wall.transform, true);
        var indexer = wall.AddComponent<PaintingSlotIndexer>();
        indexer.containers = slots;
        return indexer;
    }

    // The slot's frame follows the painting hung there (blank portrait and landscape frames); a landscape one hangs 0.28 higher.
    static InteractablePainting SwitchingFrame(InteractablePainting slot) => slot.Set("switchFrame", true)
        .Set("portraitFrame", slot.transform.parent.gameObject.Child("PortraitFrame")).Set("landscapeFrame", slot.transform.parent.gameObject.Child("LandscapeFrame"));

    // Returns the player (tag Player): MainCharacterController with its AgentActionSystem, NavMeshAgent and NavMeshObstacle
    // (off), the character model's Animator as a child (its head holding the hats) and the pirate dress PirateDresser shows.
    public static MainCharacterController PlayerCharacter(Vector3 position)
    {
        var go = new GameObject("Player", typeof(NavMeshAgent), typeof(NavMeshObstacle));
        go.tag = "Player";
        go.transform.position = position;
        go.GetComponent<NavMeshObstacle>().enabled = false;
        var model = go.Add<Animator>("Model").gameObject;
        CharacterModel(model);
        go.AddComponent<PirateDresser>().pirateStuff = model.Child("PirateStuff");
        return go.AddComponent<MainCharacterController>();
    }

    // Returns the act's main camera (tag MainCamera): CameraController (pan curve 0..1), CameraWaver and CursorSwapper, with
    // a CameraTravelNodes rail whose nodes are the given points.
    public static CameraController ActCamera(Vector3 position, Quaternion rotation, params Vector3[] rail)
    {
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraWaver), typeof(CursorSwapper));
        cam.tag = "MainCamera";
        cam.transform.position = position;
        cam.transform.rotation = rotation;
        var nodes = new GameObject("CameraRail").AddComponent<CameraTravelNodes>();
        foreach (var p in rail) nodes.gameObject.Child("Node").transform.position = p;
        return cam.AddComponent<CameraController>().Set("panTravelCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
    }

    // Returns the camera swapper with a disabled camera at each position (keys 1, 2, ... switch to the main camera, then these).
    public static CameraSwapper CameraSwapper(params Vector3[] positions) =>
        new GameObject("CameraSwapper").AddComponent<CameraSwapper>()
            .Set("cameras", positions.Select(p => { var c = new GameObject("SwapCamera").AddComponent<Camera>(); c.transform.position = p; return c; }).ToList());

    // Returns the trailer camera rig: its "Camera" child (Camera and Animator) plays while left control is held.
    public static TrailerCamera TrailerCamera(Vector3 position)
    {
        var rig = new GameObject("TrailerCamera");
        rig.transform.position = position;
        rig.Child("Camera", typeof(Camera), typeof(Animator));
        var trailer = rig.AddComponent<TrailerCamera>();
        trailer.positionIndicator = rig.Child("PositionIndicator");
        return trailer;
    }

    // Returns the trigger that makes the point the camera rests at, and slowly pans the camera there when the act starts.
    public static InitialCameraPanTrigger InitialCameraPan(Vector3 position, Quaternion rotation)
    {
        var go = new GameObject("InitialCameraPan");
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go.AddComponent<InitialCameraPanTrigger>();
    }

    // Returns the floor: a box collider on layer Walkable, its top at y = 0.
    public static GameObject Floor(float size)
    {
        var go = new GameObject("Floor", typeof(BoxCollider));
        go.layer = LayerMask.NameToLayer("Walkable");
        go.GetComponent<BoxCollider>().size = new Vector3(size, 0.1f, size);
        go.GetComponent<BoxCollider>().center = new Vector3(0, -0.05f, 0);
        return go;
    }

    // Returns the bounds a painting being placed is kept in (off the wall slots): its corners, in order.
    public static PaintingPlacementBoundingBox PlacementBounds(params Vector3[] corners)
    {
        var go = new GameObject("PaintingPlacementBounds");
        foreach (var c in corners) go.Child("Corner").transform.position = c;
        return go.AddComponent<PaintingPlacementBoundingBox>();
    }

    // The gallery room of an act (build its ActManager first): the camera (at (0, 1.6, -6), facing +z) with its image
    // effects on a rail over the room, floor, easel at (2, 0, 0), two wall slots at z = 4, placement bounds, and the player at
    // (0, 0, -2).
    public static void GalleryRoom()
    {
        CameraEffects(ActCamera(new Vector3(0, 1.6f, -6), Quaternion.identity, new Vector3(0, 4, -3)).gameObject);
        Floor(30);
        Easel(new Vector3(2, 0, 0), Quaternion.identity);
        WallSlots(new Vector3(-3, 1.5f, 4), new Vector3(-1, 1.5f, 4));
        PlacementBounds(new Vector3(-4, 0, -4), new Vector3(4, 0, -4), new Vector3(4, 0, 4), new Vector3(-4, 0, 4));
        PlayerCharacter(new Vector3(0, 0, -2));
    }
}
