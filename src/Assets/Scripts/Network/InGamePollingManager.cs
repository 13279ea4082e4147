/*
 * Keeps static caches of the home data and book metadata, and the singleton's coroutine refreshes
 * both every 60 seconds. Each request posts the cached check hash, and the cache is replaced only
 * when the reply's hash differs or the call was forced. On a change the Is...Updated flags are
 * raised, and views poll them and reset them. BootPolling restarts the loop, Stop ends it, and
 * ClearCache drops both caches and both flags.
 */
using System.Collections;
using UnityEngine;

namespace Network
{
	/// <summary>
	/// ホーム・メタデータのキャッシュと定期取得（check_data.hash が変わった時だけ差し替える）
	/// </summary>
	public class InGamePollingManager : BehaviourSingleton<InGamePollingManager>
	{
		private const float PollingSeconds = 60f;

		public static Api.InfoGetHomeData.ResponseData HomeDataChache { get; private set; }
		public static Api.InfoGetMetaData.ResponseData BookMetaChache { get; private set; }

		// キャッシュが変わったらビュー側で作り直す
		public static bool IsHomeChacheUpdated { get; set; }
		public static bool IsBookMetaChachedUpdated { get; set; }

		private Coroutine polling;

		/// <summary>
		/// isForce: ハッシュを送らず必ず取り直す（失敗時はリトライモーダル）
		/// </summary>
		public static IEnumerator RequestInfoGetHomeData(bool isForce)
		{
			var api = new Api.InfoGetHomeData();
			api.IsDisplayModalIfFailed = isForce;
			// For example, with a cached hash h1 a non-forced call posts h1. If the reply also
			// carries h1, the coroutine ends below without touching the cache.
			api.post_data.hash = (!isForce && HomeDataChache != null) ? HomeDataChache.GetCheckDataHash() : string.Empty;
			yield return api.Send();

			if (api.Error != Api.Error.None || api.response_data == null) { yield break; }

			bool changed = HomeDataChache == null || HomeDataChache.GetCheckDataHash() != api.response_data.GetCheckDataHash();
			// A forced call with an unchanged hash still replaces the cache but leaves the updated
			// flag as it was, so views are not rebuilt.
			if (!changed && !isForce) { yield break; }

			// シナリオが無いチャプターは出さない（マニフェストがある時だけ分かる）
			if (AssetBundles.Manager.IsExistManifest) { api.response_data.UpdateChaptersByExistingChapterScript(); }
			HomeDataChache = api.response_data;
			if (changed) { IsHomeChacheUpdated = true; }
		}

		public static IEnumerator RequestInfoGetMetaData(bool isForce)
		{
			var api = new Api.InfoGetMetaData();
			api.IsDisplayModalIfFailed = isForce;
			api.post_data.hash = (!isForce && BookMetaChache != null) ? BookMetaChache.GetCheckDataHash() : string.Empty;
			yield return api.Send();

			if (api.Error != Api.Error.None || api.response_data == null) { yield break; }

			bool changed = BookMetaChache == null || BookMetaChache.GetCheckDataHash() != api.response_data.GetCheckDataHash();
			if (!changed && !isForce) { yield break; }

			BookMetaChache = api.response_data;
			if (changed) { IsBookMetaChachedUpdated = true; }
		}

		/// <summary>
		/// 定期取得を始める（動いていれば今すぐ取り直して始め直す）
		/// </summary>
		public static void BootPolling()
		{
			Stop();
			Instance.polling = Instance.StartCoroutine(Instance.Polling());
		}

		public static void Stop()
		{
			// Returns quietly when the singleton does not exist or when no loop is running.
			if (!IsExist || Instance.polling == null) { return; }
			Instance.StopCoroutine(Instance.polling);
			Instance.polling = null;
		}

		public static void ClearCache()
		{
			HomeDataChache = null;
			BookMetaChache = null;
			IsHomeChacheUpdated = false;
			IsBookMetaChachedUpdated = false;
		}

		private IEnumerator Polling()
		{
			while (true)
			{
				// A call of the same type that is already queued or in flight, such as a forced
				// one, is not sent twice. The loop still waits the full interval afterwards.
				if (!Manager.ExistQueue<Api.InfoGetHomeData>()) { yield return RequestInfoGetHomeData(false); }
				if (!Manager.ExistQueue<Api.InfoGetMetaData>()) { yield return RequestInfoGetMetaData(false); }
				yield return new WaitForSeconds(PollingSeconds);
			}
		}
	}
}
