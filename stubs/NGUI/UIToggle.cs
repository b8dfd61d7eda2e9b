// Stand-in for NGUI: UIToggle, an on/off control that a click flips; toggles of one group exclude each other.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	/// <summary>Enabled toggles, for the groups.</summary>
	public static List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles with the same non-zero group: turning one on turns the others off.</summary>
	public int group;
	/// <summary>Shown (alpha 1) while on, hidden (alpha 0) while off.</summary>
	public UIWidget activeSprite;
	/// <summary>The value the toggle takes when it starts; setting <c>value</c> before then sets this.</summary>
	public bool startsActive;
	/// <summary>Whether a grouped toggle may be turned off when no other toggle of its group is on.</summary>
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Receives the message <c>functionName</c> with the new value; this object when empty.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[System.NonSerialized] bool mIsActive;
	[System.NonSerialized] bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else Set(value, true);
		}
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	protected virtual void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = startsActive;
		if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
		Notify();
	}

	/// <summary>A click flips the value.</summary>
	protected virtual void OnClick()
	{
		if (enabled) value = !value;
	}

	/// <summary>Changes the value, keeps the group exclusive, and tells onChange and the receiver.</summary>
	public void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			startsActive = state;
			return;
		}
		if (mIsActive == state) return;
		if (!state && group != 0 && !optionCanBeNone)
		{
			bool otherOn = false;
			foreach (var t in list)
				if (t != null && t != this && t.group == group && t.value) otherOn = true;
			if (!otherOn) return;
		}

		mIsActive = state;
		if (state && group != 0)
		{
			foreach (var t in list.ToArray())
			{
				if (t == null || t == this || t.group != group || !t.value) continue;
				bool keep = t.optionCanBeNone;
				t.optionCanBeNone = true;
				t.Set(false, true);
				t.optionCanBeNone = keep;
			}
		}
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify) Notify();
	}

	void Notify()
	{
		var before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
			if (!string.IsNullOrEmpty(functionName))
			{
				var receiver = eventReceiver != null ? eventReceiver : gameObject;
				receiver.SendMessage(functionName, mIsActive, SendMessageOptions.DontRequireReceiver);
			}
		}
		finally
		{
			current = before;
		}
	}
}
