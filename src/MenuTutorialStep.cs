/*
 * Drives one highlighted tutorial step on a menu. A blocker stops other input, and a clicker sized
 * over the target's BoxCollider passes a tap on to the target as an OnClick message. An arrow and
 * a text label are placed beside the target, and an optional fade leaves a hole over it. Show does
 * this setup at once or after a delay, placing items in world space and clamping the label against
 * screen corners cached once from positioningCamera. A click hides every child and raises two
 * static events around the forwarded message.
 */
using UnityEngine;
using UnityHelpers;

public class MenuTutorialStep : MonoBehaviour
{
	public FadeWithRectHole fade;
	public GameObject blocker;
	public BoxCollider clicker;
	public UIWidget clickerWidget;
	public GameObject downArrow, rightArrow, whiteGlow, darkGlow;
	public GameObject stepLabelObject;
	private UILabelExt _stepLabel;
	private UISprite _stepLabelBckg;

	/// <summary>
	/// World-space corners of the screen, filled once by CalculateScreenPosition and read by
	/// FitHorizontallyWithinScreen to keep the label in view.
	/// </summary>
	private Vector3 screenTopRight;
	private Vector3 screenBottomLeft;
	private bool    screenPositionsCalculated = false;

	public Camera positioningCamera;
	/// <summary>
	/// Set in Awake; Instance looks up a GameObject named MenuTutorialStep only while this is still
	/// null.
	/// </summary>
	static MenuTutorialStep instance;

	/// <summary>
	/// Dispatched through Evt when the clicker is tapped: the first before the target receives
	/// OnClick, the second after all children have been hidden.
	/// </summary>
	public static string PRE_ON_CLICK_EVENT = "PreOnClickEvent_MenuTutorialStep", ON_CLICK_EVENT = "OnClickEvent_MenuTutorialStep";

	public static MenuTutorialStep Instance
	{
		get
		{
			if (instance != null)
				return instance;
			// A found component is cached in instance; when nothing named MenuTutorialStep exists
			// an error is logged and null is returned.
			var go = GameObject.Find("MenuTutorialStep");
			if (go != null)
			{
				instance = go.GetComponent<MenuTutorialStep>();
				return instance;
			}
			DDebug.LogError("No MenuTutorialStep instance available", LogTags.Tutorial);
			return null;
		}
	}

	void Awake()
	{
		// Registers itself and then deactivates, so the step stays hidden until Lock, ShowBlocker
		// or Show switches it on.
		instance = this;
		gameObject.SetActive(false);
		screenBottomLeft = Vector3.zero;
		CalculateScreenPosition();
	}

	Vector3 WorldToScreenPoint(Vector3 position)
	{
		Vector3  localScaleOfParent = transform.localScale;
		Transform currentParent = transform.parent;

		while (currentParent != null)
		{
			localScaleOfParent.x *= currentParent.localScale.x;
			localScaleOfParent.y *= currentParent.localScale.y;
			localScaleOfParent.z *= currentParent.localScale.z;
			currentParent = currentParent.parent;
		}

		return positioningCamera.WorldToScreenPoint(position);
	}

	Bounds BoundsToScreenCoords(Bounds bounds)
	{
		// The center given to the constructor is replaced by SetMinMax, which rebuilds center and
		// extents from the converted min and max corners.
		var boundsCenter = WorldToScreenPoint(bounds.center);
		var result = new Bounds(boundsCenter, Vector3.zero);
		result.SetMinMax(WorldToScreenPoint(bounds.min), WorldToScreenPoint(bounds.max));
		return result;
	}



