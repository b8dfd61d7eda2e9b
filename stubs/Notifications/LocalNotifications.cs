// Stand-in for the device's local notifications: keeps each scheduled reminder and drops a cancelled one (nothing is shown).
using System.Collections.Generic;

public static class LocalNotifications
{
	public class Reminder
	{
		public int id;
		public string title;
		public string text;
		public int delaySeconds;
	}

	/// <summary>Every reminder scheduled and not cancelled, in the order scheduled.</summary>
	public static readonly List<Reminder> Scheduled = new List<Reminder>();

	public static void Schedule(int id, string title, string text, int delaySeconds)
	{
		Scheduled.Add(new Reminder { id = id, title = title, text = text, delaySeconds = delaySeconds });
	}

	public static void Cancel(int id)
	{
		Scheduled.RemoveAll(r => r.id == id);
	}
}
