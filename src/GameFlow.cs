using System;

/// <summary>
/// A state machine driven once a frame: each state has an update that returns the next state, an
/// enter hook that receives the state it came from, and an exit hook that receives the state it goes
/// to. A state whose update returns null ends the flow.
/// </summary>
public class GameFlow
{
    public class State
    {
        public delegate State UpdateDelegate();
        public delegate void TransitionDelegate(State other);

        public State(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }

        public UpdateDelegate Update;
        public TransitionDelegate Transition;
        public TransitionDelegate ExitTransition;
    }

    protected State[] states;

    private State current;

    private int starts;

    public State CurrentState
    {
        get { return current; }
    }

    public State GetState(int id)
    {
        return states[id];
    }

    public State GetState(Enum id)
    {
        return states[Convert.ToInt32(id)];
    }

    public void SetUpdateDelegate(State.UpdateDelegate updateDelegate, int id)
    {
        states[id].Update = updateDelegate;
    }

    public void SetUpdateDelegate(State.UpdateDelegate updateDelegate, Enum id)
    {
        SetUpdateDelegate(updateDelegate, Convert.ToInt32(id));
    }

    public void SetTransitionDelegate(State.TransitionDelegate transitionDelegate, Enum id)
    {
        GetState(id).Transition = transitionDelegate;
    }

    public void SetExitTransitionDelegate(State.TransitionDelegate transitionDelegate, Enum id)
    {
        GetState(id).ExitTransition = transitionDelegate;
    }

    /// <summary>
    /// Enters the state without running any exit hook; the enter hook receives the state that was
    /// current before, or the state itself on the first start.
    /// </summary>
    public void Start(int id)
    {
        State previous = current;
        starts++;
        current = states[id];
        if (current.Transition != null)
        {
            current.Transition(previous ?? current);
        }
    }

    public void Start(Enum id)
    {
        Start(Convert.ToInt32(id));
    }

    /// <summary>
    /// Runs the current state's update and moves to the state it returns. If the update restarted
    /// the flow (Start ran inside it), the restart wins over the returned state. Returns false once
    /// the flow has ended.
    /// </summary>
    public bool Update()
    {
        if (current == null)
        {
            return false;
        }

        State updated = current;
        int startsBefore = starts;
        State next = updated.Update != null ? updated.Update() : updated;
        if (starts != startsBefore || next == updated)
        {
            return current != null;
        }

        if (updated.ExitTransition != null && next != null)
        {
            updated.ExitTransition(next);
        }

        current = next;
        if (next != null && next.Transition != null)
        {
            next.Transition(updated);
        }

        return current != null;
    }
}
