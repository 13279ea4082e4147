/*
 * Drives the startup sequence before the home scene loads. Start runs a fixed chain of coroutines
 * in order (URL lookup, platform connect, asset manifest, localization, login, purchase setup),
 * and each one fills the progress bar, which is shared through Common.Loading.Manager. A player
 * whose genre has not yet been selected may instead be sent straight into a first chapter: from
 * guest data, from a book supplied by Ad.Event.Manager, or from the genre picked in a modal.
 * ExecuteFirstAdv never returns once its chapter starts, so nothing after it in Start runs.
 * Otherwise the home and meta caches are refreshed and the home scene is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AssetBundles;
using Common.Modal;
using Common.Loading;
using Network;
using Network.Api;
using GeneralImage;
using Root.Modal;
using Notification.Local;

public class SceneRoot : BehaviourBase
{
	public GameObject modalSelectGenrePrefab;
	public GameObject adjustPrefab;

	/// <summary>
	/// Guards RequestBookDataJustOnce so the background cache request is issued at most once per
	/// instance.
	/// </summary>
	private bool                bGotBookData = false;

	/// <summary>
	/// Records whether a term id existed before ConnectPf overwrites it. UserLogin sends it as the
	/// existing-user flag.
	/// </summary>
	private bool bExistTermId;

	private void Awake()
	{
		Application.targetFrameRate = 30;
		Notification.Local.Manager.Init();
	}
	
	/// <summary>
	/// The progress bar is split into three parts. The fixed procs fill 80. The first-genre branch
	/// can add up to 20. The remaining share is handed out as fractions of whatever is left.
	/// </summary>
	private IEnumerator Start()
	{
		LocalizeManager.LoadFromResources();
		Common.Loading.Manager.On(true);

		Fade.In(0f);

		Progress progress = Common.Loading.Manager.Progress;
		if(progress != null)
		{
			SetActive(progress, true);
			progress.Reset();
		}

		// Order matters: GetUrl sets the server URLs that the later calls use, ConnectPf sets the
		// term id and auth code that UserLogin posts, and WaitInitAndLaunch waits for the ad init
		// that Init started without waiting on it.
		IEnumerator[] procs = new IEnumerator[]
		{
			Init(),
			GetUrl(),
			ConnectPf(),
			NotificationInit(),
			DownloadAssetbundleManifest(),
			LoadLocalize(),
			Ad.Event.Manager.WaitInitAndLaunch(),
			UserLogin(),
			Notification.Push.Manager.CallSetDeviceToken(),
			FacebookLogoutIfNeed(),
			InitPurchase()
		};
		foreach(IEnumerator ie in procs)
		{
			yield return ie;
			// With 11 procs, each completed step adds 80/11 ≈ 7.27, so the whole loop adds exactly
			// 80.
			if(progress != null) progress.AddCurrent(80f / procs.Length);
		}

		//最初の作品が選ばれていなければ
		if (Network.Api.UserLogin.LastResponse != null && Network.Api.UserLogin.LastResponse.player.is_genre_selected == 0)
		{
			// Kept as a variable because the coroutine's last yielded value is the response, which
			// is read from Current below.
			IEnumerator coroutine = BookGetFirstGenre();
			yield return coroutine;
			// Three steps of 6.6666665 add up to the 20 left after the loop: this one plus the two
			// steps in the guest branch.
			if (progress != null) progress.AddCurrent(6.6666665f);
			Network.Api.BookGetFirstGenre.ResponseData response = coroutine.Current as Network.Api.BookGetFirstGenre.ResponseData;

			//ゲストデータが存在していたら
			if (UserConfigs.IsExistUser && response != null && response.first_genre != null && response.first_genre.book_id != 0 && response.first_genre.chapter_id != 0)
			{
				yield return InGamePollingManager.RequestInfoGetHomeData(true);
				if (progress != null) progress.AddCurrent(6.6666665f);
				yield return InGamePollingManager.RequestInfoGetMetaData(true);
				if (progress != null) progress.AddCurrent(6.6666665f);
				yield return ExecuteFirstAdv(response.first_genre.book_id, response.first_genre.chapter_id);
			}

			//引継ぎした時、広告で開く作品のデータがここで取れる
			int firstBookId = Ad.Event.Manager.BookId;
			// Reset so the ad-supplied book is used only once.
			Ad.Event.Manager.BookId = 0;
			if (firstBookId > 0)
			{
				yield return InGamePollingManager.RequestInfoGetHomeData(true);
				float remaining = 0f;
				if (progress != null)
				{
					// Splits what is left into thirds. For example, at 80 the remaining 20 gives
					// two steps of about 6.67, and the last third is filled by SetCurrent(100) in
					// ExecuteFirstAdv.
					remaining = 100f - progress.Current;
					progress.AddCurrent(remaining / 3f);
				}
				Network.Api.InfoGetHomeData.ResponseData homeCache = InGamePollingManager.HomeDataChache;

				if (homeCache != null)
				{
					Network.Api.InfoGetHomeData.Book homeBook = homeCache.GetBook(firstBookId);

					if (homeBook != null && homeBook.chapter != null)
					{
						//目次順（order）に並び替える
						Array.Sort(homeBook.chapter, (a, b) => { return a.order - b.order; });

						// After sorting by ascending order, index 0 is the first chapter in
						// table-of-contents order.
						Network.Api.InfoGetHomeData.Chapter homeChapter = homeBook.chapter[0];

						if (homeChapter != null)
						{
							yield return InGamePollingManager.RequestInfoGetMetaData(true);
							if (progress != null) progress.AddCurrent(remaining / 3f);
							yield return ExecuteFirstAdv(firstBookId, homeChapter.id);
						}
					}
				}
			}

			//引継ぎではなく、ゲストとして始めた場合は、広告再生後にここに入ってくるはず
			if (response != null)
			{
				//このタイミングでさらに割と重めなもう一本の作品データをリクエストしておき、バックグラウンドで取得してもらいパフォーマンス向上を図る
				//コルーチンの終了を待たない
				StartCoroutine(RequestBookDataJustOnce());

				Network.Api.BookGetFirstGenre.List genre = null;

				//最初に遊ぶ作品をユーザーに選んでもらう
				SelectGenre objSelect = Instantiate<SelectGenre>(modalSelectGenrePrefab, transform);
				objSelect.Init(response);

				objSelect.OnSelectGenre = (data) =>
				{
					genre = data;
				};

				yield return new WaitWhile(() => { return !objSelect.IsFinished; });
				// Waits until the meta cache is filled, which the background request started above
				// provides. ExecuteFirstAdv needs that cache to find the thumbnail and chapter
				// version.
				yield return new WaitWhile(() => { return InGamePollingManager.BookMetaChache == null; });

				Fade.Out(1f);
				yield return new WaitWhile(() => Fade.IsExecute);

				// Destroyed only after the fade-out finishes, so the modal does not vanish while
				// it is still visible.
				Destroy(objSelect.gameObject);

				//広告再生
				if (genre != null)
				{
					yield return ExecuteFirstAdv(genre.book_id, genre.chapter_id);
				}
			}
		}

		//メタデータを強制取得
		{
			// Each of the two steps adds a fifth of what is left, so this block fills 40% of the
			// remaining bar.
			float remaining = 0f;
			yield return InGamePollingManager.RequestInfoGetHomeData(true);
			if (progress != null)
			{
				remaining = 100f - progress.Current;
				progress.AddCurrent(remaining / 5f);
			}
			yield return InGamePollingManager.RequestInfoGetMetaData(true);
			if(progress != null) progress.AddCurrent(remaining / 5f);
		}

		// Reached only when no first chapter was started, because a successful ExecuteFirstAdv
		// never returns.
		SceneManager.LoadAsync(SceneId.SceneHome, false);

		yield break;
	}

	#region 

	private bool bPermissionGranted;
	private bool bPermissionRequesting;

	/// <summary>
	/// Loops until write-storage permission is granted. A refusal shows a modal offering the app
	/// settings page. Choosing yes opens settings, waits one second and checks again. Choosing no
	/// quits the app and yields forever so that no later startup step runs.
	/// </summary>
	IEnumerator GrantAndroidPermission()
	{
		while(true)
		{
			bPermissionGranted = AndroidPermission.IsGranted(AndroidPermission.WRITE_EXTERNAL_STORAGE);
			if(bPermissionGranted) break;

			bPermissionRequesting = true;
			// The result comes back as a message sent by name to OnResultPermission on this
			// GameObject, so renaming that method or the object breaks the callback.
			AndroidPermission.RequestPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE, gameObject.name, "OnResultPermission");
			yield return new WaitWhile(() => { return bPermissionRequesting; });

			bPermissionGranted = AndroidPermission.IsGranted(AndroidPermission.WRITE_EXTERNAL_STORAGE);
			if(bPermissionGranted) break;

			bool bOk = false;
			Common.Modal.Object modal = Common.Modal.Manager.OpenYesNoText(
				LocalizeManager.GetUi("ANDROID_PERMISSION_MODAL_TITLE"),
				LocalizeManager.GetUi("ANDROID_PERMISSION_MODAL_TEXT"),
				LocalizeManager.GetUi("ANDROID_PERMISSION_MODAL_BUTTON_YES"),
				() =>
				{
					bOk = true;
				},
				LocalizeManager.GetUi("ANDROID_PERMISSION_MODAL_BUTTON_NO"),
				null);
			// Relies on the implicit bool conversion of the Unity object, which becomes false once
			// the modal is destroyed.
			yield return new WaitWhile(() => { return modal; });

			if(bOk)
			{
				using(AndroidJavaClass jclass = new AndroidJavaClass("com.now.boklib.MainActivity"))
				{
					jclass.CallStatic("GoToAppSetting");
				}
				yield return new WaitForSeconds(1f);
			}
			else
			{
				Application.Quit();
				while(true) yield return null;
			}
		}
	}

	/// <summary>
	/// A value that cannot be parsed counts as not granted. Clearing the requesting flag releases
	/// the wait in GrantAndroidPermission.
	/// </summary>
	private void OnResultPermission(string flag)
	{
		if(! bool.TryParse(flag, out bPermissionGranted)) bPermissionGranted = false;
		bPermissionRequesting = false;
	}
	#endregion

	IEnumerator Init()
	{
		// Started without waiting. Completion is awaited later by WaitInitAndLaunch in the procs
		// chain.
		StartCoroutine(Ad.Event.Manager.Init(adjustPrefab));

		if (UserData.SetDefaultLanguageIfNeed()) UserData.Instance.Save();
		Sound.Manager.IsMute = ! UserData.IsSoundOn;

		yield return GrantAndroidPermission();

		Fabric.Crashlytics.Crashlytics.SetDebugMode(false);

		//タイトル、ホームを行き来したときにポーリングデータキャッシュが残っていないように掃除しておく
		InGamePollingManager.Stop();
		InGamePollingManager.ClearCache();
		Network.Manager.Reset();

		// Must run before ConnectPf replaces SgpPlugin.TermId with the server's value.
		bExistTermId = ! string.IsNullOrEmpty(SgpPlugin.TermId);
	}

	IEnumerator GetUrl()
	{
		SystemGetUrl api = new SystemGetUrl();
		api.IsDisplayModalIfFailed = true;

		yield return api.Send();

		if (api.response_data != null)
		{
			if (api.response_data.url != null && api.response_data.url.list != null)
			{
				foreach (SystemGetUrl.List url in api.response_data.url.list)
				{
					switch (url.id)
					{
					case 1:		//api
						ServerConfig.SetApiUrl(url.url);
						break;

					case 2:		//アセット
						ServerConfig.SetAssetUrl(url.url);
						break;
					}
				}
			}

			if (api.response_data.cdn != null)
			{
				// Applied even when the URL list is missing, as long as cdn is present.
				ServerConfig.SetVersion(api.response_data.cdn.version);
			}
		}
	}

	IEnumerator ConnectPf()
	{
		UserConnectPf api = new UserConnectPf();
		api.IsDisplayModalIfFailed = true;

		api.post_data.auth_code = SgpPlugin.AuthCode;
		api.post_data.term_id = SgpPlugin.TermId;
		api.post_data.platform_id = 2;
		yield return api.Send();

		if (api.Error == Network.Api.Error.None && api.response_data != null && api.response_data.pf_user != null)
		{
			// The returned ids replace the stored ones before UserLogin posts them.
			SgpPlugin.TermId = api.response_data.pf_user.term_id;
			SgpPlugin.AuthCode = api.response_data.pf_user.auth_code;
			Fabric.Crashlytics.Crashlytics.SetUserIdentifier(SgpPlugin.AuthCode);
		}
	}

	IEnumerator NotificationInit()
	{
		Notification.Manager.Init();
		yield break;
	}
	
	IEnumerator DownloadAssetbundleManifest()
	{
		while(true)
		{
			// Fetches the URLs again if GetUrl left the asset URL empty. Each failed download
			// shows a one-button modal and retries after it closes.
			if(string.IsNullOrEmpty(ServerConfig.AssetUrl)) yield return GetUrl();
			Operation ope = AssetBundles.Manager.DownloadManifest();
			yield return ope;
			if(ope.Error == AssetBundleError.None)
			{
				break;
			}

			string title = LocalizeManager.GetUi("NETWORK_00001");
			string text = LocalizeManager.GetUi(ope.Error == AssetBundleError.FileSaveFailed ? "NETWORK_00002" : "NETWORK_00003");
			string buttonText = LocalizeManager.GetUi("NETWORK_00004");
			Common.Modal.Object modal = Common.Modal.Manager.OpenOneButton(title, text, buttonText, null);
			yield return new WaitWhile(() => { return modal.IsOpen; });
		}
	}

	IEnumerator LoadLocalize()
	{
		LocalizeManager.Unload("ui");

		bool bFinished = false;
		LocalizeManager.Load("ui", () =>
		{
			bFinished = true;
		});

		yield return new WaitWhile(() => { return ! bFinished; });

		// Falls back to the bundled resources when the "ui" table did not load.
		if (! LocalizeManager.IsLoaded("ui")) LocalizeManager.LoadFromResources();
	}

	IEnumerator UserLogin()
	{
		Network.Api.UserLogin api = new Network.Api.UserLogin();

		api.post_data.auth_code = SgpPlugin.AuthCode;
		api.post_data.term_id = SgpPlugin.TermId;
		api.post_data.tracker_name = Ad.Event.Manager.AdjustTrackerName;
		api.post_data.country_code = BOKApp.GetCountryCode();
		api.post_data.platform_id = 2;
		api.post_data.config = new Network.Api.UserLogin.Config[]
		{
			new Network.Api.UserLogin.Config{ id = (int)ConfigTypeId.Language, value = (int)UserData.Language },
			new Network.Api.UserLogin.Config{ id = (int)ConfigTypeId.ExistingUserFlag, value = bExistTermId ? 1 : 0 }
		};
		api.IsDisplayModalIfFailed = true;
		yield return api.Send();

		if (api.Error == Network.Api.Error.None)
		{
			Adv.BreakChapterManager.SendSaveData();

			//ユーザー情報が作られた場合
			if (api.response_data.player.is_created != 0)
			{
				Ad.Event.Manager.NewUser();
			}
		}
	}

	IEnumerator FacebookLogoutIfNeed()
	{
		string facebookId = SNS.Facebook.GetUserId();
		if (! string.IsNullOrEmpty(facebookId))
		{
			UserGetTakeoverCodeOther api = new UserGetTakeoverCodeOther();
			api.IsDisplayModalIfFailed = true;
			api.post_data.takeover_type = (int)TakeoverType.Facebook;
			api.post_data.takeover_code = facebookId;
			yield return api.Send();
			if (api.response_data != null && api.response_data.takeover_status != null)
			{
				// Any status other than 1 logs the Facebook session out.
				if (api.response_data.takeover_status.status != 1)
				{
					SNS.Facebook.Logout();
				}
			}
		}
	}

	IEnumerator GetServerStatus()
	{
		SystemGetServerStatus api = new SystemGetServerStatus();
		api.IsDisplayModalIfFailed = true;

		yield return api.Send();
	}

	IEnumerator InitPurchase()
	{
		Shop.PurchaseManager.Initialize();
		yield break;
	}

	IEnumerator BookGetFirstGenre()
	{
		Network.Api.BookGetFirstGenre api = new Network.Api.BookGetFirstGenre();
		api.IsDisplayModalIfFailed = true;
		yield return api.Send();
		// Yielded last so that the caller can read the response from the enumerator's Current. A
		// null response is read as null there.
		yield return api.response_data;
	}

	/// <summary>
	/// The thumbnail is loaded only when the meta cache has the book. Otherwise the loading display
	/// gets a null texture. On a successful chapter start it switches scenes and yields forever, so
	/// callers never resume.
	/// </summary>
	IEnumerator ExecuteFirstAdv(int bookId, int chapterId)
	{
		//画像取得
		Texture2D tex = null;
		Network.Api.InfoGetMetaData.Book book = ((InGamePollingManager.BookMetaChache != null) ? InGamePollingManager.BookMetaChache.GetBook(bookId) : null);
		if (book != null)
		{
			bool bFinished = false;
			GeneralImage.Manager.Load(
				book.thumbnail,
				(_tex) =>
				{
					bFinished = true;
					tex = _tex;
				},
				GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, true);

			yield return new WaitWhile(() => { return ! bFinished; });
		}

		//DLが終わったことを提示
		Progress progress = Common.Loading.Manager.Progress;
		if(progress != null)
		{
			// Forces the bar to full and waits for it to finish before the loading display
			// switches to its chapter mode.
			progress.SetCurrent(100f);
			yield return progress.WaitFinish();
		}

		Common.Loading.Manager.AdvOn(tex);
		Common.Loading.Manager.Off();

		yield return GetServerStatus();

		//問題がなければチャプターオープン
		{
			Network.Api.BookOpenChapter api = new Network.Api.BookOpenChapter();
			api.post_data.chapter_id = chapterId;
			api.IsDisplayModalIfFailed = true;
			yield return api.Send();
		}

		{
			//チャプター開始（adv広告の再生）
			Network.Api.BookStartChapter api = new Network.Api.BookStartChapter();
			api.IsDisplayModalIfFailed = true;
			api.post_data.chapter_id = chapterId;
			api.post_data.is_first = 1;
			yield return api.Send();

			if (api.Error == Network.Api.Error.None)
			{
				Network.Api.InfoGetMetaData.Chapter metaChapter = ((InGamePollingManager.BookMetaChache != null) ? InGamePollingManager.BookMetaChache.GetChapter(chapterId) : null);

				// Falls back to version 0 and an empty code when the chapter is not in the meta
				// cache.
				int version = (metaChapter != null) ? metaChapter.chapter_version : 0;
				string code = (metaChapter != null) ? metaChapter.code : string.Empty;

				//マイ本棚追加フラグを立てる
				if
				(
					InGamePollingManager.HomeDataChache != null &&
					InGamePollingManager.HomeDataChache.book_list != null &&
					InGamePollingManager.HomeDataChache.book_list.my_bookshelf != null &&
					InGamePollingManager.HomeDataChache.book_list.my_bookshelf.FirstOrDefault(a => { return a.Compare(bookId); }) == null
				)
				{
					// Updates the cached home data locally so that the book shows as shelved
					// without another request. The check above skips books already on the shelf.
					InGamePollingManager.HomeDataChache.book_list.AppendMyBookshelf(bookId);
					
					Network.Api.InfoGetHomeData.Book homeBook = InGamePollingManager.HomeDataChache.GetBook(bookId);
					if (homeBook != null)
					{
						homeBook.my_bookshelf = 1;
					}
				}
				
				Home.SceneHome.ToAdvScene(bookId, chapterId, version, code);
				//ロード終わるまでデフォルト画面を見せない
				while (true) yield return null;
			}
		}
	}

	#region 

	IEnumerator RequestBookDataJustOnce()
	{
		if (bGotBookData) yield break;

		bGotBookData = true;

		yield return InGamePollingManager.RequestInfoGetMetaData(true);
		yield return InGamePollingManager.RequestInfoGetHomeData(true);
	}
	#endregion

}
