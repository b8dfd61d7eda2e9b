/// <summary>
/// A task done once its count reaches amount. GetAmount() is the count so far.
/// </summary>
public class TaskWithAmount : Task
{
	public int amount = 1;

	[System.NonSerialized]
	private int current;

	public override void Reset()
	{
		base.Reset();
		current = 0;
	}

	public int GetAmount()
	{
		return current;
	}

	public override bool IsDone()
	{
		return base.IsDone() || current >= amount;
	}

	protected void Add(int count)
	{
		current += count;
		if (current >= amount)
		{
			Finish();
		}
	}
}
