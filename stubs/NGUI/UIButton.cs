// Stand-in for NGUI: UIWidgetContainer, UIButtonColor (state colours) and UIButton (click callbacks).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>
/// Colours a target widget after the button's state: normal, hover, pressed or disabled. NGUI's
/// pointer messages (OnHover, OnPress, OnDragOver, OnDragOut, OnSelect) change the state.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>The object whose widget is coloured; this object when empty.</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	/// <summary>Seconds a colour change takes; 0 changes at once.</summary>
	public float duration = 0.2f;

	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone;
	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] protected UIWidget mWidget;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>Enabled, and its collider (if it has one) enabled.</summary>
	public virtual bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			var col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set { enabled = value; }
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void Start()
	{
		if (!mInitDone) OnInit();
		if (!isEnabled) SetState(State.Disabled, true);
	}

	protected virtual void OnEnable()
	{
		if (mInitDone && !isEnabled) SetState(State.Disabled, true);
	}

	/// <summary>Leaving the screen returns the look to normal.</summary>
	protected virtual void OnDisable()
	{
		if (mInitDone && mState != State.Normal)
		{
			var tc = tweenTarget != null ? tweenTarget.GetComponent<TweenColor>() : null;
			if (tc != null) tc.enabled = false;
			SetState(State.Normal, true);
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	protected virtual void OnDragOver()
	{
		if (isEnabled) SetState(State.Pressed, false);
	}

	protected virtual void OnDragOut()
	{
		if (isEnabled) SetState(State.Normal, false);
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (isEnabled) SetState(isSelected ? State.Hover : State.Normal, false);
	}

	/// <summary>Changes the state and colours the target, at once or over <c>duration</c>.</summary>
	protected virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		UpdateColor(instant);
	}

	public void UpdateColor(bool instant)
	{
		if (tweenTarget == null) return;
		Color c;
		switch (mState)
		{
			case State.Hover: c = hover; break;
			case State.Pressed: c = pressed; break;
			case State.Disabled: c = disabledColor; break;
			default: c = mDefaultColor; break;
		}
		if (instant || duration <= 0f)
		{
			var tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null) tc.enabled = false;
			if (mWidget != null) mWidget.color = c;
		}
		else
		{
			TweenColor.Begin(tweenTarget, duration, c);
		}
	}
}

/// <summary>A button: a click (NGUI's "OnClick" message) runs <c>onClick</c> while the button is enabled.</summary>
public class UIButton : UIButtonColor
{
	/// <summary>The button being clicked while its onClick runs.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>Setting it enables or disables the collider (the component when there is none) and shows the state.</summary>
	public override bool isEnabled
	{
		get { return base.isEnabled; }
		set
		{
			if (isEnabled == value) return;
			var col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}
