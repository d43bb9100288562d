// Options, languages, looks and hats: the TranslationStore prefab with the game's languages, the options panel (audio
// sliders on the game's mixer, graphics toggles, language dropdown), the main camera's image effects, the music starter,
// the guest codes, the themed looks and the hat objects of a scene (head, hat pickup, pirate dress).
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class GameScenes
{
    public static readonly AudioMixer Mixer = new AudioMixer { name = "Master" };

    // The languages the dropdown offers; each key names a file under Resources/Translation/.
    static TranslationStore TranslationStorePrefab()
    {
        var store = new GameObject("TranslationStore").AddComponent<TranslationStore>();
        store.translations = new[]
        {
            new Translation { primary = true, key = "en-gb", name = "English" },
            new Translation { key = "pi-to", name = "Pirate" },
        };
        return store;
    }

    // The main camera with the image effects that the graphics options switch.
    public static CameraEffects EffectsCamera()
    {
        var cam = MainCamera();
        var fx = cam.AddComponent<CameraEffects>();
        fx.bloom = cam.AddComponent<Bloom>();
        fx.sessao = cam.AddComponent<SESSAO>();
        fx.waver = cam.AddComponent<CameraWaver>();
        fx.frustumJitter = cam.AddComponent<FrustumJitter>();
        return fx;
    }

    // Audio (MusicVolume and MasterVolume sliders, -35..0 dB, each wired to its AudioOptions handler), graphics toggles
    // and the language dropdown.
    public static GameObject OptionsPanel(GameObject parent)
    {
        var panel = parent.Child("Options", typeof(RectTransform));
        var audio = panel.Add<AudioOptions>("Audio").Set("sounds", new AudioMixerGroup(Mixer)).Set("music", new AudioMixerGroup(Mixer));
        var music = audio.gameObject.Child("MusicVolume").Add<Slider>("Slider");
        music.onValueChanged.AddListener(_ => audio.ChangeMusicVolume(music));
        var master = audio.gameObject.Child("MasterVolume").Add<Slider>("Slider");
        master.onValueChanged.AddListener(_ => audio.ChangeMasterVolume(master));
        foreach (var s in new[] { music, master }) { s.minValue = -35; s.maxValue = 0; }
        var fx = panel.Add<cameraEffectsOption>("Graphics");
        fx.bloomButton = fx.gameObject.Add<Toggle>("Bloom");
        fx.AOButton = fx.gameObject.Add<Toggle>("AO");
        fx.CameraWaverButton = fx.gameObject.Add<Toggle>("CameraWaver");
        fx.FrustumJitterButton = fx.gameObject.Add<Toggle>("FrustumJitter");
        var language = panel.Add<Dropdown>("Language");
        language.captionText = language.gameObject.Add<Text>("Label");
        language.gameObject.AddComponent<LanguageDropdown>();
        return panel;
    }

    public static void OptionsScene()
    {
        EffectsCamera();
        OptionsPanel(new GameObject("Menu", typeof(Canvas)));
    }

    public static MusicControl MusicStarter(AudioClip song, params AudioClip[] intro)
    {
        var control = new GameObject("Music").AddComponent<MusicControl>();
        control.song = song;
        control.intro = intro;
        control.musicVolume = 0.8f;
        return control;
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
        var plain = looks.Add<CheckForTheme>("Plain");
        plain.disableOnGarvivik = plain.disableOnVelrevia = plain.disableOnPirate = plain.onIfNoTheme = true;
        return looks;
    }

    // A scene's hat objects: the character's head (the Wardrobe puts hats on "head_joint"), a hat pickup in front of
    // the camera (a click unlocks its hat) and the pirate dress.
    public static void HatScene(int pickupHat)
    {
        MainCamera();
        new GameObject("Character").Child("Head").Child("head_joint");
        var pickup = new GameObject("HatPickup", typeof(BoxCollider)).AddComponent<TestHatUnlocker>();
        pickup.transform.position = new Vector3(0, 0, 5);
        pickup.hatID = pickupHat;
        var dresser = new GameObject("PirateDresser").AddComponent<PirateDresser>();
        dresser.pirateStuff = dresser.gameObject.Child("PirateStuff");
    }
}
