/*
 * Runs the Transition and TransitionManager components on direct children together and raises
 * OnComplete and OnSpecificComplete once every started child has reported back. Refresh
 * rediscovers children on Awake, on enable and at each Enter and Exit. Children that are inactive
 * in the hierarchy are removed from the lists, so completion waits only for active ones. Each
 * report adds the child to a complete list, and completion means each complete list is as long as
 * its child list. Nested managers report through OnSpecificComplete, so a parent completes only
 * after its whole subtree.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager script that runs multiple child transitions at the same time
/// Also useful for triggering external actions after transitions have completed
/// </summary>
public class TransitionManager : MonoBehaviour 
{
    public delegate void TransitionManagerAction();
    public delegate void TransitionManagerSpecificAction(TransitionManager tm);
    public TransitionManagerSpecificAction OnSpecificComplete;
	/// <summary>
	/// OnComplete fires before OnSpecificComplete, and the state becomes Idle only after both
	/// return.
	/// </summary>
	public TransitionManagerAction OnComplete;

    /// <summary>
    /// Idle covers both finished directions and not started; the manager does not record whether
    /// its children are on or off screen.
    /// </summary>
    public enum TransitionState
    {
        Idle,
        EnterDelay,
        ExitDelay,
        Entering,
        Exiting
    }
    // Times for various actions
    [SerializeField]
    private float enterDelay = 0f;
    [SerializeField]
    private float exitDelay = 0f;
    private float elapsed = 0f;
	
    // Lists of child transitions
	List<Transition> transitions;
    List<TransitionManager> transitionManagers;
    // Lists of complete child transitions
    List<Transition> completeTransitions;   
    List<TransitionManager> completeTransitionManagers;
	
    // Public property
    public bool IsIdle
    {
        get { return state == TransitionState.Idle; }
    }

	// Properties
	public float OnScreenAlpha
	{
		// Forwards only to direct child Transitions; nested managers are not reached.
		set
		{
			if(transitions != null)
			{
				for(int i = 0; i < transitions.Count; ++i)
				{
					transitions[i].OnScreenAlpha = value;
				}
			}
		}
	}
	public float EnterDelay
	{
		set { enterDelay = value; }
	}
	
	public float ExitDelay
	{
		set { exitDelay = value; }
	}

    // Total list of transitions that this manager controls
    public List<Transition> Transitions
    {
        get { return transitions; }
    }

    public List<TransitionManager> TransitionManagers
    {
        get { return transitionManagers; }
    }

    /// <summary>
    /// Returns this manager's own transitions list itself, not a copy, when it is non-empty.
    /// Otherwise it gathers from child managers and goes deeper only under managers with no direct
    /// transitions. For example, with no direct transitions, child B holding 2 and child C holding
    /// none but a child manager with 1, the result has 3.
    /// </summary>
    public List<Transition> GetChildTransitions()
    {
        List<Transition> allTransitions = new List<Transition>();

        if(transitions != null && transitions.Count > 0)
        {
            allTransitions = transitions;
        }
        else 
        {
            if(transitionManagers != null && transitionManagers.Count > 0)
            {
                for(int t = 0; t < transitionManagers.Count; t++)
                {
                    List<Transition> subTransitions = transitionManagers[t].transitions;

                    if(subTransitions == null || subTransitions.Count == 0)
                    {
                        subTransitions = transitionManagers[t].GetChildTransitions();
                    }

                    for(int j = 0; j < subTransitions.Count; j++)
                    {
                        allTransitions.Add(subTransitions[j]);
                    }
                }
            }
        }

        return allTransitions;
    }

    /// <summary>
    /// Public, so other code can read or set it directly.
    /// </summary>
    public TransitionState state = TransitionState.Idle;
    void Awake()
    {
        // The lists must exist before Refresh, which clears and refills them.
        completeTransitions = new List<Transition>();
        completeTransitionManagers = new List<TransitionManager>();
        transitions = new List<Transition>();
        transitionManagers = new List<TransitionManager>();

        Refresh();
    }
 
    // Refreshes list of transitions and managers
    void Refresh()
    {
        // Only direct children are scanned. A child with both components is added to both lists.
        int numChildren = transform.childCount;
        transitions.Clear();
        transitionManagers.Clear();
        for(int i = 0; i < numChildren; i++)
		{
			Transform t = transform.GetChild(i);
			Transition transition = t.GetComponent<Transition>();
            TransitionManager transitionManager = t.GetComponent<TransitionManager>();
            if(transition != null)
				transitions.Add(transition);
            if (transitionManager != null)
                transitionManagers.Add(transitionManager);
		}
    }

    // Enabling/Disabling the Transition Manager should also enable/disable transitions and managers
    void OnEnable()
    {
        // Disabling and re-enabling the manager also disables and re-enables the child components,
        // which pauses their Update delay counting while disabled.
        Refresh();
        if (transitions != null)
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                transitions[i].enabled = true;
            }
        }
        if (transitionManagers != null)
        {
            for (int i = 0; i < transitionManagers.Count; i++)
            {
                transitionManagers[i].enabled = true;
            }
        }
    }
    void OnDisable()
    {
        if (transitions != null)
        {
            for (int i = 0; i < transitions.Count; i++)
            {
                transitions[i].enabled = false;
            }
        }
        if (transitionManagers != null)
        {
            for (int i = 0; i < transitionManagers.Count; i++)
            {
                transitionManagers[i].enabled = false;
            }
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        switch (state)
        {
            case TransitionState.EnterDelay:
                elapsed += Time.deltaTime;
                if (elapsed >= enterDelay)
                {
                    Enter();
                }
                break;
            case TransitionState.ExitDelay:
                elapsed += Time.deltaTime;
                if (elapsed >= exitDelay)
                {
                    Exit();
                }
                break;
            default:
                break;
        }
	}

    // When transitions complete, check if all are complete, and if so, send message out
    void HandleTransitionComplete(Transition t)
    {
        // Detaches first, so each child reports at most once per subscription. Reports reaching an
        // Idle manager, such as after StopEnter, are dropped. A repeated report is ignored through
        // Contains.
        t.OnComplete -= HandleTransitionComplete;
       
        if (state == TransitionState.Idle)
        {
            return;
        }

        if (t != null && !completeTransitions.Contains(t))
        {
            completeTransitions.Add(t);
            // Only the report that brings the counts level raises the callbacks.
            if (IsTransitionComplete())
            {
                if (OnComplete != null)
                { 
                    OnComplete(); 
                }
                
                if (OnSpecificComplete != null)
                {
                    OnSpecificComplete(this);
                }
                state = TransitionState.Idle;
            }
        }
    }

    void HandleTransitionManagerComplete(TransitionManager tm)
    {
        tm.OnSpecificComplete -= HandleTransitionManagerComplete;
        if (state == TransitionState.Idle)
        {
            return;
        }

        if (tm != null && !completeTransitionManagers.Contains(tm))
        {
            completeTransitionManagers.Add(tm);
            if (IsTransitionComplete())
            {
                if (OnComplete != null)
                { 
                    OnComplete(); 
                }
                if (OnSpecificComplete != null)
                {
                    OnSpecificComplete(this);
                }
                state = TransitionState.Idle;
            }
        }
    }

    public void StartEnter()
    {
        elapsed = 0;
        // Only a delay above zero waits. Zero or negative enters within this call.
        if (enterDelay > 0)
        {
            state = TransitionState.EnterDelay;
        }
        else
        {
            Enter();
        }
    }

    public void StopEnter()
    {
        // Detaches handlers from every listed child and stops the active ones. The manager then
        // goes Idle without raising completion.
        if(transitions != null)
        {
            for(int i = 0, count = transitions.Count; i < count; i++)
            {
                Transition t = transitions[i];
                t.OnComplete -= HandleTransitionComplete;
                if (t.gameObject.activeInHierarchy)
                {
                    t.StopEnter();
                }
            }
        }
        if(transitionManagers != null)
        {
            for(int i = 0, count = transitionManagers.Count; i < count; i++)
            {
                TransitionManager t = transitionManagers[i];
                t.OnSpecificComplete -= HandleTransitionManagerComplete;
                if (t.gameObject.activeInHierarchy)
                {
                    t.StopEnter();
                }
            }
        }
        state = TransitionState.Idle;
    }

    public void StartExit()
    {
        elapsed = 0;
        if (exitDelay > 0)
        {
            state = TransitionState.ExitDelay;
        }
        else
        {
            Exit();
        }
    }

    public void Enter()
    {
        if (completeTransitions != null)
        {
            completeTransitions.Clear();
        }
        if (completeTransitionManagers != null)
        {
            completeTransitionManagers.Clear();
        }
        // The state is set before the children start because a nested manager with no active
        // children completes inside its own StartEnter. Its report would be dropped if this
        // manager were still Idle.
        state = TransitionState.Entering;
        Refresh();

		if(transitions != null)
		{
            // i tracks the shrinking count, and j steps back after a removal so the element that
            // shifted into slot j is not skipped. For example, [A inactive, B] removes A, giving i
            // 1 and j -1, and the next pass visits B at index 0.
            for (int i = transitions.Count, j = 0; j < i; j++)
            {
                Transition t = transitions[j];
                // The handler is attached even to inactive children that are then removed. Exit
                // attaches it only to active ones.
                t.OnComplete += HandleTransitionComplete;
                if (t.gameObject.activeInHierarchy)
                {
                    t.StartEnter();
                }
                else
                {
                    transitions.Remove(t);
                    --i;
                    --j;
                }
            }
		}
        if (transitionManagers != null)
        {
            for (int i = transitionManagers.Count, j = 0; j < i; j++)
            {
                TransitionManager t = transitionManagers[j];
                t.OnSpecificComplete += HandleTransitionManagerComplete;
                if (t.gameObject.activeInHierarchy)
                {
                    t.StartEnter();
                }
                else
                {
                    transitionManagers.Remove(t);
                    --i;
                    --j;
                }
            }
        }
		
        // if all transitions become complete, send message back up the stack to parent if no timer delay
        if (state != TransitionState.Idle && IsTransitionComplete())
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
            if (OnSpecificComplete != null)
            {
                OnSpecificComplete(this);
            }
            state = TransitionState.Idle;
        }
        else if (state != TransitionState.Idle)
        {
            state = TransitionState.Entering;
        }
    }

    public void Exit()
    {
        if (completeTransitions != null)
        {
            completeTransitions.Clear();
        }
        if (completeTransitionManagers != null)
        {
            completeTransitionManagers.Clear();
        }

        // A child Transition already off screen reports inside StartExit, so it counts as complete
        // before the loop ends.
        state = TransitionState.Exiting;
        Refresh();

		if(transitions != null)
		{
            for (int i = transitions.Count, j = 0; j < i; j++)
            {
                Transition t = transitions[j];
                if (t.gameObject.activeInHierarchy)
                {
                    t.OnComplete += HandleTransitionComplete;
                    t.StartExit();
                }
                else
                {
                    transitions.Remove(t);
                    --i;
                    --j;
                }
            }
		}
        if (transitionManagers != null)
        {
            for (int i = transitionManagers.Count, j = 0; j < i; j++)
            {
                TransitionManager t = transitionManagers[j];
                if (t.gameObject.activeInHierarchy)
                {
                    t.OnSpecificComplete += HandleTransitionManagerComplete;
                    t.StartExit();
                }
                else
                {

                    transitionManagers.Remove(t);
                    --i;
                    --j;
                }
            }
        }
        // Otherwise the state stays Exiting until the last report arrives through the handlers.
        if (state != TransitionState.Idle && IsTransitionComplete())
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
            if (OnSpecificComplete != null)
            {
                OnSpecificComplete(this);
            }
            state = TransitionState.Idle;
        }
    }

    /// <summary>
    /// Snaps every listed child recursively and raises both callbacks within this call, though
    /// nothing animated. Handlers attached to children by an earlier Enter or Exit are not removed.
    /// </summary>
    public void ForceOnScreen()
    {
        if (transitions != null)
        {
            for (int i = 0, count = transitions.Count; i < count; i++)
            {
                transitions[i].ForceOnScreen();
            }
        }

        if (transitionManagers != null)
        {
            for (int i = 0, count = transitionManagers.Count; i < count; i++)
            {
                transitionManagers[i].ForceOnScreen();
            }
        }
        state = TransitionState.Idle;
        if (OnComplete != null)
        {
            OnComplete();
        }
        if (OnSpecificComplete != null)
        {
            OnSpecificComplete(this);
        }
    }
    /// <summary>
    /// Same as ForceOnScreen but toward the off-screen pose. Children's ForceOffScreen leaves them
    /// in the OffScreen state.
    /// </summary>
    public void ForceOffScreen()
    {
        if (transitions != null)
        {
            for (int i = 0, count = transitions.Count; i < count; i++)
            {
                transitions[i].ForceOffScreen();
            }
        }
        
        if (transitionManagers != null)
        {
            for (int i = 0, count = transitionManagers.Count; i < count; i++)
            {
                transitionManagers[i].ForceOffScreen();
            }
        }
        state = TransitionState.Idle;

        if (OnComplete != null)
        {
            OnComplete();
        }
        if (OnSpecificComplete != null)
        {
            OnSpecificComplete(this);
        }
    }

    /// <summary>
    /// Compares counts only, which holds because Contains keeps duplicates out of the complete
    /// lists. With 3 transitions and 1 manager, it is true after 3 transition reports and 1 manager
    /// report.
    /// </summary>
    bool IsTransitionComplete()
    {
        bool complete = true;

        if (completeTransitions.Count != transitions.Count)
        {
            complete = false;
        }
        if (completeTransitionManagers.Count != transitionManagers.Count)
        {
            complete = false;
        }
        return complete;
    }
}
