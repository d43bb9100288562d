/*
 * Sets up and runs an act. Start records the static instance and flushes fresh economy entries. It
 * may clear last week's budget. In endless mode it adds a handout expense, disables two painter
 * tools and sets fame to full. It then registers the daily expenses and unlocks this scene's act.
 * Update toggles pause on the Cancel button. Pause freezes time, saves and pushes the game menu
 * panel; Unpause restores time and pops it.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AIAgentStorage))]
[RequireComponent(typeof(DayCycle))]
[AddComponentMenu("Scripts/Character/Game Manager")]
public class ActManager : MonoBehaviour
{
    private AgentSpawner agentSpawner;
    private UISystem.Panel prevPanelStates;
    
    [ShowInInspector]
    public bool pausingEnabled { get => _pausingEnabled; set => _pausingEnabled = value; }
    private bool _pausingEnabled = true;
    [UnityEngine.SerializeField] private bool clearLastWeekBudget;

    public bool paused { get; private set; }
    public static ActManager inst { get; private set; }

    private void Start()
    {
        inst = this;
        agentSpawner = GetComponent<AgentSpawner>();

        MonoSingleton<Player>.Instance.economy.FlushFresh();
        
        if (clearLastWeekBudget)
        {
            MonoSingleton<Player>.Instance.economy.LastWeekBudget.budgetItems.Clear();
        }
        

        if(MonoSingleton<Player>.Instance.IsEndlessMode) // Endless expense is handout amount
        {
            // The handout's amount is the negated sum of the existing expenses. It is computed
            // before Concat, so it covers only the original entries. For expenses of 50 and 30 the
            // handout is -80, and the daily total comes to zero.
            agentSpawner.playerExpenses = agentSpawner.playerExpenses.Concat(new PlayerExpense[]
            {
                new PlayerExpense()
                {
                    name = MonoSingleton<Player>.Instance.endlessModeHandoutLabel,
                    amount = -agentSpawner.playerExpenses.Sum(p => p.amount),
                }
            }).ToArray();
            
            // GetPanel is called with false both times, and the lazy brush and spray tools are
            // turned off for endless mode.
            UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableLazyBrushTool(false);
            UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableSprayTool(false);
            
            Player.EndlessFame = 1f; // Set fame to 100%
        }

        // This runs after the endless handout is appended, so the handout is registered along with
        // the other expenses.
        MonoSingleton<Player>.Instance.economy.AddDailyExpenses(agentSpawner.playerExpenses);
        
        
        EndlessOptionTree.UnlockAct(ThemeKeeper.UnSeasonalizeSceneName(gameObject.scene.name));
    }

    private void Update()
    {
        if (Input.GetButtonDown("Cancel"))
        {
            // Cancel always unpauses a paused game, even when pausingEnabled is false;
            // pausingEnabled only blocks entering the pause.
            if (paused)
                Unpause();
            else if (pausingEnabled)
                Pause();
        }
    }

    public void Pause()
    {
        // A timeScale of 0 stops scaled time, so coroutines waiting on WaitForSeconds stall until
        // Unpause.
        Time.timeScale = 0f;

        prevPanelStates = UISystem.instance.panelStates;
        
        MonoSingleton<Player>.Instance.SaveGame();

        //Actually pause the game with the UI function
        UISystem.instance.PushPanelState(UISystem.Panel.GAME_MENU);
        // The flag is toggled, not set. Update calls Pause only when not paused and Unpause only
        // when paused, which keeps each panel push paired with a pop.
        paused = !paused;
    }
    
    public void Unpause()
    {
        Time.timeScale = 1f;
        
        //Actually unpause the game with the UI function
        UISystem.instance.PopPanelState();
        paused = !paused;
    }
}
