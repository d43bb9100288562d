// The start: points the engine stand-in at the game's assets and a save folder, registers the builders,
// loads the main menu and prints what the game did.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.PersistentDataPath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
        bool hadSave = File.Exists(Path.Combine(Host.PersistentDataPath, "galaxy", "savedata.sav"));
        GameScenes.Register();
        Host.LoadFirstScene("main");
        var menu = UnityEngine.Object.FindObjectOfType<MainMenuUI>();
        Host.RunUntil(() => UISystem.instance != null && MonoSingleton<Player>.Instance.HasSaveData(), 10);
        Host.RunFor(2);
        Console.WriteLine("Scene: " + Host.ActiveScene);
        Console.WriteLine("Save folder: " + Host.PersistentDataPath);
        Console.WriteLine("Save in Galaxy storage: " + (hadSave ? "found" : "none, a fresh one was written") +
            " (exists now: " + Galaxy.Api.GalaxyInstance.Storage().FileExists(MonoSingleton<Player>.Instance.GoGSaveFileName) + ")");
        Console.WriteLine("Language: " + MonoSingleton<TranslationStore>.Instance.currentKey);
        Console.WriteLine("Continue enabled: " + menu.continueButton.interactable);
        return 0;
    }
}
