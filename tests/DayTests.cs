using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J21–J26: the game clock and the bed, the daily bills, the economy overview, the painting inspector, the timed
// notifications and the tool unlocks, in Act 1.1 as a new game starts it.
public class DayTests
{
    static Player Player => MonoSingleton<Player>.Instance;
    static PlayerEconomy Economy => Player.economy;
    static CanvasPainter Painter => UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter;

    // Act 1.1 on a new game, as the menu's New Game leaves the player (fame, money, history, hints and extra brushes reset).
    static ActManager NewAct()
    {
        Game.Boot();
        Time.timeScale = 1;
        Player.IsEndlessMode = false;
        Player.ShouldInitializeFromSave = false;
        Player.Clear();
        MonoSingleton<ProgressionTutorials>.Instance.Clear();
        Painter.DisableExtraBrushes();
        UISystem.instance.speechManager.CancelAll(); // as SceneTransitioner does on a scene load
        UISystem.instance.Clear();
        Game.LoadScene("Act1.1");
        known.Clear();
        known.UnionWith(UISystem.instance.speechManager.GetComponentsInChildren<NotificationInstance>()); // bubbles of earlier scenes
        Host.Step(2);
        return ActManager.inst;
    }

    // The player clicks the interactable (once the controller's first ten in-game minutes have passed) and walks to it;
    // on arrival the interaction runs.
    static void Interact(AgentInteractable target, Func<bool> started)
    {
        Host.RunUntil(() => DayCycle.instance.currentDateTime.TimeOfDay > new TimeSpan(6, 11, 0), 10);
        Host.SetMouse(Game.ScreenOf(target.transform.position + Vector3.up * 0.3f));
        Host.PressButton("Fire1");
        Assert.True(Host.RunUntil(started, 10));
    }

    static readonly HashSet<object> known = new HashSet<object>(ReferenceEqualityComparer.Instance);

    // Steps frames (at the time scale, restored after), recording the header of each notification bubble that shows, until
    // the condition holds (asserted).
    static List<string> Watch(float seconds, Func<bool> until = null, float timeScale = 1)
    {
        var seen = new List<string>();
        Time.timeScale = timeScale;
        try
        {
            Assert.True(Host.RunUntil(() =>
            {
                foreach (var n in UISystem.instance.speechManager.GetComponentsInChildren<NotificationInstance>())
                    if (known.Add(n)) seen.Add(((Text)n.Get("header")).text);
                return until == null ? false : until();
            }, seconds) || until == null);
        }
        finally { Time.timeScale = 1; }
        return seen;
    }

    static T Panel<T>(UISystem.Panel panel) where T : MonoBehaviour => UISystem.instance.GetPanel<T>(panel, false);
    static Button PanelButton(Component panel, string name) => panel.transform.Find(name).GetComponent<Button>();
    static string Field(Component c, string field) => ((Text)c.Get(field)).text;


