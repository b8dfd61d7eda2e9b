// Stand-in for the Adjust SDK: AdjustConfig, no members (analytics are dropped).
namespace com.adjust.sdk
{
	public class AdjustConfig
	{
	}
}
