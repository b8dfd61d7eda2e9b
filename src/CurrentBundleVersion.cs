/// <summary>
/// Static constants for the build's version string, bundle identifier, product name and numeric
/// bundle version code.
/// </summary>
public static class CurrentBundleVersion
{
    public static readonly string version = "3.5.0";
    public static readonly string bundleId = "mobi.galnovia.gunreloaded";
    public static readonly string productName = "GUN";
	public static readonly int bundleVersionCode = 821;
}
