/*
 * Drives the home scene: its Start coroutine raises the shared loading progress in three steps
 * while it clears the image cache, loads the book and home save data, checks server status, starts
 * polling and loads the "ui" localization group, then brings up the home, shop, setting and help
 * views. After loading ends, it shows achieved-quest modals, then the recurring-quest modal, then
 * any chapter-start modal requested through the static Option. The shop, setting and help views
 * are opened and closed through static HomeMain events subscribed in Start and removed in
 * WillUnload. Each open coroutine first closes the other two views and waits for them to close, so
 * only one of these views is open at a time.
 */
using UnityEngine;
using System.Collections;
using Common.Loading;
using Common.Modal;
using Network;
using Network.Api;
using Home;
using Home.Controller;

namespace Home
{
	//===========================================================================
	// <summary>
	// Home画面全体の管理
	// </summary>
	//===========================================================================
	public class SceneHome : SceneBase
	{
		//==============
		// const	
		//==============
		// publicメソッドの返り値として使いたいので、readonlyではなくconst
		private const string LOCALIZE_GROUP = "ui";

		/// <summary>
		/// Scene transition parameters, held in the static Option so a caller can set them before
		/// this scene loads and Start can read them.
		/// </summary>
		public class SceneOption
		{
			public enum eMode
			{
				HOME,				// ホーム画面
				MY_BOOKSHLEF,		// 本棚深化
			}

			public SceneOption()
			{
				// -1 means no chapter-start modal is requested; Start only opens one when the id
				// is greater than zero.
				this.OpenStartChapterModalBookId = -1;
				this.Mode = eMode.HOME;
			}

			public int OpenStartChapterModalBookId { get; set; }
			public eMode Mode { get; set; }

			/// <summary>
			/// Resets only the book id; Mode keeps its last value.
			/// </summary>
			public void Clear()
			{
				this.OpenStartChapterModalBookId = -1;
			}
		}

		//==============
		// serializeキー
		//==============
		/// <summary>ScreenHome(Prefab)</summary>
		[SerializeField]
		private GameObject screenHomePrefab = null;
		/// <summary>ShopMain(Prefab)</summary>
		[SerializeField]
		private GameObject viewShopPrefab = null;
		/// <summary>SettingMain(Prefab)</summary>
		[SerializeField]
		private GameObject viewSettingPrefab = null;
		/// <summary>HelpMain(Prefab)</summary>
		[SerializeField]
		private GameObject viewHelpPrefab = null;

		/// <summary>
		/// Inspector references; Start calls Initialize on the shop, setting and help views, and
		/// ProcessSetupHomeMain calls it on homeMain once it has started.
		/// </summary>
		[SerializeField]
		private Controller.HomeMain homeMain = null;
		[SerializeField]
		private Shop.ShopMain shopMain = null;
		[SerializeField]
		private Setting.SettingMain settingMain = null;
		[SerializeField]
		private Help.HelpMain helpMain = null;

		//==============
		// static
		//==============
		public static SceneOption Option = new SceneOption();

		// ---------------------------------------------------------------- //
		// MonoBehaviour methods
		// ---------------------------------------------------------------- //
		//-----------------------------------------------------------------------
		protected override void Awake()
		{
			// 60fps有効化
			Application.targetFrameRate = 60;
			// 基底処理
			base.Awake();
		}

