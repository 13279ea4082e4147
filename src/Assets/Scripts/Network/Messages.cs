/*
 * Holds the server texts from the user/login reply, keyed by type. Set replaces the whole table,
 * and asking for a missing type gives an empty string.
 */
using System.Collections.Generic;

namespace Network
{
	/// <summary>
	/// ログインで受け取るサーバー文言
	/// </summary>
	public static class Messages
	{
		private static Dictionary<int, string> messages = new Dictionary<int, string>();

		public static void Set(Api.UserLogin.ResponseData response)
		{
			// Cleared first, so a null or partial reply leaves no old texts behind. When a type
			// repeats, the last message wins.
			messages.Clear();
			if (response == null || response.server_message == null || response.server_message.list == null) { return; }

			foreach (var m in response.server_message.list)
			{
				if (m != null) { messages[m.type] = m.message; }
			}
		}

		public static string GetServerMessage(ServerMessageType type)
		{
			string message;
			return messages.TryGetValue((int)type, out message) ? message : string.Empty;
		}
	}
}
