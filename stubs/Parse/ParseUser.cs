// Stand-in for the Parse SDK: ParseUser.LogOut, with no remote service (nobody is ever signed in).
namespace Parse
{
	public class ParseUser
	{
		public static void LogOut()
		{
		}
	}
}
