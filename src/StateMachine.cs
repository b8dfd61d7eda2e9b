using System.Collections.Generic;

/// <summary>
/// A state machine of States joined by Transitions. Enter starts it in the first state made for it;
/// a Transition's Perform moves it on when it is in the transition's source state; Exit leaves the
/// current state and stops it. A state's transitions are entered (onEnter) while the machine is in
/// that state and exited (onExit) when it leaves, so they can listen for what performs them.
/// </summary>
public class StateMachine
{
	public System.Action onEnter;
	public System.Action onExit;

	private readonly List<State> states = new List<State>();
	private bool running;

	public State current { get; private set; }

	public void Enter()
	{
		if (running)
		{
			return;
		}
		running = true;
		if (onEnter != null)
		{
			onEnter();
		}
		if (states.Count > 0)
		{
			MoveTo(states[0]);
		}
	}

	public void Exit()
	{
		if (!running)
		{
			return;
		}
		running = false;
		MoveTo(null);
		if (onExit != null)
		{
			onExit();
		}
	}

	internal void Add(State state)
	{
		states.Add(state);
	}

	internal void MoveTo(State next)
	{
		State previous = current;
		current = null;
		if (previous != null)
		{
			previous.Exit();
		}
		current = next;
		if (next != null)
		{
			next.Enter();
		}
	}
}
