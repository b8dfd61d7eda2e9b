/*
 * Keeps a UILabel, or the UIText when no label exists, showing the player's rounded soft or hard
 * currency. OnEnable writes the current value and starts a half-second polling coroutine, which
 * reloads theValue from the shown text and, only when customEvent is empty, pulls the balance from
 * UserPreferences; otherwise the integer event named by customEvent drives updates. UpdateCurrency
 * rewrites the text only when the number changed and can play a scale pulse plus an icon nudge.
 */
using UnityEngine;
using System.Collections;

public class CurrencyListener : MonoBehaviour
{
	public bool soft;
	public string customEvent;
	public bool anim;
	public GameObject icon;

	int theValue = -1;
	UILabel label;
	UIText text;
	Vector3 originalScale;
	Vector3 originalIconPosition = Vector3.zero;
	int refreshOnEnable = 0;
	UnityHelpers.Action currentAnim;
	UnityHelpers.Action currentIconAnim;

	void OnEnable()
	{
		label = GetComponent<UILabel>();
		text = GetComponent<UIText>();
		originalScale = transform.localScale;

		if(icon != null)
		{
			originalIconPosition = icon.transform.localPosition;
		}

		string value;
		if(soft)
		{
			value = Mathf.RoundToInt(UserPreferences.SoftCurrency).ToString();
		}
		else
		{
			value = Mathf.RoundToInt(UserPreferences.HardCurrency).ToString();
		}

		if(label == null)
		{
			text.text = value;
		}
		else
		{
			label.text = value;
		}

		Evt<int>.Register(customEvent, UpdateCurrency);
		StartCoroutine("UpdateCoroutine");	
		refreshOnEnable = 0;
	}

	void OnDisable()
	{
		StopCoroutine("UpdateCoroutine");
		Evt<int>.Unregister(customEvent, UpdateCurrency);
	}

	void OnDestroy()
	{
		this.StopAllCoroutines();
	}

	IEnumerator UpdateCoroutine()
	{
		while(true)
		{
			var txt = label == null ? text.text : label.text;
			// Rereading the shown number each tick makes the change check compare against what is
			// on screen; the text must parse as an integer.
			theValue = int.Parse(txt);

			if(string.IsNullOrEmpty(customEvent))
			{
				if(soft)
				{
					UpdateCurrency(Mathf.RoundToInt(UserPreferences.SoftCurrency));
				}
				else
				{
					UpdateCurrency(Mathf.RoundToInt(UserPreferences.HardCurrency));
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	void UpdateCurrency(int newValueInt)
	{
		// While the object is inactive the new value is only stored, and no text or animation
		// changes.
		if(!this.gameObject.activeInHierarchy)
		{
			refreshOnEnable = newValueInt;
			return;
		}
		
		if(theValue != newValueInt)
		{
			theValue = newValueInt;

			if(label == null)
			{
				text.text = theValue.ToString();
			}
			else
			{
				label.text = theValue.ToString();
			}
			
			if(anim)
			{
				// A pulse still running is aborted first, so a quick second change starts a fresh
				// pulse instead of running two at once.
				if(currentAnim != null)
				{
					currentAnim.Abort();
					currentAnim = null;
				}
				
				var origScaleSpecial = originalScale * 1.1f;
				currentAnim = new UnityHelpers.Sequence (
					new UnityHelpers.ScaleTo(origScaleSpecial, 0.05f)
					,new UnityHelpers.EaseExponentialOut(new UnityHelpers.ScaleTo(originalScale, 0.3f))
					,new UnityHelpers.Call(()=>{
						currentAnim = null;
					})
				);

				if(this.gameObject != null && this.gameObject.activeSelf)
				{
					currentAnim.Start(gameObject);
				}

				if(icon != null)
				{
					// The icon jumps 10 units left at once (duration 0) and eases back to its
					// original position over 0.3 s.
					var originalIconPositionSpecial = originalIconPosition + Vector3.left*10;

					if(currentIconAnim != null)
					{
						currentIconAnim.Abort();
						currentIconAnim = null;
					}
					
					currentIconAnim = new UnityHelpers.Sequence (
						new UnityHelpers.MoveLocalTo(originalIconPositionSpecial, 0)
						,new UnityHelpers.EaseExponentialOut(new UnityHelpers.MoveLocalTo(originalIconPosition, 0.3f))
						,new UnityHelpers.Call(()=>{
							currentIconAnim = null;
						})
					);

					if(icon != null && icon.activeSelf)
					{
						currentIconAnim.Start(icon);
					}
				}
			}
		}
	}
}
