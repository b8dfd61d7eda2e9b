// Stand-in for NGUI: EventDelegate, the callback lists of widgets and tweens (onClick, onChange, onFinished).
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[NonSerialized] Callback mCallback;

	/// <summary>A one-shot delegate is removed from its list after it has run once.</summary>
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	/// <summary>False when empty, or when the method's owner is a destroyed engine object.</summary>
	public bool isValid
	{
		get
		{
			if (mCallback == null) return false;
			if (mCallback.Target is UnityEngine.Object owner) return owner != null;
			return true;
		}
	}

	public bool Execute()
	{
		if (!isValid) return false;
		mCallback();
		return true;
	}

	public void Clear()
	{
		mCallback = null;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return mCallback != null && mCallback.Equals(cb);
		return ReferenceEquals(this, obj);
	}

	public override int GetHashCode()
	{
		return mCallback != null ? mCallback.GetHashCode() : 0;
	}

	/// <summary>Runs every delegate of the list in order (a copy, so callbacks may change the list) and drops the one-shot ones.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0) return;
		var copy = list.ToArray();
		for (int i = 0; i < copy.Length; ++i)
		{
			var del = copy[i];
			if (del == null) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	/// <summary>Executes the list with the control's static current set to sender meanwhile.</summary>
	public static void Execute<T>(List<EventDelegate> list, ref T current, T sender)
	{
		T before = current;
		current = sender;
		try
		{
			Execute(list);
		}
		finally
		{
			current = before;
		}
	}

	/// <summary>Replaces the whole list with this one callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>Adds the callback unless the list already holds it; returns its entry.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null || callback == null) return null;
		foreach (var existing in list)
			if (existing != null && existing.Equals(callback)) return existing;
		var del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