		//-----------------------------------------------------------------------
		private IEnumerator Start()
		{
			Common.Loading.Manager.On(false);

			float remaining = 0.0f;

			Progress progress = Common.Loading.Manager.Progress;
			if (null != progress)
			{
				// Splits what is left of the bar into thirds: if Current is 40, remaining is 60
				// and each step adds 20, so the bar goes 60, then 80, then 100 at SetCurrent.
				remaining = 100.0f - progress.Current;
				progress.AddCurrent(remaining / 3.0f);
			}

			// ADVシーンからの遷移でしか有り得ないので・・・
			AssetBundles.Manager.UnloadAssetByTag("adv");

			// 毎回キャッシュをクリアする仕様になりました
			yield return GeneralImage.Manager.ClearCacheAll();

			//-----------------------------
			// 本棚データだけ先にロードしておく
			//-----------------------------
			Home.SaveData.Book.Manager.Load();
			// ホーム画面用の保存データをロード
			Home.SaveData.Home.Manager.Load();

			// Second third, added after the cache clear and save-data loads have finished.
			if (null != progress)
			{
				progress.AddCurrent(remaining / 3.0f);
			}

			// サーバーステータスチェックでメンテ判定されたらapp-infoへ。
			{
				// IsDisplayModalIfFailed asks the API to show its own error modal, so no result is
				// checked here.
				var api = new Network.Api.SystemGetServerStatus();
				api.IsDisplayModalIfFailed = true;
				yield return api.Send();
			}

			if (null != progress)
			{
				// Jumps straight to 100 instead of adding the last third.
				progress.SetCurrent(100.0f);
			}

			// poll起動
			Network.InGamePollingManager.BootPolling();

			bool bFinished = false;
			// The callback only sets a flag, and the WaitWhile blocks until it fires, so
			// GetLocalize is not used before the group has loaded.
			LocalizeManager.Load(LOCALIZE_GROUP, () => bFinished = true);
			yield return new WaitWhile(() => bFinished == false);

			// EndAdv may be null, so it is tested before the flag is set.
			if (null != Common.Loading.Manager.EndAdv)
			{
				Common.Loading.Manager.EndAdv.IsEnablePlayNextAnimation = true;
			}

			// ホームメインの初期化完了待ち
			StartCoroutine(this.ProcessSetupHomeMain());

			// ショップ用の画面を初期化
			this.shopMain.Initialize();
			// ショップ用画面入場完了通知登録
			this.shopMain.OnEnterFinished = this.ShopEnteredEvent;
			// セッティング画面初期化
			this.settingMain.Initialize();
			// 遊び方画面初期化
			this.helpMain.Initialize();

			// Static events, so the same handlers are removed in WillUnload; without that they
			// would still point at this destroyed scene after a reload.
			HomeMain.OpenShopView += OpenShop;
			HomeMain.CloseShopView += CloseShop;

			HomeMain.OpenSettingView += OpenSetting;
			HomeMain.CloseSettingView += CloseSetting;

			HomeMain.OpenHelpView += OpenHelp;
			HomeMain.CloseHelpView += CloseHelp;
			// Plain assignment, not +=, so it replaces any earlier handler and WillUnload does not
			// remove it.
			Modal.ChapterStartModal.OpenShopEvent = OpenShop;

			// Started without waiting; the WaitWhile on Fade.IsExecute after the loading screen is
			// turned off waits for it to finish.
			Fade.In(0.3f);

			if (null != progress)
			{
				yield return progress.WaitFinish();
			}

			Common.Loading.Manager.Off();

			// フェード中ならウェイト
			yield return new WaitWhile(() => Fade.IsExecute);

			// 達成クエストのモーダル表示・受取処理
			yield return ProcessingOpenAchievedQuest();

			//-----------------------------
			// 周回クエスト
			//-----------------------------
			// ローディングが抜けたあとに行わないと、モーダルの座標がおかしくなるので、ここに
			yield return ProcessingOpenQuest();

			//-----------------------------
			// チャプター開始モーダル
			//-----------------------------

			// シーン遷移パラメータから
			if (Option.OpenStartChapterModalBookId > 0)
			{
				// 現在のBookIDからチャプター開始モーダルを開く
				InfoGetHomeData.Book book = InGamePollingManager.HomeDataChache.GetBook(Option.OpenStartChapterModalBookId);
				// A book missing from the cache counts as not coming soon, so it goes to the
				// chapter-start branch.
				bool is_comingsoon = book != null && book.IsComingSoon();
				if (is_comingsoon)
				{
					//----------------
					// モーダル表示(COMING SOON)
					//----------------
					var modal = Common.Modal.Manager.OpenOneButton(
						GetLocalize("MODAL_TITLE_0316_COMINGSOON"),
						GetLocalize("MODAL_MSG_0316_COMINGSOON"),
						GetLocalize("MODAL_BUT_0316_COMINGSOON"),
						() => { });
					// The modal's button callback does nothing; the coroutine just waits until the
					// modal is closed.
					yield return new WaitWhile(() => modal.IsOpen);
				}
				else
				{
					//----------------
					// モーダル表示(チャプター開始モーダル)
					//----------------
					var modal = Modal.ModalManager.GetChapterStartModal();
					// The modal must report ready before SetupFromBookId is called on it.
					yield return new WaitWhile(() => modal.IsReady() == false);

					// チャプター情報準備
					modal.SetupFromBookId(Option.OpenStartChapterModalBookId);

					// モーダルを出す
					yield return modal.In();
				}
			}

			// Reset on every path, including when no id was set, so a later reload of this scene
			// does not open the modal again.
			Option.OpenStartChapterModalBookId = -1;

			// Holds the coroutine until the loading manager's end-of-ADV animation finishes, then
			// turns it off.
			yield return new WaitWhile(() => Common.Loading.Manager.IsAnimationAdvEnd());
			Common.Loading.Manager.AdvEndOff();
		}