    [Fact]
    public void J21_TheClockFiresScheduledEventsAndTheBedSleepsSixHours()
    {
        NewAct();
        var day = DayCycle.instance;
        var daily = new List<DateTime>();
        var delayed = new List<DateTime>();
        day.AddScheduledDailyEvent(c => daily.Add(c.currentDate), new TimeSpan(7, 0, 0));
        day.AddDelayedEvent(c => delayed.Add(c.currentDate), new TimeSpan(2, 0, 0));
        day.AddDelayedEvent(c => delayed.Add(c.currentDate), new TimeSpan(1, 0, 0, 0));
        day.paused = true; // as the critic's visit holds the day
        var held = day.currentDateTime;
        Host.RunFor(1);
        Assert.Equal(held, day.currentDateTime);
        day.paused = false;

        var before = DateTime.MinValue;
        Interact(UnityEngine.Object.FindObjectOfType<InteractableBed>(), () => { if (Time.timeScale == 1) before = day.currentDateTime; return Time.timeScale == 25; });
        Assert.True(Host.RunUntil(() => Time.timeScale == 1, 10));
        Assert.InRange((day.currentDateTime - before).TotalMinutes, 360, 380);
        Assert.Equal(new[] { 7 }, daily.Select(d => d.Hour));
        Assert.Single(delayed);
        Assert.Equal(held.AddHours(2), delayed[0], TimeSpan.FromMinutes(1));

        Watch(60, () => daily.Count == 2, 50);
        Assert.Equal(held.Date.AddDays(1).AddHours(7), daily[1], TimeSpan.FromMinutes(1));
        Assert.Equal(DayCycle.TimeOfDay.MORNING, day.timeOfDay);
        Assert.Equal(2, delayed.Count);
        Assert.Equal(held.AddDays(1), delayed[1], TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void J22_AtNineInTheEveningTheLedgerFlushesAndTheBillsShowTheDayAndTheMoneyLeft()
    {
        NewAct();
        int expenses = GameScenes.ActExpenses().Sum(e => e.amount);
        Economy.AddTransaction(250, Economy.PaintingsSalesCategoryName, "Sunset");
        Economy.AddTransaction(-30, "Upgrades", "frame");
        Assert.Equal(Economy.StartMoney, Economy.money);

        var earlier = known.ToArray(); // the bills of an earlier act may still show
        Func<BillsInstance> newBills = () => UISystem.instance.speechManager.GetComponentsInChildren<BillsInstance>().FirstOrDefault(b => !earlier.Contains(b));
        var seen = Watch(60, () => newBills() != null, 20);
        var bills = newBills();
        Assert.Equal(2, seen.Count(h => h == "Economy")); // the 19:00 warning, then the bills
        Assert.Equal(21, DayCycle.instance.currentDateTime.Hour);
        int left = Economy.StartMoney + 250 - expenses - 30;
        Assert.Equal(left, Economy.money);
        Assert.Equal((-expenses - 30).ToString(), Field(bills, "balanceText"));
        Assert.Equal(left.ToString(), Field(bills, "moneyLeftText"));
        // The next day's expenses are booked, last week's ledger holds the flushed day.
        Assert.Equal(GameScenes.ActExpenses().Select(e => e.name), Economy.PlayerBudget.budgetItems.Keys);
        Assert.Equal(250, Economy.LastWeekBudget.budgetItems["Sales"].Sum(b => b.amount));

        Assert.True(Host.RunUntil(() => !Player.IsSaving, 5));
        Assert.Equal(left, Game.SavedData().money);
    }

    [Fact]
    public void J23_TheRegisterShowsThisAndLastWeeksBudgetByCategory()
    {
        NewAct();
        Economy.AddTransaction(250, Economy.PaintingsSalesCategoryName, "Sunset");
        var register = GameObject.Find("RegisterDesk/Register").GetComponent<InteractableRegister>();

        Interact(register, () => UISystem.instance.panelStates == UISystem.Panel.ECONOMY_OVERVIEW);
        var ui = UISystem.instance.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW);
        string[] Column(string parent) => ((RectTransform)ui.Get(parent)).Cast<Transform>().Select(t => t.GetComponent<Text>().text).ToArray();
        // The act's daily expenses were booked as it started (into last week too, which was empty); the cash is what the bills leave.
        var expenses = GameScenes.ActExpenses();
        Assert.Equal(expenses.Select(e => e.name).Append("Sales"), Column("categoriesParent"));
        Assert.Equal(expenses.Select(e => "<color=#ff0000>-" + e.amount + "</color>").Append("-"), Column("lastWeekParent"));
        Assert.Equal(expenses.Select(e => "<color=#ff0000>-" + e.amount + "</color>").Append("<color=#00ff00>250</color>"), Column("currentWeekParent"));
        Assert.Equal("<color=#00ff00>" + (Economy.StartMoney + 250 - expenses.Sum(e => e.amount)) + "</color>", Field(ui, "cashField"));

        Host.Click(PanelButton(ui, "Close"));
        Host.Step(8);
        Assert.Equal(UISystem.Panel.NONE, UISystem.instance.panelStates);
    }

    [Fact]
    public void J24_TheInspectorRenamesUpgradesSavesScreenshotsAndTrashesAHungPainting()
    {
        NewAct();
        var slot = UnityEngine.Object.FindObjectOfType<PaintingSlotIndexer>().containers[0];
        var easel = UnityEngine.Object.FindObjectOfType<InteractableEasel>();
        var source = new Texture2D(30, 20);
        var pixels = source.GetPixels32();
        pixels[0] = new Color32(255, 0, 0, 255); // bottom left
        source.SetPixels32(pixels);
        var painting = Painting.Create(easel.CanvasMesh, easel.CanvasMaterial, source, new PaintingScore { name = "Sunset", colorDominance = new float[25] });
        painting.isPortrait = false;
        slot.container.PutPainting(painting);
        ActManager.inst.GetComponent<AgentSpawner>().StopCustomerSpawning(); // no customer comes to look at it meanwhile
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
        NewAct();
        var seen = Watch(60, () => DayCycle.instance.currentDateTime >= new DateTime(2007, 6, 4, 7, 0, 0), 20);
        // 3 s: the steady-pen brush; 7 s: easel; 06:00 + 1 h (12.5 s): introduction; half a day later: register; 45 s later: scroll;
        // the 19:00 warning and 21:00 bills between; news at 06:00 of the next day.
        Assert.Equal(new[] { "Tool Unlocked", "The easel", "Introduction", "The register", "Economy", "Economy", "Brush size", "Le Journal" }, seen);
    }

    [Fact]
    public void J25_FameHintsShowOnceWhenTheHighestFactionReachesTheirThreshold()
    {
        NewAct();
        Player.AddFame(AICustomerPersona.Faction.Hipster, 0.6f); // a tutorials' faction, not one of the act's hinter
        Assert.Equal(new[] { "Getting known", "Rising star" }, Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Punk, 0.25f);
        Assert.Equal(new[] { "Noticed" }, Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Mats, 0.1f);
        Assert.Empty(Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Mats, 0.45f); // the spray can unlocks at 0.3 too
        Assert.Equal(new[] { "Tool Unlocked", "Half way" }, Watch(0.5f));
        Player.AddFame(AICustomerPersona.Faction.Punk, 0.4f);
        Assert.Empty(Watch(0.5f));
    }

    [Fact]
    public void J26_ToolsUnlockWithANotification()
    {
        NewAct();
        // The steady-pen brush unlocks as the act starts (when it is not yet usable); its notification follows 3 s later.
        Assert.True(Painter.IsLazyBrushEnabled);
        Assert.False(Painter.IsSprayBrushEnabled);
        Assert.Equal(new[] { "Tool Unlocked" }, Watch(4));
        Player.AddFame(AICustomerPersona.Faction.Punk, 0.25f);
        Watch(0.5f); // the fame hints
        Assert.False(Painter.IsSprayBrushEnabled);
        Player.AddFame(AICustomerPersona.Faction.Punk, 0.1f);
        Assert.True(Painter.IsSprayBrushEnabled);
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
    public void UISystem_PanelStatesStackAndOpenOnlyNewPanels()
    {
        NewAct();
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
