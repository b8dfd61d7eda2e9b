/// <summary>
/// Hands the purchase controller the one store manager of the app.
/// </summary>
public static class IAPsManagerEditor
{
	private static IAPsManager instance;

	public static IAPsManager GetInstance()
	{
		if (instance == null)
		{
			instance = new IAPsManager();
		}
		return instance;
	}
}
