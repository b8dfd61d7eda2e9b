using System.Collections.Generic;

/// <summary>
/// A state of a StateMachine; see there.
/// </summary>
public class State
{
	public System.Action onEnter;
	public System.Action onExit;

	private readonly List<Transition> transitions = new List<Transition>();

	public StateMachine machine { get; private set; }

	public State(StateMachine machine)
	{
		this.machine = machine;
		machine.Add(this);
	}

	internal void AddTransition(Transition transition)
	{
		transitions.Add(transition);
	}

	internal void Enter()
	{
		if (onEnter != null)
		{
			onEnter();
		}
		// onEnter may already have moved the machine on or stopped it.
		foreach (Transition transition in transitions)
		{
			if (machine.current != this)
			{
				break;
			}
			transition.Enter();
		}
	}

	internal void Exit()
	{
		foreach (Transition transition in transitions)
		{
			transition.Exit();
		}
		if (onExit != null)
		{
			onExit();
		}
	}
}
