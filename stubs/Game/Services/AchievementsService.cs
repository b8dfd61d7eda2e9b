// Stand-in for the game's achievements service (AchievementsService): there is no games service to sign in to, so the player is never signed in and achievement progress is dropped.
public static class AchievementsService
{
	public enum Achievements
	{
		kill50,
		kill100,
		kill500,
		headshot50,
		headshot100,
		headshot500,
		harbourCompleted,
		metroCompleted,
		firstSpecialOpsCompleted
	}

	public static void AutoSignInIfEnabled()
	{
		DDebug.Log("Achievements service: not signed in", LogTags.Sys);
	}

	public static void UnlockAchievement(Achievements achievement)
	{
	}

	public static void IncrementAchievement(Achievements achievement, int steps)
	{
	}
}
