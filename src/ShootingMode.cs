/// <summary>
/// Firing patterns: constant, in series, series with taunt, or always on.
/// </summary>
public enum ShootingMode
{
	constantly,
	series,
	seriesWithTaunt,
	alwaysOn,
}
