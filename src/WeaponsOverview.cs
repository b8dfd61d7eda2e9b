/*
 * When enabled, dispatches TopControl.SHOW_BOTTOM with both flags set to true.
 */
using UnityEngine;

public class WeaponsOverview : MonoBehaviour
{
	void Start()
	{
		ProcessAnalyticsDecisionPoint();
	}

	void ProcessAnalyticsDecisionPoint()
	{
	}

	void OnEnable()
	{
		Evt<bool, bool>.Dispatch(TopControl.SHOW_BOTTOM, true, true);
	}
}
