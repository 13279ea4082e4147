/*
 * Runs a fixed asset-bundle test sequence as a coroutine. Cached bundle folders are deleted, the
 * asset URL is set, then the manifest is downloaded, bundles are downloaded, and finally assets
 * are unloaded and loaded. Each step yields on the operation it gets back, so the next step starts
 * only after the previous one has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using System.IO;
using Network;
using Manager = AssetBundles.Manager;

public class Test_Assetbundle : MonoBehaviour {
	// Use this for initialization
	IEnumerator Start () {
		DeleteCache();

		// マニフェスト取得
		yield return DownloadManifest();
		// アセット取得
		yield return DownloadAsset();
		// アセット展開
		yield return LoadAsset();
	}

	/// <summary>
	/// キャッシュ削除
	/// </summary>
	private void DeleteCache()
	{
		// Only subdirectories of the save path are deleted; files directly inside it stay.
		var list = Directory.GetDirectories(Manager.AssetSavePath);
		foreach (var path in list)
		{
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// マニフェストのダウンロード
	/// </summary>
	/// <returns></returns>
	private IEnumerator DownloadManifest()
	{
		// The asset URL must be set before the manifest download, because that download uses it.
		ServerConfig.SetAssetUrl("http://172.31.8.57/");
		var operation = Manager.DownloadManifest();
		yield return operation;
	}

	/// <summary>
	/// アセットのダウンロード
	/// </summary>
	/// <returns></returns>
	private IEnumerator DownloadAsset()
	{
		var operation = Manager.DownloadAsset(Utility.GetBgAssetBundleName(1));
		yield return operation;

		// Requests the same bundle a second time, after the first download has finished.
		operation = Manager.DownloadAsset(Utility.GetBgAssetBundleName(1));
		yield return operation;
	}

	/// <summary>
	/// アセット展開
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadAsset()
	{
		// Unloads bundle 1 before it is loaded again further down.
		Manager.UnloadAsset(Utility.GetBgAssetBundleName(1));

		var operation = Manager.LoadAsset(Utility.GetBgAssetBundleName(2), "0002", null);
		yield return operation;

		// Asset names are given as literal strings inside each bundle.
		operation = Manager.LoadAsset(Utility.GetBgAssetBundleName(1), "0001", null);
		yield return operation;

		operation = Manager.LoadAsset(Utility.GetCharaAssetBundleName(1), "base0000", null);
		yield return operation;
	}
}
