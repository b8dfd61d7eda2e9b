/// <summary>
/// Wall shadow decal setups, ranging from four decals down to none.
/// </summary>
public enum WallShadowDecals
{
	fourDecals,
	twoDecals,
	oneUltraSurround,
	noDecals
}
