/*
 * Abstract base for act win and lose rules. Start caches the required ActManager and subscribes
 * the subclass's OnFameUpdate to the player's fame event, so subclasses that override Start must
 * call base.Start. PauseAllAgents gives every agent a custom objective that turns it to face a
 * look point and pushes it outward when it stands within 1.4 units, with its AgentAnimator
 * disabled while the objective is active.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ActManager))]
public abstract class ProgressionTracker : MonoBehaviour
{
    protected ActManager actManager;

    protected abstract void OnFameUpdate();

    protected abstract void Win();
    protected abstract void Lose();

    protected virtual void Start()
    {
        actManager = GetComponent<ActManager>();

        MonoSingleton<Player>.Instance.OnFameUpdate.AddListener(OnFameUpdate);
    }

    protected virtual void Update()
    {
    }
    
    protected void PauseAllAgents(Transform lookPoint)
    {
        // Only agents that exist now receive the objective; agents spawned later are not affected.
        AgentActionSystem[] agents = FindObjectsOfType<AgentActionSystem>();
        foreach (AgentActionSystem agent in agents)
        {
            AgentAnimator anim = agent.GetComponent<AgentAnimator>();
            agent.PushObjective(new AgentCustomState
            {
                onFixedUpdate = new CommandB
                {
                    value = agent.GetComponentInChildren<Animator>(),
                    func = (context, obj) =>
                    {
                        // delta points from the look point to the agent; inside 1.4 units the
                        // agent is pushed outward at 3 / distance, for example 3 units/s at 1.0
                        // and 6 units/s at 0.5, and the animator's Speed receives the same value.
                        var delta = context.navAgent.transform.position - lookPoint.position;
                        if (delta.magnitude < 1.4f)
                        {
                            context.navAgent.Move(delta.normalized * (3f / delta.magnitude) * Time.fixedDeltaTime);

                            (obj as Animator).SetFloat("Speed", 3 / delta.magnitude);
                        }
                        else
                        {
                            (obj as Animator).SetFloat("Speed", 0);
                        }
                        // The turn step is five times the remaining angle per second; at 90
                        // degrees off with a fixed step of 0.02 s it turns 9 degrees, so the turn
                        // slows as it closes in.
                        context.navAgent.transform.rotation = Quaternion.RotateTowards(context.navAgent.transform.rotation, Quaternion.LookRotation(-delta.normalized, Vector3.up), Time.fixedDeltaTime * Vector3.Angle(context.navAgent.transform.forward, -delta.normalized) * 5f);
                        return true;
                    }
                },
                onEnter = new Command
                {
                    value = anim,
                    func = (context, obj) =>
                    {
                        // GetComponent returns null for an agent without an AgentAnimator, so
                        // enter and leave check for null before toggling it.
                        if (obj != null)
                        {
                            (obj as AgentAnimator).enabled = false;
                        }
                    }
                },
                onLeave = new Command
                {
                    value = anim,
                    func = (context, obj) =>
                    {
                        if (obj != null)
                        {
                            (obj as AgentAnimator).enabled = true;
                        }
                    }
                }
            });
        }
    }
}
