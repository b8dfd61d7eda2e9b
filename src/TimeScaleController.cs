using UnityEngine;

/// <summary>
/// Combines what slows the game into Time.timeScale: the bullet time camera animation plays at
/// TimeScale.scale, and the slow motion boost slows whatever else runs to SlowMotionTimeScale. A
/// pause runs at normal speed: PlayerManager stops the play itself, and the menus, popups and
/// results shown meanwhile wait on game time.
/// </summary>
public static class TimeScaleController
{
	public const float SlowMotionTimeScale = 0.25f;

	private static bool gamePaused;
	private static bool bulletTimeAnim;
	private static bool slowMotionBoost;

	public static bool GamePaused
	{
		get { return gamePaused; }
		set { gamePaused = value; Apply(); }
	}

	public static bool BulletTimeAnim
	{
		get { return bulletTimeAnim; }
		set { bulletTimeAnim = value; Apply(); }
	}

	public static bool SlowMotionBoost
	{
		get { return slowMotionBoost; }
		set { slowMotionBoost = value; Apply(); }
	}

	public static void ResetTimeScale()
	{
		gamePaused = false;
		bulletTimeAnim = false;
		slowMotionBoost = false;
		TimeScale.scale = 1f;
	}

	public static void Apply()
	{
		if (gamePaused)
		{
			Time.timeScale = 1f;
			return;
		}
		float scale = bulletTimeAnim ? TimeScale.scale : 1f;
		if (slowMotionBoost)
		{
			scale *= SlowMotionTimeScale;
		}
		Time.timeScale = scale;
	}
}
