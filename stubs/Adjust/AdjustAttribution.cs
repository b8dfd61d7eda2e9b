// Stand-in for the Adjust SDK: AdjustAttribution, no members (analytics are dropped).
namespace com.adjust.sdk
{
	public class AdjustAttribution
	{
	}
}
