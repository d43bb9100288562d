using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J21–J26: the game clock and the bed, the daily bills, the economy overview, the painting inspector, the timed
// notifications and the tool unlocks, in act scenes built from the day builders (example/Days.cs).
public class DayTests
{
    static Player Player => MonoSingleton<Player>.Instance;
    static PlayerEconomy Economy => Player.economy;

    static readonly AICustomerPersona.Faction[] Factions = { AICustomerPersona.Faction.Hipster, AICustomerPersona.Faction.Punk };

    // A fresh game (as New Game clears it) and an act scene: camera, easel and what the test adds.
    static void Scene(string name, Action build)
    {
        Game.Boot();
        Time.timeScale = 1;
        Player.IsEndlessMode = false;
        Player.Clear();
        MonoSingleton<ProgressionTutorials>.Instance.Clear();
        Host.RegisterScene(name, () =>
        {
            GameScenes.ActCamera(new Vector3(0, 1.6f, -6), Quaternion.identity, new Vector3(0, 4, -3));
            new GameObject("Easel").AddComponent<InteractableEasel>();
            build();
        });
        Host.LoadScene(name);
        UISystem.instance.Clear(); // as SceneTransitioner does on a scene load
        known.Clear();
        known.UnionWith(UISystem.instance.speechManager.GetComponentsInChildren<NotificationInstance>()); // bubbles of earlier scenes
        Host.Step(2);
    }

    // The floor and the player, built after the day cycle (the player's controller starts on DayCycle.instance).
    static void FloorAndPlayer() { GameScenes.Floor(30); GameScenes.PlayerCharacter(new Vector3(0, 0, -2)); }