		//-----------------------------------------------------------------------
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		//-----------------------------------------------------------------------
		void OnEnable()
		{
			//-----------------
			// 画面に反映
			//-----------------
			DiaParam.RegistUpdateDiaCount(Home.Controller.HomeHeaderController.SetDiaCount);
			// Paired with the Unregist calls in OnDisable, so the header counters only receive
			// updates while this component is enabled.
			KeyParam.RegistUpdateKeyCount(Home.Controller.HomeHeaderController.SetKeyCount);
		}

		void OnDisable()
		{
			DiaParam.UnregistUpdateDiaCount(Home.Controller.HomeHeaderController.SetDiaCount);
			KeyParam.UnregistUpdateKeyCount(Home.Controller.HomeHeaderController.SetKeyCount);
		}

		//-------------------------------------------------------------------
		public override IEnumerator WillUnload()
		{
			HomeMain.OpenShopView -= OpenShop;
			HomeMain.CloseShopView -= CloseShop;

			HomeMain.OpenSettingView -= OpenSetting;
			HomeMain.CloseSettingView -= CloseSetting;

			HomeMain.OpenHelpView -= OpenHelp;
			HomeMain.CloseHelpView -= CloseHelp;
			// Base unload runs only after all six HomeMain handlers are removed.
			return base.WillUnload();
		}

		/// <summary>
		/// Static so other home classes can read "ui" strings without a scene reference.
		/// </summary>
		public static string GetLocalize(string key)
		{
			return LocalizeManager.Get(LOCALIZE_GROUP, key);
		}

		/// <summary>
		/// Lowers the frame rate to 30 for the ADV scene; Awake sets 60 again when this scene
		/// loads. NextScene makes the ADV scene return here.
		/// </summary>
		public static void ToAdvScene(int book_id, int chapter_id, int chapter_version, string chapterCode)
		{
			Application.targetFrameRate = 30;

			SceneAdv.Option.bookId = book_id;
			SceneAdv.Option.chapterId = chapter_id;
			SceneAdv.Option.ChapterVersion = chapter_version;
			SceneAdv.Option.NextScene = SceneId.SceneHome;
			SceneAdv.Option.chapterCode = chapterCode;

			SceneManager.LoadAsync(SceneId.SceneAdv);
		}

		//-------------------------------------------------------------------
		private IEnumerator ProcessSetupHomeMain()
		{
			// Runs alongside Start; Initialize waits until homeMain has finished its own Start.
			yield return new WaitWhile(() => { return this.homeMain.Started == false; });
			this.homeMain.Initialize();

			// フッターの状態をデフォルト設定に戻す
			if(Option.Mode == SceneHome.SceneOption.eMode.HOME)
			{
				// Any Mode other than the two listed leaves the footer as it is.
				Home.Controller.HomeFooterController.SetButtonMode(Home.Controller.HomeFooterController.eButtonMode.HOME);
			}else if(Option.Mode == SceneHome.SceneOption.eMode.MY_BOOKSHLEF)
			{
				Home.Controller.HomeFooterController.SetButtonMode(Home.Controller.HomeFooterController.eButtonMode.MYBOOKSHELF);
			}
		}

