/// <summary>
/// World names under the names some callers use; the worlds themselves are ChallengeMissionSet.World.
/// </summary>
public static class ChallengeWorld
{
	public const ChallengeMissionSet.World Desert = ChallengeMissionSet.World.desert;
}
