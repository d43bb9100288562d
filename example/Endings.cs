// Winning and losing acts, the critic, the endings (J27–J30): the win, lose and credits panels of the UI canvas (and
// its AudioTripController), the critic prefab "Special.<agentName>", the acts' progression trackers, the lose scene
// and the ending scenes ("ActWin3.1".."ActWin3.4") with their visitor prefabs.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class GameScenes
{
    public static readonly string[] Endings = { "ActWin3.1", "ActWin3.2", "ActWin3.3", "ActWin3.4" };
    public static readonly string[] Visitors = { "Anna", "Bruno" };

    // The critics (Special.<name>), the visitors of the endings, the ending scenes and the lose scene.
    public static void RegisterEndings()
    {
        Host.RegisterPrefab("AIAgents/Special.Narcisse", () => CriticPrefab("Narcisse", "Act2.1"));
        Host.RegisterPrefab("AIAgents/Special.Aurelie", () => CriticPrefab("Aurelie", "Act2.2"));
        foreach (var v in Visitors) { var name = v; Host.RegisterPrefab("AIAgents/Visitor." + name, () => VisitorPrefab(name)); }
        foreach (var e in Endings) Host.RegisterScene(e, () => EndingScene(2, "The gallery closes its doors.", "Your paintings live on."));
        Host.RegisterScene("ActLoseBroke", LoseScene);
    }

    static Text Label(this GameObject parent, string name, string text = "")
    {
        var t = parent.Add<Text>(name);
        t.text = text;
        return t;
    }

    static Button LabelledButton(this GameObject parent, string name)
    {
        var b = parent.Add<Button>(name);
        b.gameObject.Label("Text", name);
        return b;
    }

    static RectTransform Sized(this GameObject parent, string name, float width, float height)
    {
        var rt = (RectTransform)parent.Child(name, typeof(RectTransform)).transform;
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    // WinUI: title, review text, picture caption, background, the pictures (0: the reviewed painting), the two option
    // buttons and close. The canvas also carries the AudioTripController whose snapshots the Act 3 euphoria uses.
    static partial void BuildWinPanel(GameObject panel)
    {
        var win = panel.AddComponent<WinUI>();
        var painting = panel.Child("PaintingImage", typeof(RectTransform));
        win.Set("title", panel.Label("Title")).Set("content", panel.Label("Content")).Set("imageText", panel.Label("ImageText"))
            .Set("background", panel.Add<Image>("Background"))
            .Set("images", new[] { painting, panel.Child("CriticImage", typeof(RectTransform)) })
            .Set("portrait", painting.Add<RawImage>("Portrait"))
            .Set("leftButton", panel.LabelledButton("Left")).Set("rightButton", panel.LabelledButton("Right"))
            .Set("closeButton", panel.LabelledButton("Close"));
        var trip = panel.transform.parent.gameObject.Add<AudioTripController>("AudioTrip");
        trip.tripShot = new AudioMixerSnapshot { name = "Trip" };
        trip.mainShot = new AudioMixerSnapshot { name = "Main" };
    }

    // LoseUI with its exit button (the lose scene shows the same screen).
    static partial void BuildLosePanel(GameObject panel) => LoseScreen(panel);

    static LoseUI LoseScreen(GameObject parent)
    {
        var lose = parent.AddComponent<LoseUI>();
        parent.Label("Text", "You ran out of money.");
        parent.Button("Exit", lose, "OnExitButtonPressed");
        return lose;
    }

    // CreditsUI: cinematic black bars, the scrolling credits in their viewport, the overlay and the epilogue text.
    static partial void BuildCreditsPanel(GameObject panel)
    {
        var credits = panel.AddComponent<CreditsUI>();
        var viewport = panel.Sized("Viewport", 1920, 400);
        var content = viewport.gameObject.Sized("Content", 1920, 300);
        content.gameObject.Label("Credits", "A game about painting\n\nThanks for playing");
        var overlay = panel.Add<Image>("Overlay");
        overlay.color = Color.black;
        credits.Set("blackbarTop", panel.Sized("BlackbarTop", 1920, 120)).Set("blackbarBot", panel.Sized("BlackbarBot", 1920, 120))
            .Set("creditsScrollViewport", viewport).Set("creditsScrollContent", content)
            .Set("overlayImage", overlay).Set("epilogueText", panel.Label("Epilogue"));
    }

    // The critic: walks in along the act's NavPath, looks at a painting, leaves, then reviews it with its Lua script.
    public static GameObject CriticPrefab(string agentName, string nextLevel, string luaFile = "Critic.lua")
    {
        var root = new GameObject("Special." + agentName, typeof(NavMeshAgent));
        root.GetComponent<NavMeshAgent>().speed = 3.5f;
        root.Add<Animator>("Model");
        var critic = root.AddComponent<ProgressionAgentController>();
        critic.criticVoiceSource = root.AddComponent<AudioSource>();
        critic.Set("luaFile", luaFile).Set("nextLevel", nextLevel).Set("sprite", Resources.Load<Sprite>("UI/Portraits/" + agentName))
            .Set("achievementToTrigger", SteamIntegration.Achivement.CompleteAct1)
            .Set("uiNextLevelButtonText", "Next act")
            .Set("uiStyle", new WinUIConfiguration { title = "The critic has spoken", imageText = agentName + " reviewed", imageIndex = 0 });
        return root;
    }

    // An act that a BasicProgressionTracker (critic at fameForProgression of either faction) or a WinProgressionTracker
    // (Act 3: euphoria, then the win scene) ends: the customers' act objects, the camera with its effects, floor, easel,
    // two wall slots, the player. Day length is short so the bills come soon.
    public static ActManager ProgressionAct(float secondsPerDay, System.Action<GameObject> tracker)
    {
        var spawner = ActCustomerObjects(secondsPerDay, 1, 2);
        spawner.playerExpenses = ActExpenses();
        var cam = ActCamera(new Vector3(0, 1.6f, -6), Quaternion.identity, new Vector3(0, 4, -3));
        var effects = cam.gameObject.AddComponent<CameraEffects>();
        effects.bloom = cam.gameObject.AddComponent<Bloom>();
        effects.waver = cam.GetComponent<CameraWaver>();
        cam.gameObject.AddComponent<ColorCorrectionCurves>();
        Floor(30);
        Easel(new Vector3(2, 0, 0), Quaternion.identity);
        WallSlots(new Vector3(-3, 1.5f, 4), new Vector3(-1, 1.5f, 4));
        PlayerCharacter(new Vector3(0, 0, -2));
        tracker(spawner.gameObject);
        return spawner.GetComponent<ActManager>();
    }

    public static BasicProgressionTracker CriticTracker(GameObject act, AICustomerPersona.Faction faction1, AICustomerPersona.Faction faction2,
        string agentName = "Narcisse", string agentNameAdditional = "Aurelie", bool useTwoAgents = false) =>
        act.AddComponent<BasicProgressionTracker>().Set("fameForProgression", 0.6f).Set("loseSceneName", "ActLoseBroke")
            .Set("agentName", agentName).Set("agentNameAdditional", agentNameAdditional).Set("useTwoAgents", useTwoAgents)
            .Set("faction1", faction1).Set("faction2", faction2)
            .Set("progressSprite", Resources.Load<Sprite>("UI/Progress"));

    public static WinProgressionTracker EuphoriaTracker(GameObject act, AICustomerPersona.Faction faction, string winLevel, float wackynessTime = 20f) =>
        act.AddComponent<WinProgressionTracker>().Set("faction", faction).Set("winLevelName", winLevel)
            .Set("achievementToTrigger", SteamIntegration.Achivement.CompleteAct3_1).Set("wackynessTime", wackynessTime);

    // The lose scene: a camera and the lose screen.
    public static void LoseScene()
    {
        ActCamera(new Vector3(0, 1.6f, -6), Quaternion.identity);
        LoseScreen(new GameObject("LoseCanvas", typeof(Canvas)));
    }

    // A visitor of the ending: walks in, looks at paintings, idles, leaves (EndGameAgentSpawner gives it its controller).
    public static GameObject VisitorPrefab(string name)
    {
        var root = new GameObject("Visitor." + name, typeof(NavMeshAgent));
        root.GetComponent<NavMeshAgent>().speed = 3.5f;
        root.Add<Animator>("Model");
        root.AddComponent<AgentActionSystem>();
        root.AddComponent<IdleSpotSelector>();
        return root;
    }

    // An ending: camera, floor, the path and exit, wall slots filled with the sold paintings, visitors, and the sequencer
    // that fades in, plays the epilogue texts and the credits and goes back to the main menu.
    public static EndGameSequencer EndingScene(float autoTransitionWaitTime, params string[] epilogue)
    {
        ActCamera(new Vector3(0, 1.6f, -6), Quaternion.identity, new Vector3(0, 4, -3));
        Floor(30);
        var navPath = new GameObject("NavPath").AddComponent<NavPath>();
        navPath.path = new[] { new Vector3(0, 0, -12), new Vector3(0, 0, -8), new Vector3(0, 0, -4) }
            .Select((p, i) => { var node = navPath.gameObject.Child("Node" + i); node.transform.position = p; return node.transform; }).ToArray();
        var exit = new GameObject("Exit") { tag = "Exit" };
        exit.AddComponent<Exit>();
        exit.transform.position = navPath.path[2].position;
        foreach (var x in new[] { -3f, -1f, 1f }) BuildGallerySlot(new Vector3(x, 1.5f, 4));
        var filler = new GameObject("PaintingFiller").AddComponent<EndGamePaintingFiller>();
        filler.Set("paintingMesh", new Mesh()).Set("paintingMaterial", new Material(Shader.Find("Standard")));
        var spawner = new GameObject("EndGameAgentSpawner").AddComponent<EndGameAgentSpawner>();
        spawner.Set("agentSpawnLocation", navPath.path[0]).Set("agentSpawnOrder", new[] { "Visitor." }).Set("agentSpawnInterval", 0.2f);
        return new GameObject("EndGameSequencer").AddComponent<EndGameSequencer>()
            .Set("epilogueText", epilogue.Select(t => new EndScreenTextSequencePart { text = t, duration = 1 }).ToArray())
            .Set("autoTransition", true).Set("autoTransitionWaitTime", autoTransitionWaitTime);
    }
}
