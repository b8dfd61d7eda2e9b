/// <summary>
/// A move of a StateMachine from one state to another; see there.
/// </summary>
public class Transition
{
	public System.Action onEnter;
	public System.Action onExit;

	private bool entered;

	public State from { get; private set; }
	public State to { get; private set; }

	public Transition(State from, State to)
	{
		this.from = from;
		this.to = to;
		from.AddTransition(this);
	}

	/// <summary>
	/// Moves the machine to the target state, when it is in the source state; otherwise does nothing.
	/// </summary>
	public void Perform()
	{
		if (from.machine.current == from)
		{
			from.machine.MoveTo(to);
		}
	}

	internal void Enter()
	{
		if (!entered)
		{
			entered = true;
			if (onEnter != null)
			{
				onEnter();
			}
		}
	}

	internal void Exit()
	{
		if (entered)
		{
			entered = false;
			if (onExit != null)
			{
				onExit();
			}
		}
	}
}
