/*
 * Downloads the assets an ADV chapter needs. Loop, started by Init, drains a queue one item at a
 * time, with retries and network-error modals. AssetDownloadLoop walks the script's asset list and
 * queues each unique asset, waiting until Loop removes it. It advances CheckedProgress as it goes
 * and, at the end, saves the chapter version and prefetches the next chapter's script. Loop must
 * be running for queued items, and so AssetDownloadLoop, to make progress. The static Load methods
 * read version state from the live instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Adv
{
	public class Loader : MonoBehaviour
	{
		#region PUBLIC_VARIABLE

		/// <summary>
		/// Index of the command whose assets are in place; int.MaxValue means the whole list is
		/// done.
		/// </summary>
		public int CheckedProgress
		{
			get;
			private set;
		}

		public bool IsDone
		{
			get
			{
				return CheckedProgress == int.MaxValue;
			}
		}

		/// <summary>
		/// Set when Loop takes the head item and cleared when it is removed, so it stays true
		/// through retries.
		/// </summary>
		public bool IsDownloading
		{
			get;
			private set;
		}

		#endregion

	#region MONOBEHAVIOUR_METHOD

		private void Awake ()
		{
			// AddQueue, IsExistQueue and LoadAsset go through _instance, so the last Loader to
			// wake receives all requests.
			_instance = this;
		}

		void OnDestroy ()
		{
			_instance = null;
		}

		#endregion

		#region PUBLIC_METHOD

		public void Init (SceneAdv.SceneOption option)
		{
			bookId = option.bookId;
			chapterId = option.chapterId;
			chapterVersion = option.ChapterVersion;
			// False forces downloads in Loop and makes LoadAsset ignore files already on disk.
			bSameChapterVersion = Home.SaveData.Book.Manager.IsMatchVersion (bookId, chapterId, chapterVersion);
			queue.Clear ();
			bFinishLoopRequest = false;
			// Coroutines started by name can only be stopped by name, which restarts Loop cleanly
			// when Init is called again.
			StopCoroutine ("Loop");
			StartCoroutine ("Loop");
		}

		public void StartDownloadLoop (ScriptData _script, int _bookId, int _chapterId)
		{
			script = _script;
			bookId = _bookId;
			chapterId = _chapterId;
			if (script != null) {
				CheckedProgress = script.Progress;
			}

			StopCoroutine ("AssetDownloadLoop");
			StartCoroutine ("AssetDownloadLoop");
		}

		/// <summary>
		/// ローダーに、ADVの終了要求
		/// </summary>
		/// <returns>The loop.</returns>
		public IEnumerator FinishLoop ()
		{
			// The wait ends whenever IsDownloading is false, which also happens between items, so
			// Loop may run one more frame before it sees the flag and exits.
			bFinishLoopRequest = true;
			yield return new WaitWhile (() => IsDownloading);
		}

		public void AddQueue (AssetData data, bool bCheckVersion = false)
		{
			if (_instance == null) {
				return;
			}

			// Duplicates are not filtered here; AssetDownloadLoop does that itself.
			_instance.queue.Add (new QueueData (){ asset = data , bCheckVersion = bCheckVersion });
		}

		public bool IsExistQueue (AssetData data)
		{
			if (_instance == null) {
				return false;
			}

			// Callers poll this to learn when Loop has removed their item after success.
			return _instance.queue.Any (a => a.asset == data);
		}

		public static AssetBundles.Operation LoadAsset (string assetBundleName , string assetName)
		{
			if (_instance == null) {
				// With no Loader there is no chapter version to check, so an error operation is
				// returned.
				return new AssetBundles.LoadOperationError (AssetBundles.AssetBundleError.UnknownError);
			}

			bool exist = AssetBundles.Manager.IsExistFile (assetBundleName);

			// チャプターバージョンが正規でない場合、ファイルを利用しない
			if (!_instance.bSameChapterVersion) {
				exist = false;
			}

			return AssetBundles.Manager.LoadAsset (assetBundleName, assetName, null, "adv", exist);
		}

		public static AssetBundles.Operation LoadBg (int bgId)
		{
			return LoadAsset (AssetBundles.Utility.GetBgAssetBundleName (bgId), bgId.ToString ());
		}

		public static AssetBundles.Operation LoadCharaParts (int charaId, Character.CharaPartType partType, int baseId, int partId)
		{
			string assetBundleName = AssetBundles.Utility.GetCharaAssetBundleName (charaId);
			string assetName = Character.Utility.GetCharaAssetName (partType, baseId, partId);
			return LoadAsset (assetBundleName, assetName);
		}

		public static AssetBundles.Operation LoadSound (int soundId)
		{
			return LoadAsset (AssetBundles.Utility.GetSoundAssetBundleName (soundId), soundId.ToString ());
		}

		public static AssetBundles.Operation LoadSkin (int skinId, string name)
		{
			return LoadAsset (AssetBundles.Utility.GetSkinAssetBundleName (skinId), name);
		}

		public static AssetBundles.Operation LoadScript (string chapterCode)
		{
			string fileName = ScriptData.GetFileName (chapterCode);
			return LoadAsset (AssetBundles.Utility.GetScriptAssetBundleName (fileName), fileName);
		}

		public static void LoadParameterIcon (string parameterCode, UITexture texture)
		{
			// Returns without loading when the code is empty, the metadata cache is missing or no
			// parameter matches.
			if (string.IsNullOrEmpty (parameterCode)) {
				return;
			}

			Network.Api.InfoGetMetaData.ResponseData metaData = Network.InGamePollingManager.BookMetaChache;
			if (metaData == null) {
				return;
			}

			Network.Api.InfoGetMetaData.BookParameter param = metaData.GetBookParameterFromParameterCode (parameterCode);
			if (param == null) {
				return;
			}

			GeneralImage.Manager.Load (param.image, texture, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, false);
		}

		#endregion

		#region COROUTINE

		IEnumerator Loop ()
		{
			while (true) {
				// The finish flag is checked before the frame yield, so a request made during
				// retries or an offline wait ends the loop on the next pass.
				if (bFinishLoopRequest) {
					bFinishLoopRequest = false;
					IsDownloading = false;
					yield break;
				}
				
				yield return null;

				if (queue.Count <= 0) {
					continue;
				}

				// ネットワーク判定
				if (Application.internetReachability == NetworkReachability.NotReachable) {
					// The item stays queued while offline. The modal reappears after each close
					// until the connection returns.
					string title = LocalizeManager.GetUi ("NETWORK_00001");
					string text = LocalizeManager.GetUi ("NETWORK_00003");
					string buttonText = LocalizeManager.GetUi ("NETWORK_00004");
					Common.Modal.Object modal = Common.Modal.Manager.OpenOneButton (title, text, buttonText, null);
					yield return new WaitWhile (() => {
						return modal.IsOpen;
					});
					continue;
				}

				AssetData data = queue[0].asset;
				bool bCheckVersion = queue[0].bCheckVersion;
				IsDownloading = true;

				AssetBundles.AssetBundleError error = AssetBundles.AssetBundleError.None;
				switch (data.type) {
					// A download is skipped only when the file exists, bCheckVersion is set and
					// the chapter version matches. AssetDownloadLoop queues with bCheckVersion
					// false, so its items are always downloaded.
					case AssetData.AssetType.AssetBundle : {

						// すでにブックバージョンが一致している場合は、ダウンロードしない
						if (!AssetBundles.Manager.IsExistFile (data.name) || !bCheckVersion || !bSameChapterVersion) {
							AssetBundles.Operation ope = AssetBundles.Manager.DownloadAsset (data.name);
							yield return ope;
							error = ope.Error;
						}
					}
					break;

					case AssetData.AssetType.GeneralImage :
					{
						// すでにブックバージョンが一致している場合は、ダウンロードしない
						if (!GeneralImage.Manager.IsExistFile (data.name) || !bCheckVersion || !bSameChapterVersion) {
							bool bFinished = false;
							// Success sets bFinished. Failure writes the shared error local, which
							// the retry check reads.
							GeneralImage.Manager.Download (data.name, (Texture2D tex) => {
								bFinished = true;
							}, (AssetBundles.AssetBundleError err) => {
								error = err;
							});

							yield return new WaitWhile (() => {
								return !bFinished;
							});
						}
					}
					break;
				}

				// 失敗した場合はリトライ
				if (error != AssetBundles.AssetBundleError.None) {
					// A failed item stays at the head and is retried on the next pass. On the 11th
					// consecutive failure a modal is shown and the count restarts at 0.
					if (++retryCount > 10) {
						retryCount = 0;

						string title = LocalizeManager.GetUi ("NETWORK_00001");
						string text = LocalizeManager.GetUi (error == AssetBundles.AssetBundleError.FileSaveFailed ? "NETWORK_00002" : "NETWORK_00003");
						string buttonText = LocalizeManager.GetUi ("NETWORK_00004");
						Common.Modal.Object modal = Common.Modal.Manager.OpenOneButton (title, text, buttonText, null);
						yield return new WaitWhile (() => {
							return modal.IsOpen;
						});
					}

					continue;
				}

				// The item is removed only on success, which is what IsExistQueue waiters are
				// watching for.
				queue.RemoveAt (0);
				retryCount = 0;
				IsDownloading = false;
			}
		}


		IEnumerator AssetDownloadLoop ()
		{
			if (script == null) {
				yield break;
			}

			// A copy is walked, so the script's own list is never shortened.
			List<AssetData> list = new List<AssetData> (script.AssetList);
			List<AssetData> finishedList = new List<AssetData>();

			while (true) {
				yield return null;

				if (script == null) {
					// If the script is released mid-walk, progress is marked done without saving
					// the chapter version.
					CheckedProgress = int.MaxValue;
					yield break;
				}

				if (list.Count <= 0) {
					CheckedProgress = int.MaxValue;
					// Saving the version is what lets later runs with a matching version skip
					// files already on disk.
					StartCoroutine (DownloadNextChapter ());
					Home.SaveData.Book.Manager.SetChapterVersion (bookId, chapterId, chapterVersion);
					Home.SaveData.Book.Manager.Save ();
					yield break;
				}

				AssetData assetData = list[0];

				// 重複チェック
				if (!finishedList.Any(a => a.type == assetData.type && a.name == assetData.name)) {

					// Duplicates by type and name are downloaded once but still advance progress
					// below.
					AddQueue (assetData);
					yield return new WaitWhile (() =>
					{
						return IsExistQueue (assetData);
					});

					finishedList.Add (assetData);
				}
				
				if (script != null) {
					Command command = script.GetById (assetData.commandId);
					if (command != null) {
						// Progress becomes the position of the command that referenced this asset.
						CheckedProgress = script.IndexOf (command);
					}
				}

				list.RemoveAt (0);
			}
		}

		IEnumerator DownloadNextChapter ()
		{
			if(Network.InGamePollingManager.HomeDataChache == null)
			{
				yield break;
			}
			if(Network.InGamePollingManager.BookMetaChache == null)
			{
				yield break;
			}

			Network.Api.InfoGetHomeData.Book book = Network.InGamePollingManager.HomeDataChache.GetBook(bookId);
			if(book == null || book.chapter == null)
			{
				yield break;
			}

			Network.Api.InfoGetHomeData.Chapter currentChapter = System.Array.Find (book.chapter, a => a.id == chapterId);
			if(currentChapter == null)
			{
				yield break;
			}

			Network.Api.InfoGetHomeData.Chapter nextChapter = null;
			foreach(var chapter in book.chapter)
			{
				// This picks the smallest order above the current one; with orders 1, 3 and 5 and
				// current 1, it picks 3. One element is checked per frame.
				if(chapter.order > currentChapter.order && (nextChapter == null || nextChapter.order > chapter.order))
				{
					nextChapter = chapter;
				}
				yield return null;
			}

			if(nextChapter == null)
			{
				yield break;
			}

			string code = string.Empty;
			{
				Network.Api.InfoGetMetaData.Chapter metaChapter = Network.InGamePollingManager.BookMetaChache.GetChapter(nextChapter.id);
				if(metaChapter == null)
				{
					yield break;
				}

				code = metaChapter.code;
			}
			
			if(string.IsNullOrEmpty(code))
			{
				yield break;
			}

			string fileName = AssetBundles.Utility.GetScriptAssetBundleName(ScriptData.GetFileName(code));
			// A script bundle already on disk is not fetched again, whatever its version.
			if (AssetBundles.Manager.IsExistFile (fileName)) {
				yield break;
			}

			AssetData nextScript = new AssetData () { type = AssetData.AssetType.AssetBundle, name = fileName };
			AddQueue (nextScript);
			yield return new WaitWhile (() => {
				return IsExistQueue (nextScript);
			});
		}
		#endregion
		
		#region PRIVATE_VARIABLE

		private class QueueData
		{
			public AssetData asset;
			public bool bCheckVersion;
		}

		/// <summary>
		/// Counts consecutive failures of the head item.
		/// </summary>
		private int retryCount;
		private List<QueueData> queue = new List<QueueData> ();
		private ScriptData script;
		private static Loader _instance; 
		private int bookId;
		private int chapterId;
		private int chapterVersion;
		/// <summary>
		/// すでにチャプターバージョンが一致しているか?
		/// </summary>
		private bool bSameChapterVersion;

		/// <summary>
		/// スクリプト終了リクエストがあるか
		/// </summary>
		private bool bFinishLoopRequest;
		#endregion
	}
}
