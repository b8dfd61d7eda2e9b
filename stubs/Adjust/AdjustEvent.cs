// Stand-in for the Adjust SDK: AdjustEvent, no members (analytics are dropped).
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
	}
}
