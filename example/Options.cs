// Options, languages, looks and hats: the TranslationStore prefab with the game's languages, the options panel (audio
// sliders on the game's mixer, graphics toggles, language dropdown), a camera's image effects, the music starter and the
// ambience, the guest codes, the themed looks, the main menu's extras and the hat objects of a scene (head, hat pickup).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class GameScenes
{
    public static readonly AudioMixer Mixer = new AudioMixer { name = "Master" };

    // Every language key that the game's code names, each a file under Resources/Translation/: the dropdown offers them
    // all, and the guests' keys (typed codes switch to them) must be there for the dropdown to find the current one.
    static TranslationStore TranslationStorePrefab()
    {
        var store = new GameObject("TranslationStore").AddComponent<TranslationStore>();
        store.translations = new[]
        {
            new Translation { primary = true, key = "en-gb", name = "English" },
            new Translation { key = "pi-to", name = "Pirate" },
            new Translation { key = "ja-jp", name = "日本語" },
            new Translation { key = "zh", name = "简体中文" },
            new Translation { key = "zh-td", name = "繁體中文" },
            new Translation { key = "ko", name = "한국어" },
            new Translation { key = "garvivik", name = "Garvivik" },
            new Translation { key = "matt", name = "Velrevia" },
        };
        return store;
    }

    // The image effects on a camera that the graphics options switch (and the colour curves that the Act 3 euphoria turns).
    public static CameraEffects CameraEffects(GameObject cam)
    {
        var fx = cam.AddComponent<CameraEffects>();
        fx.bloom = cam.AddComponent<Bloom>();
        fx.sessao = cam.AddComponent<SESSAO>();
        fx.waver = cam.GetComponent<CameraWaver>();
        fx.frustumJitter = cam.AddComponent<FrustumJitter>();
        cam.AddComponent<ColorCorrectionCurves>();
        return fx;
    }

    // Audio (MusicVolume and MasterVolume sliders, -35..0 dB, each wired to its AudioOptions handler, set by a click), graphics toggles
    // and the language dropdown.
    public static GameObject OptionsPanel(GameObject parent)
    {
        var panel = parent.Child("Options", typeof(RectTransform));
        var audio = panel.Add<AudioOptions>("Audio").Set("sounds", new AudioMixerGroup(Mixer)).Set("music", new AudioMixerGroup(Mixer));
        var music = audio.gameObject.Child("MusicVolume").Add<Slider>("Slider");
        music.onValueChanged.AddListener(_ => audio.ChangeMusicVolume(music));
        var master = audio.gameObject.Child("MasterVolume").Add<Slider>("Slider");
        master.onValueChanged.AddListener(_ => audio.ChangeMasterVolume(master));
        master.transform.parent.localPosition = new Vector3(0, -120, 0); // the row below the music slider's
        foreach (var s in new[] { music, master }) { s.minValue = -35; s.maxValue = 0; s.gameObject.AddComponent<SliderExtra>(); }
        var fx = panel.Add<cameraEffectsOption>("Graphics");
        fx.bloomButton = fx.gameObject.Add<Toggle>("Bloom");
        fx.AOButton = fx.gameObject.Add<Toggle>("AO");
        fx.CameraWaverButton = fx.gameObject.Add<Toggle>("CameraWaver");
        fx.FrustumJitterButton = fx.gameObject.Add<Toggle>("FrustumJitter");
        var language = panel.Add<Dropdown>("Language");
        language.captionText = language.gameObject.Add<Text>("Label");
        language.gameObject.AddComponent<LanguageDropdown>();
        var twitter = panel.Child("Twitter", typeof(RectTransform));
        twitter.Add<TwitterDisconnectButton>("Disconnect");
        twitter.Add<TwitterVisibilityCheckbox>("TwitterVisible");
        return panel;
    }

    public static MusicControl MusicStarter(AudioClip song, params AudioClip[] intro)
    {
        var control = new GameObject("Music").AddComponent<MusicControl>();
        control.song = song;
        control.intro = intro;
        control.musicVolume = 0.8f;
        return control;
    }

    // The act's ambience: a street loop and three sources for the one-shot sounds around it.
    public static AmbienceGenerator Ambience()
    {
        var go = new GameObject("Ambience");
        AudioSource Source(string name) => go.Add<AudioSource>(name);
        return go.AddComponent<AmbienceGenerator>().Set("loopSource", Source("Loop")).Set("clipSource1", Source("Clip1"))
            .Set("clipSource2", Source("Clip2")).Set("clipSource3", Source("Clip3")).Set("loop", Host.NewAudioClip("StreetLoop", 30))
            .Set("oneShots", new[] { Host.NewAudioClip("Bicycle", 2), Host.NewAudioClip("Pigeons", 3) }).Set("intensity", 60);
    }

    // Typing "sillypainter" switches to the first guest, then "wisward" to the second (its enabler starts disabled).
    public static GameObject GuestCodes()
    {
        var go = new GameObject("GuestCodes", typeof(GarvivikEnabler), typeof(VelreviaEnabler));
        go.GetComponent<VelreviaEnabler>().enabled = false;
        return go;
    }

    // Objects shown per theme, as CheckForTheme decides on Start.
    public static GameObject ThemedLooks()
    {
        var looks = new GameObject("Looks");
        looks.Add<CheckForTheme>("Garvivik").enableOnGarvivik = true;
        looks.Add<CheckForTheme>("Velrevia").enableOnVelrevia = true;
        looks.Add<CheckForTheme>("Spooky").enableOnHalloween = true;
        looks.Add<CheckForTheme>("Christmas").enableOnChristmas = true;
        looks.Add<CheckForTheme>("Pirate").enableOnPirate = true;
        var plain = looks.Add<CheckForTheme>("Plain");
        plain.disableOnGarvivik = plain.disableOnVelrevia = plain.disableOnPirate = plain.onIfNoTheme = true;
        return looks;
    }

    // A character model's head: the Wardrobe puts the worn hat on "head_joint".
    static void CharacterModel(GameObject model) => model.Child("Head").Child("head_joint");

    // A hat lying in the scene: a click unlocks it (it is gone once that hat is unlocked).
    public static TestHatUnlocker HatPickup(Wardrobe.HatCode hat, Vector3 position)
    {
        var pickup = new GameObject("HatPickup", typeof(BoxCollider)).AddComponent<TestHatUnlocker>();
        pickup.transform.position = position;
        pickup.hatID = (int)hat;
        return pickup.Set("hatImage", Resources.Load<Sprite>("UI/Hats/" + (int)hat));
    }

    // The main menu's camera effects, options (in the settings panel), music, guest codes, themed looks, title (an image per
    // language that TitleJazzer picks), the character (the guests' models beside the default one, wearing the hat), the
    // painting of the week, the website buttons and the buttons' translated labels.
    static partial void BuildMainMenuExtras(GameObject camera, GameObject menu3d, MainMenuUI menu)
    {
        CameraEffects(camera);
        OptionsPanel(menu.settingsPanel.gameObject);
        MusicStarter(Host.NewAudioClip("MenuTheme", 120), Host.NewAudioClip("MenuIntro", 4));
        GuestCodes();
        ThemedLooks();
        var title = menu3d.Add<TitleJazzer>("Title").Set("hatButton", menu.nextHatButton.gameObject);
        foreach (var field in new[] { "garvivikImage", "velreviaImage", "japaneseImage", "chineseImage", "chineseTnImage", "koreanImage" })
            title.Set(field, title.gameObject.Add<Image>(field.Replace("Image", "")));

        var character = new GameObject("Character").AddComponent<CharacterJazzer>();
        var models = new[] { "Default", "Garvivik", "Matt" }.Select(n => character.gameObject.Child(n)).ToArray();
        CharacterModel(models[0]); // the guests wear no hats
        // The default model's field is the first GameObject field; the guests' are named after them.
        typeof(CharacterJazzer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).First(f => f.FieldType == typeof(GameObject)).SetValue(character, models[0]);
        character.Set("garvivik", models[1]).Set("matt", models[2]);

        Platform.PaintingOfTheWeek(menu3d);
        Platform.WebsiteButtons(menu3d, "https://studio-site.example/");

        // The buttons' labels, translated by their ids as the menu's translator walks it.
        foreach (var button in menu3d.GetComponentsInChildren<Button>(true).Where(b => MenuLabels.ContainsKey(b.name)))
        {
            var label = button.gameObject.Child("Label", typeof(Text), typeof(TranslateableUIText));
            label.GetComponent<Text>().text = MenuLabels[button.name];
            label.GetComponent<TranslateableUIText>().xmlName = "MainMenu." + button.name;
        }
        menu3d.AddComponent<TranslateObjectTreeOnLoad>();
    }

    static readonly System.Collections.Generic.Dictionary<string, string> MenuLabels = new System.Collections.Generic.Dictionary<string, string>
    {
        ["Continue"] = "Continue", ["Start"] = "New Game", ["Settings"] = "Settings", ["Endless"] = "Endless", ["Exit"] = "Exit",
        ["Confirm"] = "Start over", ["Cancel"] = "Cancel", ["Apply"] = "Apply", ["Close"] = "Close", ["Website"] = "Our website",
    };
}
