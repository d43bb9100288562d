// The act scenes (Act1.1 ... Act3.4 and their "_spook" names), the in-game menu panel and the
// ProgressionTutorials prefab, authored as the editor would have saved them.
using UnityEngine;

public static partial class GameScenes
{
    static partial void RegisterAreas()
    {
        Host.RegisterPrefab("Singleton/ProgressionTutorials", ProgressionTutorialsWithFixedGuids);
        RegisterCustomerPrefabs();
        RegisterEndings();
        foreach (var act in Acts)
        {
            Host.RegisterScene(act, () => ActScene());
            Host.RegisterScene(act + "_spook", () => ActScene());
        }
    }

    // The expenses the act's AgentSpawner bills each day at 21:00.
    public static PlayerExpense[] ActExpenses() => new[]
    {
        new PlayerExpense { name = "Rent", amount = 50 },
        new PlayerExpense { name = "Wine", amount = 20 },
        new PlayerExpense { name = "Baguettes", amount = 10 },
    };

    // An act: the customers' ActManager (DayCycle, AIAgentStorage, AgentSpawner with the day's expenses, the path, exit and
    // register) that saves on load, the painting gallery (camera, floor, easel, two wall slots, placement bounds, player), a bed.
    public static ActManager ActScene()
    {
        var spawner = ActCustomerObjects();
        spawner.playerExpenses = ActExpenses();
        spawner.Set("taxIcon", Resources.Load<Sprite>("UI/TaxIcon"));
        spawner.gameObject.AddComponent<SaveOnSceneLoad>();
        GalleryRoom();
        BuildBed(new Vector3(-5, 0, 0));
        return spawner.GetComponent<ActManager>();
    }

    static partial void BuildGameMenuPanel(GameObject panel)
    {
        var menu = panel.AddComponent<GameMenuUI>();
        panel.Button("Resume", menu, "OnCloseButtonPressed");
        panel.Button("MainMenu", menu, "OnMainMenuButtonPressed");
        panel.Button("Exit", menu, "OnExitButtonPressed");
    }

    // The prefab asset holds its hints' GUIDs: fixed here, so that a save's hints join them in a later run.
    static ProgressionTutorials ProgressionTutorialsWithFixedGuids()
    {
        var tutorials = ProgressionTutorialsPrefab();
        var hints = tutorials.HintData;
        for (int i = 0; i < hints.Length; i++) hints[i].guid = "5f0c3a4e-0000-4000-8000-00000000000" + i;
        return tutorials;
    }
}
