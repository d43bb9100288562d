// Winning and losing acts, the critic, the endings (J27–J30): the win, lose and credits panels of the UI canvas (and
// its AudioTripController), the critic prefab "Special.<agentName>", the acts' progression trackers, the lose scene
// and the ending scenes ("ActWin3.1".."ActWin3.4") with their visitor prefabs.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class GameScenes
{
    public static readonly string[] Endings = { "ActWin3.1", "ActWin3.2", "ActWin3.3", "ActWin3.4" };
    public static readonly string[] Visitors = { "Anna", "Bruno" };

    // The critics (Special.<name>), the visitors of the endings, the ending scenes and the lose scene.
    public static void RegisterEndings()
    {
        Host.RegisterPrefab("AIAgents/Special.Narcisse", () => CriticPrefab("Narcisse", SteamIntegration.Achivement.CompleteAct1, "Act2.1"));
        Host.RegisterPrefab("AIAgents/Special.Aurelie", () => CriticPrefab("Aurelie", SteamIntegration.Achivement.CompleteAct1, "Act2.2"));
        Host.RegisterPrefab("AIAgents/Special.Bastien", () => CriticPrefab("Bastien", SteamIntegration.Achivement.CompleteAct2_1, "Act3.1", "Act3.2"));
        Host.RegisterPrefab("AIAgents/Special.Colette", () => CriticPrefab("Colette", SteamIntegration.Achivement.CompleteAct2_2, "Act3.3", "Act3.4"));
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

    // The critic: walks in along the act's NavPath, looks at a painting, leaves, then reviews it with its Lua script; its review
    // leads to the next act, or offers two (each open once its faction's fame is reached).
    public static GameObject CriticPrefab(string agentName, SteamIntegration.Achivement achievement, string nextLevel, string secondaryNextLevel = null)
    {
        var root = new GameObject("Special." + agentName, typeof(NavMeshAgent));
        root.GetComponent<NavMeshAgent>().speed = 3.5f;
        root.Add<Animator>("Model");
        var critic = root.AddComponent<ProgressionAgentController>();
        critic.criticVoiceSource = root.AddComponent<AudioSource>();
        critic.Set("luaFile", "Critic.lua").Set("nextLevel", nextLevel).Set("sprite", Resources.Load<Sprite>("UI/Portraits/" + agentName))
            .Set("achievementToTrigger", achievement).Set("uiNextLevelButtonText", "Next act")
            .Set("uiStyle", new WinUIConfiguration { title = "The critic has spoken", imageText = agentName + " reviewed", imageIndex = 0 });
        if (secondaryNextLevel != null)
            critic.Set("twoOptions", true).Set("secondaryNextLevel", secondaryNextLevel)
                .Set("uiNextLevelButtonText", ActTitles[System.Array.IndexOf(Acts, nextLevel)].subTitle)
                .Set("uiSecondaryNextLevelButtonText", ActTitles[System.Array.IndexOf(Acts, secondaryNextLevel)].subTitle);
        root.AddComponent<TranslateObjectTreeOnLoad>();
        return root;
    }

    // The tracker of an Act 1 or 2: the critic comes at 0.6 fame of either faction (with two agents, each faction sends its
    // own); money running out loses the act.
    public static BasicProgressionTracker CriticTracker(GameObject act, AICustomerPersona.Faction faction1, AICustomerPersona.Faction faction2,
        string agentName = "Narcisse", string agentNameAdditional = "Aurelie", bool useTwoAgents = false) =>
        act.AddComponent<BasicProgressionTracker>().Set("fameForProgression", 0.6f).Set("loseSceneName", "ActLoseBroke")
            .Set("agentName", agentName).Set("agentNameAdditional", agentNameAdditional).Set("useTwoAgents", useTwoAgents)
            .Set("faction1", faction1).Set("faction2", faction2)
            .Set("progressSprite", Resources.Load<Sprite>("UI/Progress"));

    // The tracker of an Act 3: euphoria past 0.9 fame of the faction, then the win scene at full fame.
    public static WinProgressionTracker EuphoriaTracker(GameObject act, AICustomerPersona.Faction faction, string winLevel, SteamIntegration.Achivement achievement) =>
        act.AddComponent<WinProgressionTracker>().Set("faction", faction).Set("winLevelName", winLevel).Set("achievementToTrigger", achievement);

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
        var sequencer = new GameObject("EndGameSequencer").AddComponent<EndGameSequencer>()
            .Set("epilogueText", epilogue.Select(t => new EndScreenTextSequencePart { text = t, duration = 1 }).ToArray())
            .Set("autoTransition", true).Set("autoTransitionWaitTime", autoTransitionWaitTime);
        sequencer.gameObject.AddComponent<TranslateObjectTreeOnLoad>();
        return sequencer;
    }
}
