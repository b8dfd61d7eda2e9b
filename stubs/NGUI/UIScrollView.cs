// Stand-in for NGUI: UIScrollView (dragging and momentum move the panel) and SpringPanel (eases the panel to a target position).
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	/// <summary>How much of a drag carries on as momentum after the release.</summary>
	public float momentumAmount = 35f;
	/// <summary>How fast momentum dies down (per second).</summary>
	public float dampenStrength = 9f;

	/// <summary>Movement per 1/60 s still to come after a drag; it fades out.</summary>
	public Vector3 currentMomentum = Vector3.zero;

	UIPanel mPanel;
	bool mPressed;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>Moves the panel by the offset and its clip offset the other way, so the visible window stays put and the content scrolls.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		var p = panel;
		if (p != null)
		{
			var co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}

	/// <summary>A touch on the view starts (true) or ends (false) a drag.</summary>
	public void Press(bool pressed)
	{
		if (pressed == mPressed) return;
		mPressed = pressed;
		if (pressed)
		{
			currentMomentum = Vector3.zero;
			var sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			if (onDragStarted != null) onDragStarted();
		}
		else if (onDragFinished != null)
		{
			onDragFinished();
		}
	}

	/// <summary>A drag by this many units while pressed.</summary>
	public void Drag(Vector2 delta)
	{
		var offset = new Vector3(delta.x, delta.y, 0f);
		MoveRelative(offset);
		currentMomentum = Vector3.Lerp(currentMomentum, currentMomentum + offset * (0.01f * momentumAmount), 0.67f);
	}

	protected virtual void LateUpdate()
	{
		if (mPressed || currentMomentum.sqrMagnitude < 0.0001f) return;
		float delta = Time.unscaledDeltaTime;
		MoveRelative(currentMomentum * (delta * 60f));
		currentMomentum *= Mathf.Max(0f, 1f - dampenStrength * delta);
		if (currentMomentum.sqrMagnitude < 0.0001f)
		{
			currentMomentum = Vector3.zero;
			if (onStoppedMoving != null) onStoppedMoving();
		}
	}
}

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	/// <summary>The spring whose onFinished is running.</summary>
	public static SpringPanel current;

	/// <summary>Local position the panel moves to while the spring is enabled.</summary>
	public Vector3 target = Vector3.zero;
	/// <summary>Higher is faster.</summary>
	public float strength = 10f;

	public delegate void OnFinished();
	public OnFinished onFinished;

	UIPanel mPanel;

	/// <summary>Each frame the panel covers a share of the distance left (its clip offset moving the other way) and the spring disables itself on arrival.</summary>
	protected virtual void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		float delta = Time.unscaledDeltaTime;
		var before = transform.localPosition;
		var after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * delta));
		bool arrived = (after - target).sqrMagnitude < 0.01f;
		if (arrived) after = target;
		transform.localPosition = after;

		var offset = after - before;
		if (mPanel != null)
		{
			var co = mPanel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			mPanel.clipOffset = co;
		}

		if (arrived)
		{
			enabled = false;
			if (onFinished != null)
			{
				current = this;
				onFinished();
				current = null;
			}
		}
	}

	/// <summary>Starts moving the object's panel to the position.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		var sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
