// The engine stand-in's host API: what the Unity player does around the game's code. Only the example and tests call it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        public static string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string PersistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
        public static float FrameTime { get; set; } = 1 / 60f;
        public static int ScreenWidth { get; set; } = 1920;
        public static int ScreenHeight { get; set; } = 1080;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static int QuitCount { get; set; }

        public static void RegisterScene(string name, Action builder) => SceneManager.builders[name] = builder;

        public static void RegisterAsset(string resourcesPath, Object asset) => Resources.assets[resourcesPath.Trim('/')] = asset;

        // Registers a prefab that is authored when the game first loads it, as Unity loads assets lazily.
        public static void RegisterPrefab(string resourcesPath, Func<Object> build) => Resources.lazyAssets[resourcesPath.Trim('/')] = build;

        // Authors objects outside any scene, as prefab assets are: they get no play message until instantiated.
        public static T Prefab<T>(Func<T> build) => Engine.Author(null, build);

        public static void LoadFirstScene(string name) => SceneManager.Load(name);

        // Loads a scene at once (tests: the scene a job needs), as a finished LoadSceneAsync would.
        public static void LoadScene(string name) => SceneManager.Load(name);

        public static string ActiveScene => SceneManager.GetActiveScene().name;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame(FrameTime);
        }

        // Steps frames until the condition holds or the (unscaled) time runs out; true when it held.
        public static bool RunUntil(Func<bool> condition, float seconds = 60)
        {
            for (float t = 0; t < seconds; t += FrameTime)
            {
                if (condition()) return true;
                Engine.Frame(FrameTime);
            }
            return condition();
        }

        public static void RunFor(float seconds) => RunUntil(() => false, seconds);

        public static void SetMouse(Vector2 screenPoint) => Input.mousePosition = screenPoint;
        public static void HoldButton(string button) => Input.heldButtons.Add(button);
        public static void ReleaseButton(string button) => Input.heldButtons.Remove(button);
        public static void HoldKey(KeyCode key) => Input.heldKeys.Add(key);
        public static void ReleaseKey(KeyCode key) => Input.heldKeys.Remove(key);
        public static void Scroll(Vector2 delta) => Input.scroll = delta;
        public static void Type(string text) => Input.typed += text;

        // Presses a button for one frame and releases it the next.
        public static void PressButton(string button) { HoldButton(button); Step(); ReleaseButton(button); Step(); }
        public static void PressKey(KeyCode key) { HoldKey(key); Step(); ReleaseKey(key); Step(); }
    }
}