	void CalculateScreenPosition()
	{
		// Runs once per component; later calls, including the one from each Show, reuse the first
		// corners, so they match the screen size at that time.
		if (!screenPositionsCalculated)
		{
			Vector3  localScaleOfParent = transform.localScale;
			Transform currentParent = transform.parent;

			while (currentParent != null)
			{
				localScaleOfParent.x *= currentParent.localScale.x;
				localScaleOfParent.y *= currentParent.localScale.y;
				localScaleOfParent.z *= currentParent.localScale.z;
				currentParent = currentParent.parent;
			}
			// Screen pixels (0,0) and (Screen.width, Screen.height) mapped to world space give the
			// left and right edges that FitHorizontallyWithinScreen compares against.
			screenBottomLeft = positioningCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
			screenTopRight = positioningCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

			screenPositionsCalculated = true;
		}

	}

	UISprite stepLabelBckg
	{
		get
		{
			if (_stepLabelBckg == null) GetLabelComponents();
			return _stepLabelBckg;
		}
	}

	UILabelExt stepLabel
	{
		get
		{
			if (_stepLabel == null) GetLabelComponents();
			return _stepLabel;
		}
	}

	void GetLabelComponents()
	{
		// Takes the first UILabelExt and first UISprite under stepLabelObject, inactive ones
		// included; stepLabelObject must hold at least one of each or the [0] index throws.
		_stepLabel = stepLabelObject.GetComponentsInChildren<UILabelExt>(true)[0];
		_stepLabelBckg = stepLabelObject.GetComponentsInChildren<UISprite>(true)[0];
	}

	public void HideAll()
	{
		// Deactivates direct children only; the root stays active, so a later Show can switch its
		// parts back on.
		foreach (Transform t in gameObject.transform)
		{
			t.gameObject.SetActive(false);
		}
	}

	public enum GlowType { dark, white }

	/// <summary>
	/// Combinable bits: addFade is 1 and dontBlock is 2, so passing 3 adds the fade and leaves the
	/// blocker off.
	/// </summary>
	[System.Flags]
	public enum ExtraParams { addFade = 1 << 0, dontBlock = 1 << 1 }

	public void Lock()
	{
		// Turns on only the root and blocker; every other child keeps its current state.
		gameObject.SetActive(true);
		blocker.SetActive(true);
	}

	public void ShowBlocker()
	{
		gameObject.SetActive(true);
		blocker.SetActive(true);
		// Unlike Lock, this also turns off the fade and both glows.
		fade.gameObject.SetActive(false);
		darkGlow.SetActive(false);
		whiteGlow.SetActive(false);
	}

	/// <summary>
	/// Declared as bits, but Show compares with equality, so a combined value matches none of its
	/// branches and leaves the arrow unrotated at the collider center.
	/// </summary>
	public enum Alignment { up = 1 << 0, down = 1 << 1, left = 1 << 2, right = 1 << 3 }

