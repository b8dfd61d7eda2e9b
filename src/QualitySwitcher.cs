/*
 * Lets the player pick low, normal or high quality through three pairs of on/off button objects,
 * where the Off object of each pair is the clickable one. Start wires those clicks and sets up the
 * progress monit, and OnEnable syncs the pairs to the current quality. A click shows the monit,
 * then after a short delay updates the pairs, hides the monit and applies the level through
 * QualityController.
 */
using UnityEngine;
using UnityHelpers;

public class QualitySwitcher : MonoBehaviour
{
	public GameObject lowBtnOn, normalBtnOn, highBtnOn;
	public GameObject lowBtnOff, normalBtnOff, highBtnOff;
	public SimpleMonit operationInProgress;

	void Start()
	{
		Application.targetFrameRate = 30;

		// Clicks are wired only when all six button objects are assigned; otherwise clicking does
		// nothing.
		if (lowBtnOff && normalBtnOff && highBtnOff
		   && lowBtnOn && normalBtnOn && highBtnOn) {

			lowBtnOff.SafeComponent<UIButtonDelegate> ().onClickHandler = delegate {
				SetQuality (QualityController.QualityLevel.LOW);
				NotifyAnalytics();
			};

			normalBtnOff.SafeComponent<UIButtonDelegate> ().onClickHandler = delegate {
				SetQuality (QualityController.QualityLevel.NORMAL);
				NotifyAnalytics();
			};

			highBtnOff.SafeComponent<UIButtonDelegate> ().onClickHandler = delegate {
				SetQuality (QualityController.QualityLevel.HIGH);
				NotifyAnalytics();
			};
		}

		// Falls back to the monit owned by UIManager when none is set in the inspector.
		if (operationInProgress == null && UIManager.Instance != null)
			operationInProgress = UIManager.Instance.operationInProgress;
		
		if (operationInProgress != null) {
			Debug.Log ("show inf one pos");
			operationInProgress.SetTitle(Localization.Get("operationInProgressHeader"));
			operationInProgress.SetMessage (Localization.Get ("operationInProgressDescription"));
		}
	}

	void OnEnable()
	{
		SetRadioButton ();
	}

	void NotifyAnalytics()
	{
		Evt<string, string>.Dispatch("GameAnalytics.GameSettingsChange", "gameQuality", "user_change");
	}
		
	void SetQuality(QualityController.QualityLevel qualityLevel, bool showOperationInProgress = true)
	{
		if (operationInProgress != null && showOperationInProgress)
			operationInProgress.Show ();

		// The pairs are set from qualityLevel rather than read back, since
		// QualityController.SetQuality runs only after them in this callback.
		Delayed.Call (0.3f, delegate {
			
			SetRadioButton (qualityLevel);	

			if (operationInProgress != null)
				operationInProgress.Hide();

			QualityController.SetQuality (qualityLevel);
		});
	}
		
	void SetRadioButton(QualityController.QualityLevel qualityLevel = QualityController.QualityLevel.UNDEFINED)
	{
		#region radio button control
		if (lowBtnOff && normalBtnOff && highBtnOff
			&& lowBtnOn && normalBtnOn && highBtnOn) {

			// UNDEFINED means no level was given, so the stored one is read; a level matching none
			// of the three leaves every pair showing Off.
			QualityController.QualityLevel currentQuality = qualityLevel== QualityController.QualityLevel.UNDEFINED ? QualityController.GetQuality () : qualityLevel;

			lowBtnOff.SetActive (true);
			normalBtnOff.SetActive (true);
			highBtnOff.SetActive (true);


			lowBtnOn.SetActive (false);
			normalBtnOn.SetActive (false);
			highBtnOn.SetActive (false);


			if (currentQuality == QualityController.QualityLevel.LOW) {
				lowBtnOff.SetActive (false);
				lowBtnOn.SetActive (true);
			} else if (currentQuality == QualityController.QualityLevel.NORMAL) {
				normalBtnOff.SetActive (false);
				normalBtnOn.SetActive (true);
			} else if (currentQuality == QualityController.QualityLevel.HIGH) {
				highBtnOff.SetActive (false);
				highBtnOn.SetActive (true);
			}
		}
		#endregion
	}
}
