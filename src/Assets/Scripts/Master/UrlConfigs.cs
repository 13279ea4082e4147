/*
 * Caches server URLs keyed by integer type from the login response, plus one store URL chosen by
 * platform id. Lookups of a type that was never set return an empty string rather than throwing.
 */
using Network;
using static Network.Api.Base;
using static Network.Api.UserLogin;
using System.Collections.Generic;

public class UrlConfigs : Singleton<UrlConfigs>
{
	private string storeUrl;
	private Dictionary<int, string> ServerUrlDictionary = new Dictionary<int, string>();

	public static string StoreUrl { get { return Instance.storeUrl; } }

	public static void Setup(ServerUrl server_url)
	{
		if (server_url == null) return;
		if (server_url.list == null) return;

		foreach (ServerUrlList entry in server_url.list)
		{
			// The indexer overwrites, so a repeated type keeps the last entry's URL, and earlier
			// Setup calls are only replaced per type.
			Instance.ServerUrlDictionary[entry.type] = entry.url;
		}
	}

	public static string GetServerUrl(ServerUrlType type)
	{
		if (!Instance.ServerUrlDictionary.ContainsKey((int)type)) return string.Empty;

		return Instance.ServerUrlDictionary[(int)type];
	}

	public static void SetStoreUrl(ResponseBase.StoreUrl storeUrl)
	{
		// Only the store entry with this platform id is used.
		int platform_id = 2;
		if (storeUrl == null || storeUrl.list == null) return;

		// Takes the first match. A missing entry or an empty url keeps the previous storeUrl.
		ResponseBase.StoreUrl.List target = System.Array.Find(storeUrl.list, (a) => a.platform_id == platform_id);
		if (target == null) return;
		if (string.IsNullOrEmpty(target.url)) return;
		Instance.storeUrl = target.url;
	}
}