	/// <summary>
	/// Shows the tutorial step. 
	/// </summary>
	/// <param name="label">Text for the step label</param>
	/// <param name="target">Target. Expected to contain a BoxCollider on self or in any of children.
	/// It will receive OnClick message.</param>
	/// <param name="alignment">Alignment. Values - up, down, left and right. Determines where the tutorial arrow will point.</param>
	/// <param name="space">Additional space for the arrow. Default 0.05</param>
	/// <param name="glowType">Dark or white. Values - Dark and White. Chooses between bright and dark glow.</param>
	/// <param name="screenEdgeGap"> Min distance from screen edge </param>
	public void Show(string label, GameObject target, Alignment alignment, float delay = .5f, float space = .05f,
		GlowType glowType = GlowType.dark, float screenEdgeGap = .1f, ExtraParams extraParams = 0)
	{
		gameObject.SetActive(true);
		if ((extraParams & ExtraParams.dontBlock) != 0)
		{
			blocker.SetActive(false);
		}
		else
		{
			blocker.SetActive(true);
		}
		// The fade starts hidden and is shown in the callback only when addFade is set, once the
		// target's bounds are known.
		fade.gameObject.SetActive(false);
		CalculateScreenPosition();
		// Both glows are cleared first, so at most one is active after the branch below.
		darkGlow.SetActive(false);
		whiteGlow.SetActive(false);
		if (glowType == GlowType.dark)
		{
			darkGlow.SetActive(true);
		}
		else if (glowType == GlowType.white)
		{
			whiteGlow.SetActive(true);
		}
		// Everything that measures the target runs here, so after a delay it uses the target's
		// position and size at that later moment.
		Call.Delegate showCallback = delegate()
		{
			clicker.gameObject.SetActive(true);
			stepLabel.text = label;
			stepLabelBckg.ResetAnchors();
			stepLabelBckg.UpdateAnchors();
			// The target needs a BoxCollider on itself or a child. The clicker size is the
			// collider size times its parent's local scale, truncated to int: size 200x80 under a
			// parent scaled 0.5 gives 100x40.
			BoxCollider c = target.GetComponentOnSelfOrInChilds<BoxCollider>();
			clickerWidget.SetDimensions((int)(c.transform.parent.localScale.x * c.size.x), (int)(c.transform.parent.localScale.y * c.size.y));
			clicker.transform.position = c.transform.position;
			// After moving to the collider's pivot, the clicker is shifted by the collider's
			// center offset, scaled the same way, so it covers the collider's actual box.
			clicker.transform.localPosition += new Vector3(c.center.x * c.transform.parent.localScale.x, c.center.y * c.transform.parent.localScale.y, c.center.z * c.transform.parent.localScale.z);
			UIButtonDelegate bd = clicker.gameObject.SafeComponent<UIButtonDelegate>();
			// The same clicker is reused, so this replaces the handler from any earlier step.
			// HideAll runs before ON_CLICK_EVENT so a listener that starts the next step with Show
			// isn't hidden straight afterwards.
			bd.onClickHandler = delegate()
			{
				Evt.Dispatch(PRE_ON_CLICK_EVENT);
				target.SendMessage("OnClick");
				HideAll();
				Evt.Dispatch(ON_CLICK_EVENT);
			};
			stepLabelObject.SetActive(true);
			// One arrow object serves all four directions; only its z rotation changes.
			downArrow.SetActive(true);

			Vector3 arrowRotation = Vector3.zero;
			if (alignment == Alignment.down)
			{
				arrowRotation.z = 180;
			}
			else if (alignment == Alignment.up)
			{
				arrowRotation.z = 0;
			}
			else if (alignment == Alignment.left)
			{
				arrowRotation.z = 90;
			}
			else if (alignment == Alignment.right)
			{
				arrowRotation.z = 270;
			}
			downArrow.transform.localRotation = Quaternion.Euler(arrowRotation);
			Bounds aB = c.bounds;

			// Measured after rotating, so the extents fit the turned arrow; for left or right,
			// width and height swap.
			var arrowWidgetBounds = CalculateAbsoluteWidgetBounds(downArrow.transform);
		
			// Worked case for down: with collider center y 0 and extents.y 0.2, arrow extents.y
			// 0.05 and space 0.05, the arrow center lands at y -0.3, just below the collider.
			Vector3 downPos = aB.center;
			if (alignment == Alignment.down)
			{
				downPos.y -= aB.extents.y + arrowWidgetBounds.extents.y + space;
			}
			else if (alignment == Alignment.up)
			{
				downPos.y += aB.extents.y + arrowWidgetBounds.extents.y + space;
			}
			else if (alignment == Alignment.left)
			{
				downPos.x -= aB.extents.x + arrowWidgetBounds.extents.x + space;
			}
			else if (alignment == Alignment.right)
			{
				downPos.x += aB.extents.x + arrowWidgetBounds.extents.x + space;
			}
			downArrow.transform.position = downPos;

			var bounds = CalculateAbsoluteWidgetBounds(stepLabelObject.transform);
			// The label is offset from the arrow center by the arrow's half size plus its own;
			// with the numbers above and label extents.y 0.1 it lands at y -0.45. Only up and down
			// are clamped horizontally to the screen.
			Vector3 labelPos = downPos;
			if (alignment == Alignment.down)
			{
				labelPos.y -= arrowWidgetBounds.extents.y + bounds.extents.y;
			  labelPos=	FitHorizontallyWithinScreen(labelPos, bounds, screenEdgeGap);

			}
			else if (alignment == Alignment.up)
			{
				labelPos.y += arrowWidgetBounds.extents.y + bounds.extents.y;
				labelPos = FitHorizontallyWithinScreen(labelPos, bounds, screenEdgeGap);
			}
			else if (alignment == Alignment.left)
			{
				labelPos.x -= arrowWidgetBounds.extents.x + bounds.extents.x;
			}
			else if (alignment == Alignment.right)
			{
				labelPos.x += arrowWidgetBounds.extents.x + bounds.extents.x;
			}
			stepLabelObject.transform.position = labelPos;
			if ((extraParams & ExtraParams.addFade) != 0)
			{
				fade.gameObject.SetActive(true);

				// The hole is given in screen pixels, converted from the collider's world bounds.
				fade.Show(BoundsToScreenCoords(aB));
			}
		};
		// A zero delay runs the callback in the same frame instead of scheduling it.
		if (Mathf.Approximately(delay, 0))
			showCallback.Invoke();
		else
			Delayed.Call(delay, showCallback);
	}



