/// <summary>
/// The time scale the bullet time camera animation sets; TimeScaleController applies it while that
/// animation plays.
/// </summary>
public static class TimeScale
{
	private static float _scale = 1f;

	public static float scale
	{
		get { return _scale; }
		set { _scale = value; TimeScaleController.Apply(); }
	}
}
