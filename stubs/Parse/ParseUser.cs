// Stand-in for the Parse SDK: ParseUser.LogOut, with no remote service (nobody is ever signed in).
namespace Parse
{
	public class ParseUser
	{
		private static ParseUser currentUser;

		public static void LogOut()
		{
			currentUser = null;
		}
	}
}
