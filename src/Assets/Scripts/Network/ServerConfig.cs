/*
 * Holds the API and asset URLs and the asset version. ApiUrl falls back to the default URL until
 * SetApiUrl stores one, and SetDefaultApiUrl clears it again.
 */
using System;
using UnityEngine;

namespace Network
{
	/// <summary>
	/// 接続先。最初の URL（system/getUrl の送り先）は環境変数 BOK_SERVER_URL か Resources/ServerConfig.txt から読む
	/// </summary>
	public static class ServerConfig
	{
		public enum ServerKind
		{
			Default,	// 設定の URL
		}

		private const string UrlEnvironmentVariable = "BOK_SERVER_URL";
		private const string SettingResourceName = "ServerConfig";

		private static string apiUrl;

		public static ServerKind Kind { get; private set; }

		// system/getUrl で受け取るまでは最初の URL
		public static string ApiUrl { get { return string.IsNullOrEmpty(apiUrl) ? DefaultApiUrl : apiUrl; } }
		public static string AssetUrl { get; private set; }
		public static string Version { get; private set; }

		public static string DefaultApiUrl
		{
			get
			{
				// Read again on every access. The environment variable takes precedence, and the
				// text resource is used only when the variable is empty or missing.
				var url = Environment.GetEnvironmentVariable(UrlEnvironmentVariable);
				if (string.IsNullOrEmpty(url))
				{
					var setting = Resources.Load<TextAsset>(SettingResourceName);
					url = (setting != null) ? setting.text : string.Empty;
				}
				// Trimmed so that a trailing newline in the text asset does not end up in the URL.
				// The result is empty when neither source is set.
				return (url ?? string.Empty).Trim();
			}
		}

		public static void SetDefaultApiUrl(ServerKind kind)
		{
			Kind = kind;
			apiUrl = null;
		}

		public static void SetApiUrl(string url) { apiUrl = url; }
		public static void SetAssetUrl(string url) { AssetUrl = url; }
		public static void SetVersion(string version) { Version = version; }
	}
}
