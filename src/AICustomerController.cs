/*
 * Drives one gallery customer from arrival to departure. It scripts a swaying walk along a shared
 * path, then runs a stack of agent states that idle, wander to spots, and inspect, bid on and buy
 * paintings. Excitement is the shared gauge: it decays each frame, rises when a painting is
 * evaluated and falls when none is left to see. Once it drops below zero and the exit is free, the
 * customer walks home. The tagged Exit object's locked flag serializes use of the entry path, so
 * only one customer walks it at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Linq;
using UnityEngine.UI;

[RequireComponent(typeof(AgentActionSystem))]
[RequireComponent(typeof(AICustomerPersona))]
[RequireComponent(typeof(CustomerSoundPlayer))]
[RequireComponent(typeof(IdleSpotSelector))]
[AddComponentMenu("Scripts/Character/AI Customer Controller")]
public class AICustomerController : MonoBehaviour
{
    private AgentActionSystem agentActionSystem;
    private AICustomerPersona agentPersona;
    private CustomerSoundPlayer agentSoundPlayer;
    private IdleSpotSelector idleSpotSelector;
    /// <summary>
    /// Source used by PlaySound; every clip it picks is played here.
    /// </summary>
    public AudioSource bellSource;

    /// <summary>
    /// While true, the idle state makes no decisions and never sends the customer home.
    /// </summary>
    public bool stayIdle { get; set; }
    public bool isIdle { get; private set; }
    /// <summary>
    /// Full object name captured in Start before the name is cut down to its last dot-separated
    /// segment.
    /// </summary>
    public string qualifiedName { get; private set; }

    /// <summary>
    /// Base excitement gained per evaluated painting: doubled when the customer decides to buy,
    /// scaled by 0.2 when not.
    /// </summary>
    [SerializeField, TweakableField(TweakableField.Options.SHARED), HideInInspector]
    float excitementFromPainting = 0.4f;

    /// <summary>
    /// Instance IDs of Painting objects already chosen by GetPainting. The ID belongs to the
    /// painting, not the frame, so a new painting hung in the same frame can be chosen again.
    /// </summary>
    List<int> paintingsLookedAt = new List<int>();

    [SerializeField]
    private Transform speechBubbleTransform;

    /// <summary>
    /// Bundles the controller, its persona and two delegates so the nested state classes can call
    /// back into this instance.
    /// </summary>
    struct AIContext
    {
        public AICustomerController aiController;
        public AICustomerPersona aiPersona;
        public Func<Transform> getLookableFunc;
        public Func<Transform, AICustomerPersona.EvaluationResult> evaluatePaintingFunc;
    }

    /// <summary>
    /// Cuts the name to its last segment, e.g. "A.B.Collector" becomes "Collector"; with no dot
    /// LastIndexOf gives -1 and the whole name is kept. Translation lookups and speech bubbles use
    /// this short name.
    /// </summary>
    private void Start()
    {
        qualifiedName = name;
        name = name.Substring(name.LastIndexOf(".") + 1);
        agentActionSystem = GetComponent<AgentActionSystem>();
        agentPersona = GetComponent<AICustomerPersona>();
        agentSoundPlayer = GetComponent<CustomerSoundPlayer>();
        idleSpotSelector = GetComponent<IdleSpotSelector>();
        // The idle state is pushed first and the scripted entry walk second, so the entry
        // objective sits on top of the idle one.
        agentActionSystem.PushObjective(new IdleState(new AIContext
        {
            aiController = this,
            getLookableFunc = GetPainting,
            evaluatePaintingFunc = EvaluatePainting,
            aiPersona = agentPersona
        }));
        agentActionSystem.PushObjective(new AgentCoroutineState(Enter));
    }

    /// <summary>
    /// Does nothing for an empty array. Otherwise the int Random.Range excludes its max, so any
    /// index from 0 to Length-1 can be picked.
    /// </summary>
    public void PlaySound(AudioClip[] clips)
    {
        if (clips.Length > 0)
        {
            bellSource.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
            bellSource.Play();
        }
    }

    /// <summary>
    /// Default behaviour between activities: after a short random wait it either walks to an idle
    /// spot or goes to look at a painting. It sends the customer home when excitement is negative.
    /// </summary>
    class IdleState : AgentActionSystem.State
    {
        AIContext aiContext;
        float wait;

        public IdleState(AIContext aiContext)
        {
            this.aiContext = aiContext;
        }

        /// <summary>
        /// Only counts the wait down; the decision itself is made in LateUpdate.
        /// </summary>
        public override bool Update(Context context)
        {
            wait -= Time.deltaTime;
            return true;
        }

        public override bool LateUpdate(Context context)
        {

            // Returns before both the activity choice and the go-home check.
            if (aiContext.aiController.stayIdle)
                return true;

            if (wait <= 0)
            {
                // The int overload excludes 2, so decide is 0 or 1 with equal chance.
                int decide = UnityEngine.Random.Range(0, 2);
                switch(decide)
                {
                    case 0:
                        // Destination comes from the IdleSpotSelector on the nav agent's object.
                        context.stateMachine.PushObjective(new AgentMoveToState(context.navAgent.GetComponent<IdleSpotSelector>().GetSpot()));
                        break;

                    case 1:
                        InteractablePainting ip = null;
                        Transform painting = aiContext.getLookableFunc();
                        // GetPainting has already marked the painting as seen and charged 0.1
                        // excitement if nothing was found. An empty state is pushed when the frame
                        // has no painting component or is empty.
                        if(painting != null && (ip = painting.GetComponent<InteractablePainting>()) != null && ip.container.hasPainting)
                                context.stateMachine.PushObjective(new LookAtState(ip, aiContext));
                        else
                            context.stateMachine.PushObjective(new AgentEmptyState());
                        break;
                    default:
                        context.stateMachine.PushObjective(new AgentEmptyState());
                        break;
                }
            }

            // Checked every LateUpdate, even before the wait is over. Waiting on the lock keeps a
            // departing customer off the path while another is walking it.
            if (aiContext.aiPersona.excitement < 0 && !GameObject.FindWithTag("Exit").GetComponent<Exit>().locked)
                context.stateMachine.PushObjective(new GoHomeState());

            return true;
        }

        /// <summary>
        /// Each entry resets the wait to 0.3 to 1 seconds, so a fresh pause follows every finished
        /// activity.
        /// </summary>
        public override void OnEnter(Context context)
        {
            aiContext.aiController.isIdle = true;
            wait = UnityEngine.Random.Range(0.3f, 1f);
        }

        public override void OnLeave(Context context)
        {
            aiContext.aiController.isIdle = false;
        }

        static Vector3 GetRandomPoint(AIContext context)
        {
            Vector3 o = UnityEngine.Random.insideUnitCircle;
            Vector3 p = new Vector3(o.x, 0, o.y);
            return context.aiController.transform.position + p * UnityEngine.Random.Range(1f, 5f);
        }
    }

    /// <summary>
    /// Scripted arrival along the NavPath nodes. It waits for the exit lock, holds it for the whole
    /// walk, then hands control back to navigation at the final position.
    /// </summary>
    IEnumerator Enter(AgentActionSystem.State.Context context)
    {
        Exit exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Exit>();
        // Spins one frame at a time until no other customer holds the lock.
        while (exit.locked)
            yield return null;

        exit.locked = true;

        // Path nodes are taken from the NavPath under ActManager.inst, in forward order for
        // arrival.
        Transform[] path = ActManager.inst.GetComponentInChildren<NavPath>().path;
        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);

        // The animator script and action system are switched off so nothing else moves or steers
        // the customer while the coroutine sets the transform directly.
        GetComponent<AgentAnimator>().enabled = false;
        agentActionSystem.enabled = false;

        // Per-customer gait randomness: walkFreq is an int range and gives 1, 2 or 3; the two sway
        // factors shape the side-to-side offset below.
        float walkFreq = UnityEngine.Random.Range(1, 4);
        float middleSway = UnityEngine.Random.Range(0.1f, 0.8f);
        float endSway = UnityEngine.Random.Range(0.1f, 1.5f);

        float speed = GetComponent<NavMeshAgent>().speed;
        // Total path length. The first iteration adds zero because last starts at path[0], e.g.
        // nodes 3 and 4 units apart give totDist 7.
        float totDist = 0;
        Vector3 last = path[0].position;
        foreach (var v in path)
        {
            totDist += Vector3.Distance(last, v.position);
            last = v.position;
        }

        // The first segment starts from the customer's current position, not from path[0].
        float epoch = Time.time;
        last = transform.position;

        foreach (Transform node in path)
        {
            float dist = Vector3.Distance(last, node.position);
            // Inverse of the segment duration: speed 2 over 4 units gives 0.5, so progress reaches
            // 1 after 2 seconds.
            float timeScale = speed / dist;

            float start = Time.time;
            float progress = 0;
            while ((progress = (Time.time - start) * timeScale) < 1)
            {
                // Fraction of the whole path covered so far, which drives the sway phase
                // continuously across segments.
                float agentProgress = (Time.time - epoch) * speed / totDist;
                Vector3 lerp = Vector3.Lerp(last, node.position, progress);
                // Sideways offset along the segment's horizontal perpendicular. The nested sines
                // keep it within plus or minus 0.13 units, and walkFreq sets how many half-waves
                // fit along the path.
                Vector3 fin = lerp + Vector3.Cross((node.position - last).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(agentProgress * walkFreq * Mathf.PI) * middleSway * Mathf.PI) * endSway * Mathf.PI) * 0.13f;
                // Faces along the segment with its vertical part removed, so slopes never tilt the
                // body.
                transform.rotation = Quaternion.LookRotation((node.position - last - Vector3.Project(node.position - last, Vector3.up)).normalized, Vector3.up);   
                transform.position = fin;

                yield return null;
            }
            last = node.position;
        }
        // The final position is snapped to the navmesh within 5 units, with area mask
        // int.MaxValue, so navigation can resume from a valid point.
        agentActionSystem.enabled = true;
        GetComponent<NavMeshAgent>().enabled = true;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(transform.position, out hit, 5f, int.MaxValue))
            GetComponent<NavMeshAgent>().Warp(hit.position);
        else
            Debug.LogError("Unable to warp");
        
        GetComponent<AgentAnimator>().enabled = true;

        // Released only after the whole walk and the warp, letting the next waiting customer
        // enter.
        exit.locked = false;
    }

    /// <summary>
    /// Same scripted walk as Enter, but along the reversed path. It is run by ExitState after
    /// GoHomeState has taken the exit lock.
    /// </summary>
    IEnumerator Leave()
    {
        GetComponent<AgentAnimator>().enabled = false;
        agentActionSystem.enabled = false;

        // Reverse comes from LINQ, so the path array itself stays in forward order for other
        // customers.
        Transform[] path = ActManager.inst.GetComponentInChildren<NavPath>().path.Reverse().ToArray();
        // The NavMeshAgent is disabled before walking so it does not drive the transform while the
        // coroutine sets it.
        GetComponent<NavMeshAgent>().enabled = false;


        this.GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);

        float walkFreq = UnityEngine.Random.Range(1, 4);
        float middleSway = UnityEngine.Random.Range(0.1f, 0.8f);
        float endSway = UnityEngine.Random.Range(0.1f, 1.5f);

        float speed = GetComponent<NavMeshAgent>().speed;
        float totDist = 0;
        Vector3 last = path[0].position;
        foreach (var v in path)
        {
            totDist += Vector3.Distance(last, v.position);
            last = v.position;
        }

        float epoch = Time.time;
        last = transform.position;

        foreach (Transform node in path)
        {
            float dist = Vector3.Distance(last, node.position);
            float timeScale = speed / dist;

            float start = Time.time;
            float progress = 0;
            while ((progress = (Time.time - start) * timeScale) < 1)
            {
                float agentProgress = (Time.time - epoch) * speed / totDist;
                Vector3 lerp = Vector3.Lerp(last, node.position, progress);
                Vector3 fin = lerp + Vector3.Cross((node.position - last).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(agentProgress * walkFreq * Mathf.PI) * middleSway * Mathf.PI) * endSway * Mathf.PI) * 0.13f;
                transform.rotation = Quaternion.LookRotation((node.position - last - Vector3.Project(node.position - last, Vector3.up)).normalized, Vector3.up);  
                transform.position = fin;

                yield return null;
            }
            last = node.position;
        }

        agentActionSystem.enabled = true;
        GetComponent<AgentAnimator>().enabled = true;
    }

    /// <summary>
    /// Drives excitement far below zero so the idle state sends the customer home as soon as the
    /// exit is unlocked.
    /// </summary>
    void OnDayOver()
    {
        agentPersona.excitement = -5000f ;
    }

    /// <summary>
    /// Constant decay of 0.03 per second: excitement 0.6 reaches zero after 20 seconds with no
    /// paintings seen.
    /// </summary>
    private void Update()
    {
        agentPersona.excitement -= Time.deltaTime * 0.03f;
    }

    /// <summary>
    /// Picks one unseen, interactable painting with a valid score at random and records it as seen.
    /// It returns null and costs 0.1 excitement when none qualify.
    /// </summary>
    Transform GetPainting()
    {
        // Searches all InteractablePainting objects in the scene on each call.
        InteractablePainting[] candidates = FindObjectsOfType<InteractablePainting>()
            .Where(p => p.container.hasPainting && p.IsInteractable() && p.container.GetPainting().score.valid && !paintingsLookedAt.Contains(p.container.GetPainting().GetInstanceID()))
            .ToArray();

        if (candidates.Length > 0)
        {
            InteractablePainting chosen = candidates[UnityEngine.Random.Range(0, candidates.Length)];
            paintingsLookedAt.Add(chosen.container.GetPainting().GetInstanceID());
            return chosen.transform;
        }

        agentPersona.excitement -= 0.1f;
        return null;
    }

    /// <summary>
    /// Final state: plays the Leave walk, then destroys the customer's object when the state is
    /// left.
    /// </summary>
    class ExitState : AgentCoroutineState
    {
        protected override IEnumerator Coroutine(Context context)
        {
            yield return context.stateMachine.GetComponent<AICustomerController>().StartCoroutine(context.stateMachine.GetComponent<AICustomerController>().Leave());
        }

        public override void OnEnter(Context context)
        {
            base.OnEnter(context);
        }

        /// <summary>
        /// Destroys the game object holding the nav agent, which ends this customer.
        /// </summary>
        public override void OnLeave(Context context)
        {
            Destroy(context.navAgent.gameObject);
        }
    }

    /// <summary>
    /// Walks to the Exit object's position by forwarding each callback to an inner move state, then
    /// pushes ExitState for the scripted departure.
    /// </summary>
    class GoHomeState : AgentActionSystem.State
    {
        AgentMoveToState moveState;
        bool finished;
        Exit exit;

        /// <summary>
        /// The lock is taken when the state is constructed, i.e. when IdleState pushes it, not when
        /// it is entered. It blocks other customers from starting to leave or enter at once.
        /// </summary>
        public GoHomeState()
        {
            GameObject exitGo = GameObject.FindWithTag("Exit");
            exit = exitGo.GetComponent<Exit>();
            exit.locked = true;
            moveState = new AgentMoveToState(exitGo.transform.position);
        }

        public override bool Update(Context context)
        {
            // finished is sticky: once any inner callback returns false it stays true.
            finished = finished || !moveState.Update(context);
            return true;
        }

        public override bool FixedUpdate(Context context)
        {
            finished = finished || !moveState.FixedUpdate(context);
            return true;
        }

        /// <summary>
        /// Pushes ExitState once and returns false in the same call, the same false return the
        /// one-shot custom states give.
        /// </summary>
        public override bool LateUpdate(Context context)
        {
            finished = finished || !moveState.LateUpdate(context);
            if (finished)
                context.stateMachine.PushObjective(new ExitState());

            return !finished;
        }

        public override void OnEnter(Context context)
        {
            moveState.OnEnter(context);
        }

        /// <summary>
        /// The lock is released on leave, letting ExitState's Leave walk and other customers
        /// proceed.
        /// </summary>
        public override void OnLeave(Context context)
        {
            moveState.OnLeave(context);
            exit.locked = false;
        }
    }

    /// <summary>
    /// Moves forward at the agent's speed while turning at its angular speed each frame, tracing a
    /// circle.
    /// </summary>
    class WanderState : AgentActionSystem.State
    {
        bool failed;

        public WanderState(AIContext context)
        {
            
        }

        public override bool Update(Context context)
        {
            context.navAgent.Move(context.navAgent.transform.forward * Time.deltaTime * context.navAgent.speed);
            context.navAgent.transform.rotation = Quaternion.AngleAxis(Time.deltaTime * context.navAgent.angularSpeed, Vector3.up) * context.navAgent.transform.rotation;
            return !failed;
        }

        public override bool FixedUpdate(Context context)
        {
            return !failed;
        }

        public override bool LateUpdate(Context context)
        {
            return !failed;
        }

        public override void OnEnter(Context context)
        {

        }

        static Vector3 GetRandomPoint(AIContext context)
        {
            Vector3 o = UnityEngine.Random.insideUnitCircle;
            return context.aiController.transform.position + o * UnityEngine.Random.Range(1f, 5f);
        }
    }

    /// <summary>
    /// One-shot sale: all work happens in OnEnter and LateUpdate returns false straight away.
    /// </summary>
    class TakePaintingState : AgentStateSequence
    {
        Transform target;
        AIContext aiContext;
        Func<int> price;
        float fameGain;

        public TakePaintingState(Transform target, AIContext aiContext, Func<int> price, float fameGain) : base(Array.Empty<AgentActionSystem.State>())
        {
            this.target = target;
            this.aiContext = aiContext;
            this.price = price;
            this.fameGain = fameGain;
        }

        public override bool LateUpdate(Context context)
        {
            return false;
        }

        /// <summary>
        /// price is read through the delegate at each use, so the haggled bid stored by
        /// ObservePaintingState is what gets charged.
        /// </summary>
        public override void OnEnter(Context context)
        {
            FindObjectOfType<InteractableRegister>().BroadcastMessage("OnPaintingSold", SendMessageOptions.DontRequireReceiver);
            MonoSingleton<Player>.Instance.steam.IncrementPaintingsSold();
            // Achievement only for a price over 9000; exactly 9000 does not count.
            if (price() > 9000)
                MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.Earn9000OnPainting);
            // The painting is removed from its frame before the frame is told the interaction
            // ended.
            Painting painting = target.GetComponent<InteractablePainting>().container.TakePainting();
            target.SendMessage("OnAgentEndInteract");
            NotificationInstance instance = UISystem.instance.speechManager.CreateTimedNotification(
                UISystem.instance.speechManager.transactionTitle, 
                string.Format(UISystem.instance.speechManager.transactionText, painting.score.name, price()), 
                6, 
                InformationInstance.NotificationType.Info, 
                Sprite.Create(painting.source, new Rect(0, 0, painting.source.width, painting.source.height), Vector2.one * 0.5f),
                painting.isPortrait);
            instance.StartCoroutine((instance as InformationInstance).PlaySequenceThenDestroyTexture(null));

            string eventName = "onSoldPainting";

            var eventData = new Dictionary<string, object>();
            eventData.Add("originality", painting.score.originality);
            eventData.Add("colorComplexity", painting.score.colorComplexity);
            eventData.Add("brushStrokes", painting.score.brushStrokes);
            eventData.Add("brushVelocity", painting.score.brushVelocity);
            eventData.Add("timeSpent", painting.score.timeSpent);
            eventData.Add("complementaryColor", painting.score.complementaryColor);
            eventData.Add("buyer", aiContext.aiPersona.name);

            UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);

            // Books the sale in the economy, then grants fame and saves the game after recording
            // the painting in history.
            MonoSingleton<Player>.Instance.economy.AddTransaction(price(), MonoSingleton<Player>.Instance.economy.PaintingsSalesCategoryName, painting.score.name);
            // The faction gets fameGain times fameGainFactor and the parent faction a fifth of
            // that: fameGain 10 with factor 1.5 gives 15 and 3.
            MonoSingleton<Player>.Instance.AddFame(aiContext.aiPersona.faction, fameGain * aiContext.aiPersona.fameGainFactor);
            MonoSingleton<Player>.Instance.AddFame(aiContext.aiPersona.parentFaction, fameGain * 0.2f * aiContext.aiPersona.fameGainFactor);
            Player.EndlessFame += 0.1f;
            MonoSingleton<Player>.Instance.AddHistoricalPainting(painting);
            MonoSingleton<Player>.Instance.SaveGame();
            Destroy(painting.gameObject);
            target = null;
        }
    }

    /// <summary>
    /// Visit to one painting: walk to a vantage point, turn to it, observe and possibly buy, then a
    /// closing state that ends at once and tells the frame the interaction is over.
    /// </summary>
    class LookAtState : AgentStateSequence
    {
        Transform target;
        Func<Transform, bool> evaluatePainting;

        /// <summary>
        /// The frame is told the interaction began in the constructor, i.e. as soon as IdleState
        /// creates this state, before the walk starts.
        /// </summary>
        public LookAtState(InteractablePainting target, AIContext aiContext) : base(new AgentActionSystem.State[] 
            { 
                new AgentMoveToState(GetVantagePoint(target.transform)), 
                new AgentTurnToFaceState(target.transform.position), 
                new ObservePaintingState(target, aiContext), 
                new AgentEmptyState(),
                new AgentCustomState
                {
                  onLateUpdate = new CommandB
                  {
                      func = (context, obj) =>
                      {
                          return false;
                      }
                  },
                  onLeave = new Command
                  {
                      func = (con, b) =>
                      {
                          Debug.Log("Agent_EndingInteraction");
                          target.SendMessage("OnAgentEndInteract");
                      }
                  }
                }
            })
        {
            this.target = target.transform;
            target.SendMessage("OnAgentBeginInteract");
        }

        public override void OnLeave(Context context)
        {
            Debug.Log("Agent_Left_LookAt_State");
            base.OnLeave(context);
        }


        /// <summary>
        /// A point in front of the painting along its forward axis, swung up to 18 degrees either
        /// way and 0.8 to 1.7 units away.
        /// </summary>
        static Vector3 GetVantagePoint(Transform target)
        {
            return target.position + Quaternion.AngleAxis(UnityEngine.Random.Range(-18f, 18f), Vector3.up) * target.forward * UnityEngine.Random.Range(0.8f, 1.7f);
        }
    }

    /// <summary>
    /// Asks the persona for a verdict on the framed painting and feeds excitement: 0.4 base gives
    /// +0.8 when buying and +0.08 otherwise.
    /// </summary>
    AICustomerPersona.EvaluationResult EvaluatePainting(Transform painting)
    {
        AICustomerPersona.EvaluationResult result = agentPersona.EvaluatePainting(painting.GetComponent<InteractablePainting>().container.GetPainting());
        agentPersona.excitement += excitementFromPainting * (result.buying ? 2 : 0.2f);

        return result;
    }

    /// <summary>
    /// Shows the customer's reaction to a painting as a speech bubble or a bid. If the sale goes
    /// through, it pushes the purchase sequence when it leaves.
    /// </summary>
    class ObservePaintingState : AgentCoroutineState
    {
        AgentActionSystem.State internalState;

        Transform speechBubbleTransform;
        AICustomerPersona.EvaluationResult evalResult;
        Sprite authorImage;
        Texture paintingTexture;
        bool isPortrait;
        AIContext aiContext;

        public ObservePaintingState(InteractablePainting painting, AIContext aiContext)
        {
            speechBubbleTransform = aiContext.aiController.speechBubbleTransform;
            // Evaluation, and with it the excitement change, happens at construction, before the
            // customer has walked to the painting.
            evalResult = aiContext.evaluatePaintingFunc(painting.transform);
            // Purchase sequence: play the take animation, complete the sale, then send
            // OnPaintingBought and end. It is only pushed from OnLeave when buying.
            internalState = new AgentStateSequence
            (
                new AgentActionSystem.State[]
                {
                    new AgentPlayAnimationState("TakePainting", "TakePainting", aiContext.aiController.GetComponentInChildren<Animator>()),
                    new TakePaintingState(painting.transform, aiContext, () => evalResult.bid, evalResult.fameGain),
                    new AgentCustomState()
                    {
                        onLateUpdate = new CommandB
                        {
                            func = (context, obj) =>
                            {
                                context.navAgent.SendMessage("OnPaintingBought", SendMessageOptions.DontRequireReceiver);
                                return false;
                            }
                        }
                    }
                }
            );

            // Texture and orientation are captured now, since the sale later removes and destroys
            // the painting.
            paintingTexture = painting.container.GetPainting().source;
            authorImage = aiContext.aiPersona.authorImage;
            this.aiContext = aiContext;
            isPortrait = painting.container.GetPainting().isPortrait;
        }

        protected override IEnumerator Coroutine(Context context)
        {

            // A customer who is not buying shows disgust and a timed bubble. A buyer opens a 24
            // second bid the player can accept or haggle.
            if (!evalResult.buying)
            {
                context.navAgent.GetComponentInChildren<Animator>().SetTrigger("Disgusted");
                aiContext.aiController.agentSoundPlayer.PlayNegativeSound();
                // For the ja-jp key the name comes from the "Customer.<short name>.name" entry.
                // Bubble time grows with the text: 28 characters give 3 + 5.4 = 8.4 seconds.
                SpeechBubbleInstance bubble = UISystem.instance.speechManager.CreateTimedBubble(
                MonoSingleton<TranslationStore>.Instance.currentKey.Equals("ja-jp") ? MonoSingleton<TranslationStore>.Instance["Customer." + context.stateMachine.gameObject.name + ".name"] : context.stateMachine.gameObject.name,
                evalResult.dialogue, 3f + 2.7f * evalResult.dialogue.Length / 14f, authorImage);

                bubble.SetPainting(paintingTexture, isPortrait);
                yield return bubble.StartCoroutine(bubble.PlaySequence(speechBubbleTransform));
            }
            else
            {

                aiContext.aiController.agentSoundPlayer.PlayPositiveSound();
                bool accepted = false;
                BidInstance bid = UISystem.instance.speechManager.CreateTimedBid(MonoSingleton<TranslationStore>.Instance.currentKey.Equals("ja-jp") ? MonoSingleton<TranslationStore>.Instance["Customer." + context.stateMachine.gameObject.name + ".name"] : context.stateMachine.gameObject.name, evalResult.dialogue,
                    authorImage, paintingTexture, isPortrait, 24f, evalResult.bid, 
                    ((BidInstance finishedBid) =>
                {
                    accepted = finishedBid.accepted;
                    // The callback stores the final haggled amount, which later becomes both the
                    // budget charge and the sale price.
                    evalResult.bid = finishedBid.bidAmount;
                    return accepted;
                }));
                bid.OnHaggleFail.AddListener(aiContext.aiController.agentSoundPlayer.PlayNegativeSound);
                bid.OnHaggleSuccess.AddListener(aiContext.aiController.agentSoundPlayer.PlayPositiveSound);
                yield return bid.StartCoroutine(bid.PlaySequence(speechBubbleTransform));
                // A rejection clears buying, so OnLeave neither charges the budget nor pushes the
                // purchase.
                if (!accepted)
                {
                    if (aiContext.aiPersona.faction == AICustomerPersona.Faction.Hipster)
                        MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.BManRejected);
                    MonoSingleton<Player>.Instance.steam.IncrementRejections();
                    context.navAgent.GetComponentInChildren<Animator>().SetTrigger("Disgusted");
                    evalResult.buying = false;
                    aiContext.aiController.agentSoundPlayer.PlayNegativeSound();
                    yield return new WaitForSeconds(2f);
                }
            }
        }

        /// <summary>
        /// Charges the bid against the budget before the purchase runs. A budget below zero sets
        /// excitement to -1000, which sends the customer home at the next idle check.
        /// </summary>
        public override void OnLeave(Context context)
        {
            if (evalResult.buying)
            {
                aiContext.aiPersona.budget -= evalResult.bid;
                if (aiContext.aiPersona.budget < 0)
                    aiContext.aiPersona.excitement = -1000;

                aiContext.aiController.agentSoundPlayer.PlaycustomerBuySound();
                context.stateMachine.PushObjective(internalState);
            }
        }
    }
}