    // The player clicks the interactable (once the controller's first ten in-game minutes have passed) and walks to it;
    // on arrival the interaction runs.
    static void Interact(AgentInteractable target, Func<bool> started)
    {
        var cam = Camera.main.transform;
        var local = Quaternion.Inverse(cam.rotation) * (target.transform.position + Vector3.up * 0.3f - cam.position);
        float halfH = Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad), halfW = halfH * Camera.main.aspect;
        Host.SetMouse(new Vector2((local.x / local.z / halfW + 1) / 2 * Host.ScreenWidth, (local.y / local.z / halfH + 1) / 2 * Host.ScreenHeight));
        Host.RunUntil(() => DayCycle.instance.currentDateTime.TimeOfDay > new TimeSpan(6, 11, 0), 10);
        Host.PressButton("Fire1");
        Assert.True(Host.RunUntil(started, 10));
    }

    static readonly HashSet<object> known = new HashSet<object>(ReferenceEqualityComparer.Instance);

    // Steps frames, recording the header of each notification bubble that shows, until the condition holds.
    static List<string> Watch(float seconds, Func<bool> until = null)
    {
        var seen = new List<string>();
        Host.RunUntil(() =>
        {
            foreach (var n in UISystem.instance.speechManager.GetComponentsInChildren<NotificationInstance>())
                if (known.Add(n)) seen.Add(((Text)n.Get("header")).text);
            return until != null && until();
        }, seconds);
        return seen;
    }

    static T Panel<T>(UISystem.Panel panel) where T : MonoBehaviour => UISystem.instance.GetPanel<T>(panel, false);
    static Button PanelButton(Component panel, string name) => panel.transform.Find(name).GetComponent<Button>();
    static string Field(Component c, string field) => ((Text)c.Get(field)).text;

    [Fact]
    public void J21_TheClockFiresScheduledEventsAndTheBedSleepsSixHours()
    {
        InteractableBed bed = null;
        Scene("DayJ21", () => { GameScenes.BuildDayCycle(120); bed = GameScenes.BuildBed(new Vector3(3, 0, 0)); FloorAndPlayer(); });
        var fired = new List<DateTime>();
        DayCycle.instance.AddScheduledDailyEvent(c => fired.Add(c.currentDate), new TimeSpan(10, 0, 0));
        Assert.True(Host.RunUntil(() => fired.Count > 0, 30));
        Assert.Equal(10, fired[0].Hour);
        Assert.Single(fired);

        var before = DateTime.MinValue;
        Interact(bed, () => { if (Time.timeScale == 1) before = DayCycle.instance.currentDateTime; return Time.timeScale == 25; });
        Assert.True(Host.RunUntil(() => Time.timeScale == 1, 10));
        Assert.InRange((DayCycle.instance.currentDateTime - before).TotalMinutes, 360, 380);
    }

    [Fact]
    public void J22_AtNineInTheEveningTheLedgerFlushesAndTheBillsShowTheDayAndTheMoneyLeft()
    {
        Scene("DayJ22", () => GameScenes.BuildGameManager(30,
            new PlayerExpense { name = "Rent", amount = 100 }, new PlayerExpense { name = "Wine", amount = 40 }));
        Economy.AddTransaction(250, Economy.PaintingsSalesCategoryName, "Sunset");
        Economy.AddTransaction(-30, "Upgrades", "frame");
        Assert.Equal(300, Economy.money);

        var earlier = known.ToArray(); // the bills of an earlier act may still show
        Func<BillsInstance> newBills = () => UISystem.instance.speechManager.GetComponentsInChildren<BillsInstance>().FirstOrDefault(b => !earlier.Contains(b));
        var seen = Watch(25, () => newBills() != null);
        Assert.Equal(new[] { "Economy", "Economy" }, seen); // the 19:00 warning, then the bills
        var bills = newBills();
        Assert.NotNull(bills);
        Assert.Equal(21, DayCycle.instance.currentDateTime.Hour);
        Assert.Equal(300 + 250 - 100 - 40 - 30, Economy.money);
        Assert.Equal("-170", Field(bills, "balanceText"));
        Assert.Equal("380", Field(bills, "moneyLeftText"));
        // The next day's expenses are booked, last week's ledger holds the flushed day.
        Assert.Equal(new[] { "Rent", "Wine" }, Economy.PlayerBudget.budgetItems.Keys.ToArray());
        Assert.Equal(250, Economy.LastWeekBudget.budgetItems["Sales"].Sum(b => b.amount));

        Assert.True(Host.RunUntil(() => !Player.IsSaving, 5));
        var save = (SaveData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()
            .Deserialize(new MemoryStream(File.ReadAllBytes(Path.Combine(Game.SaveDir, "galaxy", "savedata.sav"))));
        Assert.Equal(380, save.money);
    }

    [Fact]
    public void J23_TheRegisterShowsThisAndLastWeeksBudgetByCategory()
    {
        InteractableRegister register = null;
        Scene("DayJ23", () =>
        {
            GameScenes.BuildGameManager(300, new PlayerExpense { name = "Rent", amount = 100 });
            register = GameScenes.BuildRegister(new Vector3(-3, 0.5f, 0));
            FloorAndPlayer();
        });
        Economy.AddTransaction(250, Economy.PaintingsSalesCategoryName, "Sunset");

        Interact(register, () => UISystem.instance.panelStates == UISystem.Panel.ECONOMY_OVERVIEW);
        var ui = UISystem.instance.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW);
        string[] Column(string parent) => ((RectTransform)ui.Get(parent)).Cast<Transform>().Select(t => t.GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "Rent", "Sales" }, Column("categoriesParent"));
        Assert.Equal(new[] { "<color=#ff0000>-100</color>", "-" }, Column("lastWeekParent"));
        Assert.Equal(new[] { "-", "<color=#00ff00>250</color>" }, Column("currentWeekParent"));
        Assert.Equal("<color=#00ff00>550</color>", Field(ui, "cashField"));

        Host.Click(PanelButton(ui, "Close"));
        Host.Step(8);
        Assert.Equal(UISystem.Panel.NONE, UISystem.instance.panelStates);
    }

    [Fact]
    public void J24_TheInspectorRenamesUpgradesSavesScreenshotsAndTrashesAHungPainting()
    {
        InteractablePainting slot = null;
        Scene("DayJ24", () => { GameScenes.BuildDayCycle(300); slot = GameScenes.BuildGallerySlot(new Vector3(0, 1.5f, 4)); FloorAndPlayer(); });
        var source = new Texture2D(30, 20);
        var pixels = source.GetPixels32();
        pixels[0] = new Color32(255, 0, 0, 255); // bottom left
        source.SetPixels32(pixels);
        var painting = Painting.Create(new Mesh(), new Material(Shader.Find("Standard")), source,
            new PaintingScore { name = "Sunset", colorDominance = new float[25] });
        painting.isPortrait = false;
        slot.container.PutPainting(painting);
        var ui = Panel<PaintingInspectorUI>(UISystem.Panel.PAINTING_INSPECTOR);
        var name = (InputField)ui.Get("nameText");

        Func<bool> inspecting = () => UISystem.instance.panelStates == UISystem.Panel.PAINTING_INSPECTOR;
        Interact(slot, inspecting);
        Assert.Equal("Sunset", name.text);
        name.text = "Dawn " + Guid.NewGuid().ToString("N").Substring(0, 6);
        Host.Click(PanelButton(ui, "OK"));
        Host.Step(8);
        Assert.Equal(name.text, painting.score.name);
        Assert.Equal(name.text, painting.name);
        Assert.False(ui.gameObject.activeSelf);

        Interact(slot, inspecting);
        var shots = Path.Combine(Game.SaveDir, "screenshots");
        int shotsBefore = Directory.Exists(shots) ? Directory.GetFiles(shots).Length : 0;
        Host.Click(PanelButton(ui, "Upgrade"));
        Host.Click(PanelButton(ui, "Save"));
        Host.Click(PanelButton(ui, "Save"));
        Host.Click(PanelButton(ui, "Screenshot"));
        Assert.Equal(1, painting.score.frameLevel);
        Assert.Equal(-30, Economy.PlayerBudget.budgetItems["Upgrades"].Single().amount);
        var dir = Path.Combine(Game.SaveDir, "paintings");
        Assert.True(File.Exists(Path.Combine(dir, name.text + ".png")));
        Assert.True(File.Exists(Path.Combine(dir, name.text + " - 2.png")));
        var shot = Directory.GetFiles(shots).OrderBy(File.GetLastWriteTimeUtc).Last();
        Assert.Equal(shotsBefore + 1, Directory.GetFiles(shots).Length);
        var image = new Texture2D(2, 2);
        image.LoadImage(File.ReadAllBytes(shot));
        Assert.Equal((20, 30), (image.width, image.height)); // the landscape painting turned upright
        Assert.Equal(Color.red, image.GetPixel(19, 0));

        Host.Click(PanelButton(ui, "Trash"));
        Host.Step(8);
        Assert.False(slot.container.hasPainting);
        Assert.False(painting);
        Assert.Equal(UISystem.Panel.NONE, UISystem.instance.panelStates);
    }

    [Fact]
    public void J25_TheIntroductionTutorialsAndNewsShowOnTheirSchedule()
    {
        Player.ShouldInitializeFromSave = false;
        Scene("DayJ25", () =>
        {
            GameScenes.BuildDayCycle(30);
            GameScenes.BuildRegister(new Vector3(4, 0, 0));
            GameScenes.BuildIntroductionNotification(1);
            GameScenes.BuildNewsArticles("Le Journal", "Art is dead", "Art lives");
            GameScenes.BuildGameIntroductor(new IntroductionInfo { title = "Easel", text = "Click the easel." },
                new IntroductionInfo { title = "Register", text = "Check the register." }, new IntroductionInfo { title = "Scroll", text = "Scroll to zoom." });
        });
        Time.timeScale = 4;
        var start = Time.time;
        var seen = Watch(20, () => Time.time - start > 68);
        Time.timeScale = 1;
        // Day 1 06:00 + 1 h: introduction; 7 s: easel; half a day later: register; 45 s later: scroll. News at 06:00 of days 2 and 3.
        Assert.Equal(new[] { "Introduction", "Easel", "Register", "Le Journal", "Le Journal", "Scroll" }, seen);
        Assert.Equal(5, DayCycle.instance.currentDateTime.Day);
    }

    [Fact]
    public void J25_FameHintsShowOnceWhenTheHighestFactionReachesTheirThreshold()
    {
        Scene("DayJ25b", () => GameScenes.BuildProgressionHinter(Factions,
            new Hint { requiredFame = 0.5f, hintHeader = "Half way", hintText = "Half of Paris knows you." },
            new Hint { requiredFame = 0.2f, hintHeader = "Noticed", hintText = "Some people know you." }));
        var seen = new List<string>();
        Player.AddFame(AICustomerPersona.Faction.Mats, 0.6f); // not one of the hinter's factions; the tutorials count it
        seen.AddRange(Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Punk, 0.25f);
        seen.AddRange(Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Hipster, 0.1f);
        seen.AddRange(Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Hipster, 0.45f);
        seen.AddRange(Watch(0.5f));
        Assert.Equal(new[] { "Getting known", "Rising star", "Noticed", "Half way" }, seen);
    }

    [Fact]
    public void J26_ToolsUnlockWithANotification()
    {
        Game.Boot();
        var painter = Panel<CanvasPainterUI>(UISystem.Panel.EASEL).painter;
        painter.DisableExtraBrushes();
        Scene("DayJ26", () => GameScenes.BuildToolUnlocks(0.2f, 0.3f, AICustomerPersona.Faction.Minimalist));
        // The steady-pen brush unlocks as the act starts (when it is not yet usable); its notification follows 3 s later.
        Assert.True(painter.IsLazyBrushEnabled);
        Assert.False(painter.IsSprayBrushEnabled);
        Assert.Equal(new[] { "Tool Unlocked" }, Watch(4));
        Player.AddFame(AICustomerPersona.Faction.Minimalist, 0.25f);
        Assert.False(painter.IsSprayBrushEnabled);
        Player.AddFame(AICustomerPersona.Faction.Minimalist, 0.1f);
        Assert.True(painter.IsSprayBrushEnabled);
        Assert.Equal(new[] { "Tool Unlocked" }, Watch(1));
    }

    [Fact]
    public void Economy_FlushesMoveTheLedgerIntoMoneyAndLastWeek()
    {
        Game.Boot();
        Player.Clear();
        Economy.FlushFresh(); // an empty last week
        int sold = Economy.paintingsSold;
        Economy.AddDailyExpenses(new[] { new PlayerExpense { name = "Rent", amount = 100 } });
        Assert.Equal(-100, Economy.LastWeekBudget.budgetItems["Rent"].Single().amount); // an empty last week gets them too
        Economy.AddTransaction(200, Economy.PaintingsSalesCategoryName, "A");
        Assert.Equal(sold + 1, Economy.paintingsSold);
        Economy.FlushFresh(); // only sales reach the money
        Assert.Equal(500, Economy.money);
        Assert.Empty(Economy.PlayerBudget.budgetItems);
        Economy.AddTransaction(-30, "Upgrades", "frame");
        Economy.AddTransaction(50, Economy.PaintingsSalesCategoryName, "B");
        Economy.FlushBalance(); // everything reaches the money
        Assert.Equal(520, Economy.money);
        Assert.Equal(new[] { "Upgrades", "Sales" }, Economy.LastWeekBudget.budgetItems.Keys.ToArray());
        Economy.AddDailyExpenses(new[] { new PlayerExpense { name = "Rent", amount = 100 } });
        Assert.False(Economy.LastWeekBudget.budgetItems.ContainsKey("Rent"));
    }

    [Fact]
    public void DayCycle_DailyEventsRepeatAndDelayedEventsFireOnce()
    {
        Scene("DayCycleRules", () => GameScenes.BuildDayCycle(30));
        var daily = new List<int>();
        var delayed = new List<int>();
        DayCycle.instance.AddScheduledDailyEvent(c => daily.Add(c.currentDate.Day), new TimeSpan(8, 0, 0));
        DayCycle.instance.AddDelayedEvent(c => delayed.Add(c.currentDate.Hour), new TimeSpan(3, 0, 0));
        DayCycle.instance.paused = true;
        Host.RunFor(1);
        Assert.Empty(daily);
        DayCycle.instance.paused = false;
        Time.timeScale = 5;
        Host.RunUntil(() => daily.Count == 3, 20);
        Time.timeScale = 1;
        Assert.Equal(new[] { 3, 4, 5 }, daily);
        Assert.Equal(new[] { 9 }, delayed);
    }

    [Fact]
    public void UISystem_PanelStatesStackAndOpenOnlyNewPanels()
    {
        Scene("PanelRules", () => { });
        var ui = UISystem.instance;
        var easel = ui.GetPanelObject(UISystem.Panel.EASEL, false);
        ui.PushPanelState(UISystem.Panel.EASEL);
        Assert.True(easel.activeSelf);
        Assert.Null(ui.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW));
        Assert.NotNull(ui.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW, false));
        ui.PushPanelState(UISystem.Panel.WIN_PANEL | UISystem.Panel.EASEL); // ignored while the easel shows
        Assert.Equal(UISystem.Panel.EASEL, ui.panelStates);
        ui.PushPanelState(UISystem.Panel.EASEL | UISystem.Panel.ECONOMY_OVERVIEW);
        Assert.True(easel.activeSelf);
        ui.PopPanelState();
        Assert.Equal(UISystem.Panel.EASEL, ui.panelStates);
        ui.PopPanelState();
        ui.PopPanelState(); // the bottom state stays
        Assert.Equal(UISystem.Panel.NONE, ui.panelStates);
        Assert.False(easel.activeSelf);
    }
}
