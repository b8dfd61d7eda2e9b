/// <summary>
/// Tutorial steps that callers outside TutorialManager name without its prefix; the steps are
/// TutorialManager.TutorialState.
/// </summary>
public static class TutorialState
{
	/// <summary>
	/// No step of this version restarts the first mission: TutorialManager stores only its start and
	/// completed steps, so no stored step equals this one.
	/// </summary>
	public const TutorialManager.TutorialState RESTART_MISSION = (TutorialManager.TutorialState)(-1);
}