	private Vector3 FitHorizontallyWithinScreen(Vector3 objectPos, Bounds objectBounds, float edgeSpace = 0.1f)
	{
		// The right edge is checked first. Example: with screenTopRight.x 1.5, extents.x 0.4 and
		// gap 0.1, x 1.2 gives 1.7 > 1.5, so x becomes 1.0. When the right edge overflows, the
		// left edge is not checked.
		if (objectPos.x + objectBounds.extents.x + edgeSpace > screenTopRight.x)
		{
			objectPos.x = screenTopRight.x - objectBounds.extents.x - edgeSpace;
		}
		else if (objectPos.x - objectBounds.extents.x - edgeSpace < screenBottomLeft.x)
		{
			objectPos.x = screenBottomLeft.x + objectBounds.extents.x + edgeSpace;
		}

		return objectPos;
	}

	/// <summary>
	/// Union of the world corners of each enabled UIWidget on or under trans, inactive children
	/// included. With no widgets it returns a zero-size box at trans, and with a null trans a
	/// zero-size box at the origin.
	/// </summary>
	Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans != null)
		{
			var widgets = trans.GetComponentsInChildren<UIWidget>(true);

			if (widgets.Length == 0) return new Bounds(trans.position, Vector3.zero);

			Vector3             minCorner = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3             maxCorner = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int widgetIndex = 0, max = widgets.Length; widgetIndex < max; ++widgetIndex)
			{
				UIWidget uiWidget = widgets[widgetIndex];
				if (uiWidget.enabled)
				{
					Vector3[] worldCorners = uiWidget.worldCorners;
					for (int cornerIndex = 0; cornerIndex < 4; ++cornerIndex)
					{
						maxCorner = Vector3.Max(worldCorners[cornerIndex], maxCorner);
						minCorner = Vector3.Min(worldCorners[cornerIndex], minCorner);
					}
				}
			}

			// Starting a zero-size box at minCorner and encapsulating maxCorner yields exactly the
			// min/max box.
			Bounds b = new Bounds(minCorner, Vector3.zero);
			b.Encapsulate(maxCorner);
			return b;
		}
		return new Bounds(Vector3.zero, Vector3.zero);
	}
	public void TemporaryHide()
	{
		// Deactivating only the root keeps each child's own active flag, so ShowAfterTemporaryHide
		// brings the step back as it was.
		gameObject.SetActive(false);
	}

	public void ShowAfterTemporaryHide()
	{
		gameObject.SetActive(true);
	}
}