		/// <summary>
		/// 周回クエストのモーダル開閉を行う
		/// </summary>
		/// <returns></returns>
		private IEnumerator ProcessingOpenQuest()
		{
			//---------------
			// 周回クエストモーダルを表示させるか
			//---------------
			bool enabled = true;

			// 周回クエストモーダルが閉じられた最終時間取得
			System.DateTime now = GameTimer.Now;
			// If the saved time is missing or does not parse, the timer does not block the modal.
			System.DateTime open_time;

			if (System.DateTime.TryParse(Home.SaveData.Home.Manager.GetOpenQuestModalLastTime(), out open_time))
			{
				// 規定時間経過しているか？モーダルが閉じられた最終時間に、生成しなおし時間を足した時間と比較して、

				// 生成しなおし時間を足して、経過しているなら、
				open_time = open_time.AddSeconds(SystemConfigs.QuestRepopTime);

				// Example: saved at 10:00 with QuestRepopTime 3600 gives 11:00; at 10:30 the modal
				// stays closed, and from 11:00 on it may open.
				if (now < open_time)
				{
					enabled = false;
				}
			}

			//---------------
			// 条件1:未達成のクエストが存在するか
			//---------------
			var quests = InGamePollingManager.HomeDataChache.GetUnAchievedQusetList();			
			// This check runs even when the timer has already disabled the modal, and also keeps
			// the modal from opening with an empty list.
			if(null == quests || quests.Count <= 0)
			{
				enabled = false;
			}

			//---------------
			// クエストモーダル開く
			//---------------
			if(enabled)
			{
				// The whole unachieved list is handed to the modal before its entrance.
				var modal = Modal.ModalManager.GetQuestModal();
				modal.QuestData = quests;

				yield return modal.In();
				

				// モーダルを閉じた時間を記録、SystemConfigに設定した時間立たないと開かない。
				Home.SaveData.Home.Manager.SetOpenQuestModalLastTime(GameTimer.Now.ToString());
				Home.SaveData.Home.Manager.Save();


				// Start waits here, so the chapter-start modal never appears on top of the quest
				// modal.
				yield return new  WaitWhile(() => { return modal.IsOpen; });
			}
		}

		/// <summary>
		/// 完了クエストのモーダル表示後、受取処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator ProcessingOpenAchievedQuest()
		{
			// 一応ロード出し
			Common.Loading.Manager.On(false);

			// 通知クエストを取る
			InfoGetNoticeQuest api = new InfoGetNoticeQuest();
			api.IsDisplayModalIfFailed = true;
			yield return api.Send();
			// On an error the API has already shown its modal, so the else branch only hides the
			// loading screen.
			if(api.Error == Network.Api.Error.None)
			{
				// 通信できたらロード閉じて
				Common.Loading.Manager.Off();
				var clear_quests = api.response_data.clear_quest;
				// A null or empty list ends the coroutine without opening any modal.
				if( null == clear_quests) yield break;
				if (clear_quests.Length <= 0) yield break;

				// モーダルあれば

				foreach( var quest in clear_quests)
				{
					// 達成モーダルを開く
					var modal = Modal.ModalManager.GetQuestCompleteModal();
					// Quests are shown one at a time: each modal is set up, shown, and must be
					// closed before the next one is created.
					modal.Initialize(quest);
					
					// 初期化完了待ち
					yield return new WaitWhile(() => { return !(modal.IsReady() && modal.Initialized); });
					yield return modal.In();

					yield return new WaitWhile(() => { return modal.IsOpen; });
				}
			}
			else
			{
				Common.Loading.Manager.Off();
			}
		}

