using UnityEngine;

/// <summary>
/// The mark over an enemy that warns of its next hit. It shows only while a hit is planned, and
/// its progress rises from 0 to 1 over the last warningTime seconds before the hit.
/// </summary>
public class ShootNotificationSetter : MonoBehaviour
{
	public GameObject indicator;
	public float warningTime = 3f;

	public float progress { get; private set; }

	/// <summary>
	/// Seconds until the next planned hit; -1 when none is planned.
	/// </summary>
	public void timeLeft(float time)
	{
		bool hitPlanned = time >= 0f;
		Show(hitPlanned);
		if (hitPlanned)
		{
			SetProgress(Mathf.Clamp01(1f - time / warningTime));
		}
	}

	public void enemyKilled()
	{
		Show(false);
	}

	public void SetProgress(float value)
	{
		progress = value;
	}

	private void Show(bool show)
	{
		if (indicator != null && indicator.activeSelf != show)
		{
			indicator.SetActive(show);
		}
	}
}
