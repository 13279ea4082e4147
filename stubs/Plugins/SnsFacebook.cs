// Stand-in for the game's Facebook sign-in wrapper (SNS.Facebook over the Facebook SDK): never
// logged in unless a test sets the account that a log-in returns.
using System;

namespace SNS
{
	public static class Facebook
	{
		// The id a log-in answers with; empty = the log-in fails or is cancelled.
		public static string AccountForLogin = "";
		static string userId = "";

		public static string GetUserId() { return userId; }

		public static void Login(Action<string> onFinished)
		{
			userId = AccountForLogin ?? "";
			if (onFinished != null) onFinished(userId);
		}

		public static void Logout() { userId = ""; }
	}
}
