// The scene and prefab builders: scenes and prefabs are not files here, so these author just the objects
// and references that the game's code uses, as the editor would have saved them.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class GameScenes
{
    // Each area of the game authors its own panels, templates, prefabs and scenes in its own file (example/*.cs).
    static partial void RegisterAreas();
    /// <summary>
    /// Each area's file implements these partial methods. By the language's rules, an unimplemented
    /// partial method is removed along with every call to it, so its panel stays a bare
    /// RectTransform.
    /// </summary>
    static partial void BuildEaselPanel(GameObject panel);
    static partial void BuildInspectorPanel(GameObject panel);
    static partial void BuildEconomyPanel(GameObject panel);
    static partial void BuildGameMenuPanel(GameObject panel);
    static partial void BuildWinPanel(GameObject panel);
    static partial void BuildLosePanel(GameObject panel);
    static partial void BuildCreditsPanel(GameObject panel);
    static partial void BuildSpeechTemplates(SpeechBubbleManager speech);
    static partial void BuildMainMenuExtras(GameObject camera, GameObject menu3d, MainMenuUI menu);

    /// <summary>
    /// This list is zipped with ActTitles in SceneTransitionerPrefab. Zip stops at the shorter
    /// array, so both must keep the same length and order: "Act1.1" pairs with ("Act I", "An empty
    /// gallery").
    /// </summary>
    public static readonly string[] Acts = { "Act1.1", "Act2.1", "Act2.2", "Act3.1", "Act3.2", "Act3.3", "Act3.4" };

    // The title and subtitle that the curtains show before each act.
    public static readonly (string title, string subTitle)[] ActTitles =
    {
        ("Act I", "An empty gallery"), ("Act II", "The quiet ones"), ("Act II", "The old ways"), ("Act III", "Less is more"),
        ("Act III", "The masters"), ("Act III", "Around the fire"), ("Act III", "Made by hand"),
    };

    /// <summary>
    /// Each prefab key and the "main" scene is registered with a builder method, not a built
    /// object. RegisterAreas runs last, so area files can add their own keys after these.
    /// </summary>
    public static void Register()
    {
        Host.RegisterPrefab("Singleton/SceneTransitioner", SceneTransitionerPrefab);
        Host.RegisterPrefab("Singleton/Wardrobe", WardrobePrefab);
        Host.RegisterPrefab("Singleton/TranslationStore", TranslationStorePrefab);
        Host.RegisterPrefab("UI/Canvas", UICanvasPrefab);
        Host.RegisterScene("main", () => MainMenuScene());
        RegisterAreas();
    }

    /// <summary>
    /// The Set chain fills the transitioner's fields by name. The two curtains, the act text panel
    /// and its title and subtitle texts, and the audience are children of the root. The chain ends
    /// on the root GameObject, which also gets the tree translator.
    /// </summary>
    static GameObject SceneTransitionerPrefab()
    {
        var root = new GameObject("SceneTransitioner");
        var transitioner = root.AddComponent<SceneTransitioner>();
        var panel = root.Child("ActTextPanel", typeof(RectTransform));
        var audience = root.Add<AudienceController>("Audience");
        // The audience has two sources: the loop source on the Audience object itself, and the end
        // source on its End child.
        audience.audienceLoopSource = audience.gameObject.AddComponent<AudioSource>();
        audience.audienceEndSource = audience.gameObject.Child("End").AddComponent<AudioSource>();
        audience.MenuIntro = Host.NewAudioClip("MenuIntro", 2);
        audience.audienceStartVolume = 0.6f; audience.audienceMusicVolume = 0.3f; audience.fadeSpeed = 0.5f;
        transitioner.mainShot = new AudioMixerSnapshot { name = "Main" };
        // Each TransitionText combines an act name with its titles; for example, "Act2.2" gets
        // ("Act II", "The old ways").
        return transitioner
            .Set("lCurtain", root.Add<Animator>("LeftCurtain"))
            .Set("rCurtain", root.Add<Animator>("RightCurtain"))
            .Set("actTextPanel", panel.transform)
            .Set("transitionTextTitle", panel.Add<Text>("Title"))
            .Set("transitionTextSubtitle", panel.Add<Text>("Subtitle"))
            .Set("transitionText", Acts.Zip(ActTitles, (a, t) => new TransitionText { actName = a, title = t.title, subTitle = t.subTitle }).ToArray())
            .gameObject.AddComponent<TranslateObjectTreeOnLoad>().gameObject;
    }

    /// <summary>
    /// One hat object is made per HatCode name, in the enum's value order. The sound and unlock
    /// arrays run parallel to it, so index i means the same hat in all three.
    /// </summary>
    static GameObject WardrobePrefab()
    {
        var root = new GameObject("Wardrobe");
        var wardrobe = root.AddComponent<Wardrobe>();
        wardrobe.hats = System.Enum.GetNames(typeof(Wardrobe.HatCode)).Select(n => new GameObject(n)).ToArray();
        wardrobe.hatSounds = wardrobe.hats.Select(h => Host.NewAudioClip(h.name, 1)).ToArray();
        // A new bool array starts all false, so every hat begins locked.
        wardrobe.unlockedHats = new bool[wardrobe.hats.Length];
        wardrobe.hatAudio = root.AddComponent<AudioSource>();
        root.AddComponent<TranslateObjectTreeOnLoad>();
        return root;
    }

    /// <summary>
    /// Eight panel children are made and stored in UISystem fields of the same names. They are then
    /// read back and passed to the area builders, so each field must hold a GameObject. The
    /// mainMenu panel is created but gets no builder here.
    /// </summary>
    static GameObject UICanvasPrefab()
    {
        var root = new GameObject("Canvas");
        root.AddComponent<Canvas>();
        root.AddComponent<TranslateObjectTreeOnLoad>();
        var ui = root.AddComponent<UISystem>();
        foreach (var panel in new[] { "easel", "paintingInspector", "economyOverviewUI", "mainMenu", "gameMenu", "winPanel", "losePanel", "creditsUI" })
            ui.Set(panel, root.Child(panel, typeof(RectTransform)));
        // Get returns an object, so each panel is cast back to GameObject before it is passed on.
        BuildEaselPanel((GameObject)ui.Get("easel"));
        BuildInspectorPanel((GameObject)ui.Get("paintingInspector"));
        BuildEconomyPanel((GameObject)ui.Get("economyOverviewUI"));
        BuildGameMenuPanel((GameObject)ui.Get("gameMenu"));
        BuildWinPanel((GameObject)ui.Get("winPanel"));
        BuildLosePanel((GameObject)ui.Get("losePanel"));
        BuildCreditsPanel((GameObject)ui.Get("creditsUI"));
        var speech = root.Add<SpeechBubbleManager>("Speech");
        ui.speechManager = speech;
        // The five templates are children of Speech, each with its instance component, stored in
        // the manager's fields by name.
        speech.Set("speechBubblePrefab", speech.gameObject.Child("SpeechBubble").Inactive().AddComponent<SpeechBubbleInstance>())
            .Set("notificationPrefab", speech.gameObject.Child("Notification").Inactive().AddComponent<InformationInstance>())
            .Set("hatUnlockPrefab", speech.gameObject.Child("HatUnlock").Inactive().AddComponent<InformationInstance>())
            .Set("bidPrefab", speech.gameObject.Child("Bid").Inactive().AddComponent<BidInstance>())
            .Set("billsPrefab", speech.gameObject.Child("Bills").Inactive().AddComponent<BillsInstance>());
        // These run only after the template fields are filled; the notification templates are
        // built first, then the area's speech templates.
        BuildNotificationTemplates(speech);
        BuildSpeechTemplates(speech);
        return root;
    }

    /// <summary>
    /// The "MainCamera" tag lets Unity's Camera.main find this camera.
    /// </summary>
    public static GameObject MainCamera()
    {
        var cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.AddComponent<CameraWaver>();
        cam.AddComponent<CameraController>();
        return cam;
    }

    /// <summary>
    /// Each button is wired to a MainMenuUI method by name. The panels the menu toggles are kept as
    /// RectTransform fields, and the finished MainMenuUI is returned.
    /// </summary>
    public static MainMenuUI MainMenuScene()
    {
        var camera = MainCamera();
        var menu3d = new GameObject("3DMainMenu", typeof(Canvas), typeof(GraphicRaycaster));
        menu3d.layer = LayerMask.NameToLayer("3D UI");
        menu3d.AddComponent<bl_UMGOptions>();
        var menu = menu3d.AddComponent<MainMenuUI>();
        var buttons = menu3d.Child("Buttons", typeof(RectTransform));
        menu.buttonsPanel = (RectTransform)buttons.transform;
        // Only Continue is also stored in a field; the other buttons are reached through their
        // handlers alone.
        menu.continueButton = buttons.Button("Continue", menu, "OnContinueButtonPressed");
        buttons.Button("Start", menu, "OnStartButtonPressed");
        buttons.Button("Settings", menu, "OnSettingsButtonPressed");
        buttons.Button("Endless", menu, "OnEndlessButtonPressed");
        buttons.Button("Exit", menu, "OnExitButtonPressed");
        var confirm = menu3d.Child("ConfirmStart", typeof(RectTransform));
        menu.confirmStartPanel = (RectTransform)confirm.transform;
        confirm.Button("Confirm", menu, "OnConfirmStartButtonPressed");
        confirm.Button("Cancel", menu, "OnConfirmStartButtonCanceled");
        var settings = menu3d.Child("Settings", typeof(RectTransform));
        menu.settingsPanel = (RectTransform)settings.transform;
        settings.Button("Apply", menu, "OnApplyButtonPressed");
        // NextHat is stored as a RectTransform, and it carries a Button and FindWardrobe.
        var nextHat = menu3d.Child("NextHat", typeof(RectTransform), typeof(Button), typeof(FindWardrobe));
        menu.nextHatButton = (RectTransform)nextHat.transform;
        var tree = menu3d.Add<EndlessOptionTree>("EndlessOptions");
        // These names use underscores, unlike Acts, because they are the tree's field names. Their
        // buttons get no target or handler here.
        foreach (var act in new[] { "Act1_1", "Act2_1", "Act2_2", "Act3_1", "Act3_2", "Act3_3", "Act3_4", "Toggle" })
            tree.Set(act, tree.gameObject.Button(act, null, null));
        tree.gameObject.Button("Close", menu, "OnOptionTreeClosed");
        menu.Set("endlessOptionTree", tree);
        // The extras run last because they use settingsPanel and nextHatButton, which are assigned
        // above.
        BuildMainMenuExtras(camera, menu3d, menu);
        return menu;
    }
}