		// ============================================================================================ //
		// Shop処理
		// ============================================================================================ //
		//-------------------------------------------------------------------
		private void OpenShop(Shop.ShopMain.eTabType type)
		{
			// Runs as a coroutine because opening waits for the setting and help views to close.
			StartCoroutine(this.ProcessOpenShop(type));
		}
		private IEnumerator ProcessOpenShop(Shop.ShopMain.eTabType type)
		{
			if(null == this.shopMain) { yield break; }

			// A shop open request already in progress makes this call do nothing, so repeated taps
			// do not stack requests.
			if(this.shopMain.IsInRequest == true) { yield break; }

			// セッティング画面開いてたら閉じる
			if(this.settingMain.IsOpen == true)
			{
				this.settingMain.CloseSetting();
			}
			// 遊び方画面開いてたら閉じる
			if(this.helpMain.IsOpen == true)
			{
				this.helpMain.CloseHelp();
			}
			// ショップ不足画面開いてたら閉じる
			if (Shop.ShopItemShortage.Instance != null)
			{
				// These modal Out coroutines are started without being waited on, so the shop may
				// begin opening while they are still leaving.
				this.StartCoroutine(Shop.ShopItemShortage.Instance.Out());
			}
			// CHモーダル開いてたら閉じる
			if (Modal.ChapterStartModal.Instance != null)
			{
				this.StartCoroutine(Modal.ChapterStartModal.Instance.Out());
			}
			// 再読書き確認モーダルを開いてたら閉じる
			if (Modal.RestartModal.Instance != null)
			{
				this.StartCoroutine(Modal.RestartModal.Instance.Out());
			}
			// トロフィーモーダルを開いてたら閉じる
			if (Modal.TrophyModal.Instance != null)
			{
				this.StartCoroutine(Modal.TrophyModal.Instance.Out());
			}
			// アプリダウンロードモーダルを開いてたら閉じる
			if (Modal.DownloadApplicationModal.Instance != null)
			{
				this.StartCoroutine(Modal.DownloadApplicationModal.Instance.Out());
			}
			// 公式案内モーダルを開いてたら閉じる
			if (Modal.OfficialNoticeModal.Instance != null)
			{
				this.StartCoroutine(Modal.OfficialNoticeModal.Instance.Out());
			}
			// アンケートモーダルを開いてたら閉じる
			if (Modal.SurveyModal.Instance != null)
			{
				this.StartCoroutine(Modal.SurveyModal.Instance.Out());
			}

			// Only the setting and help views are waited on here.
			yield return new WaitWhile(() => { return this.settingMain.IsOpen == true; });

			yield return new WaitWhile(() => { return this.helpMain.IsOpen == true; });

			//---------------
			// メインの挙動を止める
			//---------------
			if (null != this.homeMain)
			{
				// The home view stops responding before the shop opens over it.
				this.homeMain.HomeViewInactive();
			}

			// ヘッダ部分だけ非表示
			// ボタン自体非表示
			if(Home.Controller.HomeFooterController.Instance != null)
			{
				// Hides all footer buttons while the shop is shown; the footer is only touched if
				// its instance exists.
				Home.Controller.HomeFooterController.SetButtonMode(Home.Controller.HomeFooterController.eButtonMode.ALL_OFF);
			}
		

			//---------------
			// ショップ画面を開代
			//---------------
			this.shopMain.OpenShop(type);
		}
		//-------------------------------------------------------------------
		private void CloseShop()
		{
			if(null == this.shopMain) { return; }

			//--------------
			// 退場リクエスト済の場合もスルー
			//--------------
			if(this.shopMain.IsOutRequest == true) { return; }

			this.shopMain.CloseShop();
		}
		//-------------------------------------------------------------------
		private void ShopEnteredEvent()
		{
			if(null != this.shopMain)
			{
				// Sets the header title for the tab the shop opened on; PATH maps to the KEY
				// title, and any other tab leaves the title unchanged.
				switch(this.shopMain.ItemType)
				{
					case Shop.ShopMain.eTabType.SPECIAL:
						Home.Controller.HomeHeaderController.SetTitle(Controller.HomeHeaderController.eTitle.SPECIAL);
						break;
					case Shop.ShopMain.eTabType.PATH:
						Home.Controller.HomeHeaderController.SetTitle(Controller.HomeHeaderController.eTitle.KEY);
						break;
					case Shop.ShopMain.eTabType.DIA:
						Home.Controller.HomeHeaderController.SetTitle(Controller.HomeHeaderController.eTitle.DIAMOND);
						break;
					case Shop.ShopMain.eTabType.FREE:
						Home.Controller.HomeHeaderController.SetTitle(Controller.HomeHeaderController.eTitle.FREE);
						break;
				}
			}
		}
		// ============================================================================================ //
		// Setting処理
		// ============================================================================================ //
		//-------------------------------------------------------------------
		private void OpenSetting()
		{
			StartCoroutine(this.ProcessOpenSetting());
		}
		private IEnumerator ProcessOpenSetting()
		{
			if(null == this.settingMain) { yield break; }

			// Already open means nothing to do, which also stops double opens.
			if(this.settingMain.IsOpen) { yield break; }

			//---------------
			// ショップ画面、遊び方画面開いてたら閉じて、
			//---------------
			if(this.shopMain.IsOpen == true)
			{
				this.shopMain.CloseShop();
			}

			if(this.helpMain.IsOpen == true)
			{
				this.helpMain.CloseHelp();
			}

			// Both waits pass at once if the view was already closed.
			yield return new WaitWhile(() => { return this.shopMain.IsOpen == true; });

			yield return new WaitWhile(() => { return this.helpMain.IsOpen == true; });

			//---------------
			// メインの挙動を止める
			//---------------
			if (null != this.homeMain)
			{
				this.homeMain.HomeViewInactive();
			}

			//---------------
			// セッティング画面を開く
			//---------------
			this.settingMain.OpenSetting();
		}
		//-------------------------------------------------------------------
		private void CloseSetting()
		{
			// Closes only when open, so calling it on a closed view does nothing.
			if(null == this.settingMain) { return; }

			// 開いている場合にのみ閉じる
			if(this.settingMain.IsOpen == true)
			{
				this.settingMain.CloseSetting();
			}
		}
		// ============================================================================================ //
		// Help処理
		// ============================================================================================ //
		//-------------------------------------------------------------------
		/// <summary>
		/// 遊び方画面の開く処理
		/// </summary>
		private void OpenHelp()
		{
			StartCoroutine(this.ProcessOpenHelp());
		}
		private IEnumerator ProcessOpenHelp()
		{
			// Same pattern as the setting view: guard, close shop and setting, wait for both to
			// close, deactivate home, then open.
			if(null == this.helpMain) { yield break; }

			if(this.helpMain.IsOpen) { yield break; }

			//---------------
			// ショップ画面、セッティング画面開いてたら閉じて、
			//---------------
			if(this.shopMain.IsOpen == true)
			{
				this.shopMain.CloseShop();
			}
			if(this.settingMain.IsOpen == true)
			{
				this.settingMain.CloseSetting();
			}

			yield return new WaitWhile(() => { return this.shopMain.IsOpen == true; });

			yield return new WaitWhile(() => { return this.settingMain.IsOpen == true; });

			//---------------
			// メインの挙動を止める
			//---------------
			if (null != this.homeMain)
			{
				this.homeMain.HomeViewInactive();
			}

			//---------------
			// 遊び方画面を開く
			//---------------
			this.helpMain.OpenHelp();
		}
		//-------------------------------------------------------------------
		/// <summary>
		/// 遊び方画面の閉じる処理
		/// </summary>
		private void CloseHelp()
		{
			if(null == this.helpMain) { return; }

			// 開いている場合にのみ閉じる
			if(this.helpMain.IsOpen == true)
			{
				// CloseHelp is only reached when the help view reports it is open.
				this.helpMain.CloseHelp();
			}
		}
	}
}
