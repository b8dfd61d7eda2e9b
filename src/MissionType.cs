/// <summary>
/// Mission types under the names some callers use; the types themselves are ChallengeMission.Type.
/// </summary>
public static class MissionType
{
	public const ChallengeMission.Type Survival = ChallengeMission.Type.survival;

	/// <summary>
	/// No mission of ChallengeMission.Type is a defense mission, so nothing compares equal to it.
	/// </summary>
	public const ChallengeMission.Type DEFENSE = (ChallengeMission.Type)(-1);
}
