/*
 * Decides when an act ends. A money listener calls Lose once when the balance falls to zero or
 * below. Fame updates passed on by the base class call Win when either configured faction reaches
 * the fame threshold. In two-agent mode each faction has its own flag and its own critic;
 * otherwise either faction gives a single win. A win locks the UI, stops the music and runs
 * CriticSequence, which prepares the gallery and spawns the named critic. The critic's review
 * event then starts _Progress, which opens the win panel and the progress prompt.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AgentSpawner))]
public class BasicProgressionTracker : ProgressionTracker
{
    [SerializeField]
    private float fameForProgression = 0.6f;
    [SerializeField]
    private string loseSceneName;
    [SerializeField]
    private string agentName = "SomeOne";
    [SerializeField]
    private string agentNameAdditional = "SomeOther";
    [SerializeField][Translateable] 
	private string notificationText = "Progress to the next act?";
    [SerializeField]
    private Sprite progressSprite;
    [SerializeField]
    private Sprite victoryProgressSprite;
    [SerializeField]
    private AICustomerPersona.Faction faction1;
    [SerializeField]
    private AICustomerPersona.Faction faction2;

    /// <summary>
    /// Each flag is set before its Win call so that later fame updates cannot start a second critic
    /// for the same faction.
    /// </summary>
    [ShowInInspector]
    private bool hasWon = false;
    [SerializeField]
    private bool useTwoAgents = false;
    [ShowInInspector]
    private bool hasWonAdditional = false;

    private AgentSpawner agentSpawner;
    /// <summary>
    /// Guards the money listener so that further changes at or below zero do not call Lose again.
    /// </summary>
    private bool lost;

    protected override void Start()
    {
        // base.Start hooks OnFameUpdate to the player's fame event, so it must run here.
        base.Start();
        agentSpawner = GetComponent<AgentSpawner>();
        MonoSingleton<Player>.Instance.economy.OnMoneyChange.AddListener(money =>
        {
            // For example, a balance of 0 triggers Lose; a later change to -5 finds lost already
            // set and does nothing.
            if(!lost && money <= 0)
            {
                lost = true;
                Lose();
            }
        });
    }

    public bool IsFirstCriteriaMet()
    {
        return MonoSingleton<Player>.Instance.GetFame(faction1) >= fameForProgression;
    }

    public bool IsSecondCriteriaMet()
    {
        return MonoSingleton<Player>.Instance.GetFame(faction2) >= fameForProgression;
    }

    protected override void OnFameUpdate()
    {
        if (MonoSingleton<Player>.Instance.IsEndlessMode) return;

        if (useTwoAgents)
        {
            // The else-if allows at most one win per update: with both factions at 0.7, the first
            // update calls Win and a later fame update calls WinSecondary.
            if (!hasWon && IsFirstCriteriaMet())
            {
                hasWon = true;
                Win();
            }
            else if (!hasWonAdditional && IsSecondCriteriaMet())
            {
                hasWonAdditional = true;
                WinSecondary();
            }
        }
        else
        {
            // Either faction ends the act through the same Win, and hasWon blocks every later
            // check.
            if (!hasWon)
            {
                if (IsFirstCriteriaMet())
                {
                    hasWon = true;
                    Win();
                    return;
                }

                if (IsSecondCriteriaMet())
                {
                    hasWon = true;
                    Win();
                    return;
                }
            }
        }
    }

    protected override void Lose()
    {
        FindObjectsOfType<InteractablePainting>().Where(v => v.container.hasPainting).Select(v => v.container.GetPainting()).ToArray();
        // Days survived is whole days between the scene's start date and today in the day cycle.
        Analytics.CustomEvent("onGameOver", new System.Collections.Generic.Dictionary<string, object>
        {
            { "daysSurvivedInLevel", (DayCycle.instance.today - DayCycle.instance.sceneStartDateTime).Days },
            { "victory", false},
            { "activeScene", SceneManager.GetActiveScene().name }
        });
        UISystem.instance.locked = true;
        SceneTransitioner.LoadScene(loseSceneName, 0.35f);
        // The time scale is halved only after the scene transition has been requested.
        Time.timeScale = 0.5f;
    }

    protected override void Win()
    {
        FindObjectsOfType<InteractablePainting>().Where(v => v.container.hasPainting).Select(v => v.container.GetPainting()).ToArray();
        UISystem.instance.locked = true;
        StartCoroutine(CriticSequence(agentName));
        MusicManager.instance.StopMusic();
    }

    void WinSecondary()
    {
        FindObjectsOfType<InteractablePainting>().Where(v => v.container.hasPainting).Select(v => v.container.GetPainting()).ToArray();
        UISystem.instance.locked = true;
        StartCoroutine(CriticSequence(agentNameAdditional));
        MusicManager.instance.StopMusic();
    }

    IEnumerator CriticSequence(string agent)
    {
        Debug.Log("Stopping time");
        // Pausing the day cycle first stops in-game time while the sequence waits on the
        // conditions below.
        DayCycle.instance.paused = true;
        Debug.Log("Finding Painting");
        InteractablePainting[] containers = FindObjectsOfType<InteractablePainting>();
        InteractablePainting criticPainting = null;
        // Searches the array found once above, retrying each frame until some interactable
        // painting has a valid score; the random ordering picks among all such paintings.
        while (!criticPainting)
        {
            criticPainting = containers
                .Where(v => v.IsInteractable())
                .Select(v => new { v = v, p = v.container.GetPainting() })
                .Where(a => a.p.score.valid)
                .OrderBy(a => UnityEngine.Random.Range(0f, 1f))
                .Select(a => a.v)
                .FirstOrDefault();
            yield return null;
        }

        Debug.Log("Locking interactibles");
        foreach(var interactable in FindObjectsOfType<AgentInteractable>())
        {
            Debug.Log("Locked " + interactable.name);
            interactable.isLocked = true;
        }

        Debug.Log("Stopping customer spawning");
        agentSpawner.StopCustomerSpawning();
        // One frame passes after spawning stops, before customers are gathered, so that none spawn
        // after the list is taken.
        yield return null;

        Debug.Log("Idling customers");
        AICustomerController[] customers = FindObjectsOfType<AICustomerController>();
        foreach(AICustomerController customer in customers)
        {
            customer.stayIdle = true;
        }

        // Destroyed customers compare equal to null and are skipped, so a customer who has already
        // left does not stall the wait.
        while(customers.Any(c => c != null && !c.isIdle))
        {
            yield return null;
        }

        Debug.Log("Waiting for exit to be free");
        Exit exit = FindObjectOfType<Exit>();
        // The exit must be free and the player character idle before the critic is spawned at the
        // spawn point.
        while (exit.locked)
        {
            yield return null;
        }

        MainCharacterController player = FindObjectOfType<MainCharacterController>();
        while (!player.isIdle)
        {
            yield return null;
        }

        Debug.Log("Priming for critic");
        GameObject lookTargetObject = new GameObject("LookTarget");
        // The new object is used only from the next frame onward.
        yield return null;
        Transform lookTarget = lookTargetObject.transform;
        // Agents start facing the look target at the spawn point; parenting it to the critic with
        // a zero local offset makes them keep facing the critic as it walks.
        PauseAllAgents(lookTarget);
        lookTarget.position = agentSpawner.agentSpawnPoint;
        ProgressionAgentController critic = agentSpawner.SpawnSpecial<ProgressionAgentController>(agent);
        critic.OnOpenReview.AddListener((sprite, nextLevel, winUISetup) => StartCoroutine(_Progress(sprite, nextLevel, winUISetup)));
        critic.target = criticPainting;
        lookTarget.parent = critic.transform;
        lookTarget.localPosition = Vector3.zero;
        Debug.Log("Critic sequence");
    }

    /// <summary>
    /// Shows an indefinite progress prompt and opens the win panel right away, setting it up with
    /// the critic's data, then waits until the prompt's sequence has finished.
    /// </summary>
    IEnumerator _Progress(Sprite sprite, string nextLevel, UnityAction<WinUI> winUiSetup)
    {
        NotificationInstance yesNotification =
        UISystem.instance.speechManager.CreateIndefiniteNotification(" ", notificationText, InformationInstance.NotificationType.Info,
            progressSprite,
            () =>
            {
                // The prompt's callback opens the panel only when its bit is clear in panelStates,
                // and sets it up only if the push actually set that bit.
                if ((UISystem.instance.panelStates & UISystem.Panel.WIN_PANEL) != UISystem.Panel.WIN_PANEL)
                {
                    UISystem.instance.PushPanelState(UISystem.Panel.WIN_PANEL);

                    if ((UISystem.instance.panelStates & UISystem.Panel.WIN_PANEL) == UISystem.Panel.WIN_PANEL)
                    {
                        winUiSetup(UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, true));
                    }
                }
            });
        // When the win UI reports completion it hides its own panel.
        UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, false).onComplete.AddListener(ui =>
        {
            UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, false).Hide();
        });
        UISystem.instance.PushPanelState(UISystem.Panel.WIN_PANEL);
        winUiSetup(UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, false));
        yield return yesNotification.StartCoroutine(yesNotification.PlaySequence(null));
        Debug.Log("PROGRESS");
    }
}
