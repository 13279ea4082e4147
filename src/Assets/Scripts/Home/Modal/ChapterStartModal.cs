/*
 * Drives the chapter-start modal on the home screen. SetupFromBookId reads a book's home and meta
 * records from the polling caches and fills the title, chapter, prologue, publisher, cover and
 * boost labels. It then calls SetupModalKind, which leaves exactly one primary button visible:
 * play, key play, diamond play, resume, restart book or coming soon. _In shows the panel once
 * ready and reports the selection to the server. The button handlers start coroutines that load,
 * charge, show ads and move to the ADV scene, or open shop, restart, trophy and warning modals.
 * After a reset, those coroutines rebuild the shared book and chapter fields by calling
 * SetupFromBookId again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Network;
using Network.Api;
using Shop;


namespace Home.Modal {

	/// <summary>
	/// 章開始モーダル.
	/// </summary>
	public class ChapterStartModal : ModalBase {

        #region Enums
        /// <summary>
        /// Primary button layouts. ChangeButtonLayout hides all six buttons, then shows only the
        /// one named by the value.
        /// </summary>
        public enum eKind {
			PLAY,
			PLAY_KEY,
			PLAY_DIAMOND,
			RESUME,
			RESTART_BOOK,
            COMINGSOON,
		}
		#endregion

		#region member
		/// <summary>
		/// Each ObjectSet path names a child object relative to this modal. A base_on/base_off
		/// label pair belongs to the pressed and unpressed visuals of one button, which is why
		/// Start writes the same text into both.
		/// </summary>
		[SerializeField, ObjectSet("set")]
		private UIPanel	mRootPanel;

		//── 再生ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Play")]
		private UIButton	mPlayBtn;

		[SerializeField,ObjectSet("Modal/Button_Play/base_on/Label_Play_on")]
		private UILabel		mPlayBtnOnLbl;

		[SerializeField,ObjectSet("Modal/Button_Play/base_off/Label_Play_off")]
		private UILabel		mPlayBtnOffLbl;

		//── 鍵単話開始ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Play_Key")]
		private UIButton	mPlayKeyBtn;

		[SerializeField,ObjectSet("Modal/Button_Play_Key/base_on/Label_Play_on")]
		private UILabel		mPlayKeyBtnOnLbl;

		[SerializeField,ObjectSet("Modal/Button_Play_Key/base_off/Label_Play_off")]
		private UILabel		mPlayKeyBtnOffLbl;

		/// <summary>
		/// Written by SetKeyCost, which clamps the value to the range -1 to 99.
		/// </summary>
		[SerializeField,ObjectSet("Modal/Button_Play_Key/Label_CostNumberKey")]
		private UILabel		mCostNumberKeyLbl;

		//── ダイヤ単話開始ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Play_Diamond")]
		private UIButton	mPlayDiamondBtn;

		[SerializeField,ObjectSet("Modal/Button_Play_Diamond/base_on/Label_Play_on")]
		private UILabel		mPlayDiamondBtnOnLbl;

		[SerializeField,ObjectSet("Modal/Button_Play_Diamond/base_off/Label_Play_off")]
		private UILabel		mPlayDiamondBtnOffLbl;

		[SerializeField,ObjectSet("Modal/Button_Play_Diamond/Label_CostNumberDialmond")]
		private UILabel		mCostNumberDiaLbl;

		/// <summary>
		/// SetDiaCheckMark toggles this with mCostNumberDiaLbl, so that either the checkmark or the
		/// cost is visible, never both.
		/// </summary>
		[SerializeField,ObjectSet("Modal/Button_Play_Diamond/Icon_Checkmark")]
		private GameObject	mPlayDiamondCheckMark;

		//── 途中から再開ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Resume")]
		private UIButton	mResumeBtn;

		[SerializeField,ObjectSet("Modal/Button_Resume/base_on/Label_Resume_on")]
		private UILabel		mResumeBtnOnLbl;

		[SerializeField,ObjectSet("Modal/Button_Resume/base_off/Label_Resume_off")]
		private UILabel		mResumeBtnOffLbl;

		//── 最初から再開ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_RestartBook")]
		private UIButton	mPlayRestartBookBtn;

		[SerializeField,ObjectSet("Modal/Button_RestartBook/base_on/Label_RestartBook_on")]
		private UILabel		mRestartBookBtnOnLbl;

		[SerializeField,ObjectSet("Modal/Button_RestartBook/base_off/Label_RestartBook_off")]
		private UILabel		mRestartBookBtnOffLbl;

		//── Comingsoon ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_ComingSoon")]
		private UIButton	mComingSoonBtn;

		[SerializeField,ObjectSet("Modal/Button_ComingSoon/Label_ComingSoon")]
		private UILabel		mComingSoonBtnLbl;

		//── リスタートボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Restart")]
		private UIButton	mRestartBtn;

		//── トロフィーボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Trophy")]
		private UIButton	mTrophyBtn;

		//── 本棚ボタン ──//
		[SerializeField,ObjectSet("Modal/Button_Favorite")]
		private UIButton	mFavoriteBtn;

		/// <summary>
		/// Lives on the same object as mFavoriteBtn. OnClickFavoriteButton reads its value after
		/// the click to decide whether to add or remove the book.
		/// </summary>
		[SerializeField,ObjectSet("Modal/Button_Favorite")]
		private UIToggle	mFavoriteToggle;

		//── タイトルラベル ──//
		[SerializeField,ObjectSet("Modal/Label_BookTitle")]
		private UILabel	mTitleLabel;

		//── チャプターラベル ──//
		[SerializeField,ObjectSet("Modal/Label_Chapter")]
		private UILabel	mNameLabel;

		//── 物語のあらすじラベル ──//
		[SerializeField,ObjectSet("Modal/Label_Prologue")]
		private UILabel	mPrologueLabel;

		//── 公開権表示ラベル ──//
		[SerializeField,ObjectSet("Modal/Label_Publisher")]
		private UILabel	mCopyRightLabel;

		//── Bookテクスチャ ──//
		[SerializeField,ObjectSet("Modal/Texture_Book")]
		private UITexture	mBookTex;

		/// <summary>
		/// Passed to the TitleFixer together with mTitleLabel in Awake.
		/// </summary>
		[SerializeField,ObjectSet("Base_Title")]
		private UISprite	spriteTitle;

		[SerializeField,ObjectSet("Modal")]
		private GameObject	mModalObj;

		[SerializeField,ObjectSet("Screen_cover_anime")]
		private GameObject	mScreenCover;

		[SerializeField,ObjectSet("Modal/Texture_Publisher")]
		private UITexture	mLogoTexture;

		/// <summary>
		/// Clicking this cover closes the modal through Out.
		/// </summary>
		[SerializeField,ObjectSet("Screen_cover_anime/Screen_cover")]
		private UIButton	mFadeButton;

		//── ブーストチャプター ──//
		[SerializeField,ObjectSet("BoostChapterDisplay")]
		private GameObject	mBoostChapterObj;

		[SerializeField,ObjectSet("BoostChapterDisplay/Label_BoostChapter")]
		private UILabel	mBoostChapterLbl;

		[SerializeField,ObjectSet("BoostChapterDisplay/Label_BoostTime")]
		private UILabel	mBoostTimeLbl;

		//── 表示切替に使うオブジェクト ──//
		[SerializeField,ObjectSet("Modal/Button_RestartBook/base_on")]
		private GameObject	mRestartBookBtnOn;

		/// <summary>
		/// These base_on objects are what PushedBtnAnimation and PushedBtnReverseAnimation act on.
		/// ProcessPlayChapter also checks which play variant is activeInHierarchy to know which one
		/// to reverse.
		/// </summary>
		[SerializeField,ObjectSet("Modal/Button_Restart/base_on")]
		private GameObject	mRestartBtnOn;

		[SerializeField,ObjectSet("Modal/Button_Trophy/base_on")]
		private GameObject	mTrophyBtnOn;

		[SerializeField,ObjectSet("Modal/Button_Play_Key/base_on")]
		private GameObject	mPlayKeyBtnOn;

		[SerializeField,ObjectSet("Modal/Button_Play_Diamond/base_on")]
		private GameObject	mPlayDiamondBtnOn;

		[SerializeField,ObjectSet("Modal/Button_Play/base_on")]
		private GameObject	mPlayBtnOn;

		/// <summary>
		/// Badge that SetupFromBookId shows for coming-soon books and chapters. Start hides it
		/// first.
		/// </summary>
		[SerializeField,ObjectSet("Modal/Batch_OnGoing")]
		private UISprite	mBatchOnGoing;

		/// <summary>
		/// Collected once in Start. _In plays them with default arguments and _Out passes 2.
		/// </summary>
		private UITweener[] mTweeners;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy. If several instances awake, the last one is
		/// returned.
		/// </summary>
		private static ChapterStartModal _instance = null;
		public static ChapterStartModal Instance
		{
			get{ return _instance; }
		}

		/// <summary>
		/// Write-only static hook. OnClickFavoriteButton invokes it after every add or remove, so
		/// whoever needs the change must assign it beforehand.
		/// </summary>
		private static System.Action _myBookshelfUpdateEvent;
		public static System.Action MyBookshelfUpdateEvent
		{
			set {
				_myBookshelfUpdateEvent = value;
			}
		}

		/// <summary>
		/// Write-only static hook that ShopModalEnter invokes with the FREE tab when the diamond
		/// shortage modal's free-shop entry is used.
		/// </summary>
		private static System.Action<Shop.ShopMain.eTabType> _openShopEvent;
		public static System.Action<Shop.ShopMain.eTabType> OpenShopEvent
		{
			set {
				_openShopEvent = value;
			}
		}

		private Common.Modal.TitleFixer	fixer = new Common.Modal.TitleFixer();

		// ブック構造情報
		private Network.Api.InfoGetHomeData.Book _bookData;
		/// <summary>
		/// Settable from outside, but SetupFromBookId and the restart coroutines overwrite it.
		/// </summary>
		public Network.Api.InfoGetHomeData.Book BookData	{ get { return _bookData; } set { _bookData = value; } }

		// ブックメタ情報
		private Network.Api.InfoGetMetaData.Book _bookMetaData;
		public Network.Api.InfoGetMetaData.Book BookMetaData { get { return _bookMetaData; } set { _bookMetaData = value; } }

		// チャプタ構造情報
		private Network.Api.InfoGetHomeData.Chapter _chapterData;
		/// <summary>
		/// Chosen by the book's GetCurrentChapter. It drives the resume check, the boost countdown
		/// and the chapter the play flow opens.
		/// </summary>
		public Network.Api.InfoGetHomeData.Chapter ChapterData { get { return _chapterData; } }

		// チャプタメタ情報
		private Network.Api.InfoGetMetaData.Chapter _chapterMetaData;
		public Network.Api.InfoGetMetaData.Chapter ChapterMetaData { get { return _chapterMetaData; } }

		protected override string ViewName { get { return "章開始モーダル"; } }

		/// <summary>
		/// Stored by SetupBoostInfo. Update refreshes the countdown only while this and
		/// _chapterData are set and the chapter is not cleared.
		/// </summary>
		private Network.Api.InfoGetHomeData.Boost _boostData = null;

		/// <summary>
		/// Format string with {0} to {3} for days, hours, minutes and seconds, built by
		/// SetupBoostInfo. When the countdown is hidden it stays empty, so UpdateBoostTermInfo
		/// writes an empty label.
		/// </summary>
		private string mBoostTermText = string.Empty;
		#endregion

		#region Function
		/// <summary>
		/// Registers the instance and clears all cached data before any setup call, then binds the
		/// title fixer to its label and sprite.
		/// </summary>
		private void Awake () {
			_instance = this;
			_bookData = null;
			_bookMetaData = null;
			_chapterData = null;
			_chapterMetaData = null;
			_boostData = null;
			// Start sets this back to true once labels and listeners are in place.
			isStarted = false;

			fixer.Init(mTitleLabel, spriteTitle);
		}

		/// <summary>
		/// One-time wiring: localized button texts, click listeners and sounds. The root panel
		/// starts hidden, and _In turns it on later.
		/// </summary>
		private void Start()
		{
			// ラベル設定
			string label = SceneHome.GetLocalize("CHAPTER_START_PLAY");
			mPlayBtnOnLbl.text = label;
			mPlayBtnOffLbl.text = label;
			mPlayKeyBtnOnLbl.text = label;
			mPlayKeyBtnOffLbl.text = label;
			mPlayDiamondBtnOnLbl.text = label;
			mPlayDiamondBtnOffLbl.text = label;

			label = SceneHome.GetLocalize("CHAPTER_START_RESUME");
			mResumeBtnOnLbl.text = label;
			mResumeBtnOffLbl.text = label;

			label = SceneHome.GetLocalize("CHAPTER_START_RESTART");
			mRestartBookBtnOnLbl.text = label;
			mRestartBookBtnOffLbl.text = label;

			mComingSoonBtnLbl.text = SceneHome.GetLocalize("CHAPTER_START_COMINGSOON");

			// ボタンイベント設定

			// 再生ボタン
			UIBase.SetButtonListener(mPlayBtn, OnClickPlayButton);

			// トロフィーボタン
			UIBase.SetButtonListener(mTrophyBtn, OnClickTrophyButton);

			// 本棚
			UIBase.SetButtonListener(mFavoriteBtn, OnClickFavoriteButton);

			// リスタート
			UIBase.SetButtonListener(mRestartBtn, OnClickRestartButton);

			// 鍵プレイ
			UIBase.SetButtonListener(mPlayKeyBtn, OnClickPlayKeyButton);

			// ダイヤプレイ
			UIBase.SetButtonListener(mPlayDiamondBtn, OnClickPlayDiamondButton);

			// 途中から再開
			UIBase.SetButtonListener(mResumeBtn, OnClickResumeButton);

			// 本のリスタート
			UIBase.SetButtonListener(mPlayRestartBookBtn, OnClickRestartBookButton);

			// フェード
			UIBase.SetButtonListener(mFadeButton, OnClickFadeButton);

			// ボタンの音を設定する
			UIBase.SetButtonSE(mPlayBtn, Sound.ButtonInfo.eType.decide);
			UIBase.SetButtonSE(mPlayKeyBtn, Sound.ButtonInfo.eType.decide);
			UIBase.SetButtonSE(mPlayDiamondBtn, Sound.ButtonInfo.eType.decide);
			UIBase.SetButtonSE(mPlayRestartBookBtn, Sound.ButtonInfo.eType.decide);
			UIBase.SetButtonSE(mFavoriteBtn, Sound.ButtonInfo.eType.favorite);
			UIBase.SetButtonSE(mFadeButton, Sound.ButtonInfo.eType.close);

			// Hidden until SetupFromBookId decides whether the book or chapter is coming soon.
			SetActive(mBatchOnGoing, false);

			// トゥイーン取得
			mTweeners = GetComponentsInChildren<UITweener>(gameObject);

			// 初期状態では非表示
			SetActive(mRootPanel, false);

			// Set last, after every binding above has run.
			isStarted = true;

		}

		private void Update()
		{
			// データがあれば時間表示を更新する
			if (_boostData != null && _chapterData != null && !_chapterData.IsClear()) {
				// Runs every frame, so the displayed seconds tick down without re-running setup.
				UpdateBoostTermInfo(_boostData);
			}
		}

		/// <summary>
		/// Drops the static reference so Instance never points at a destroyed modal.
		/// </summary>
		protected override void OnDestroy() {
			base.OnDestroy();
			_instance = null;
		}

		/// <summary>
		/// ブックIDから章開始モーダルのセットアップ.
		/// </summary>
		public void SetupFromBookId(int book_id)
		{
			// A missing home or meta record returns at once, before any label or button is
			// touched.
			_bookData = Network.InGamePollingManager.HomeDataChache.GetBook(book_id);
			if (_bookData == null) {
				return;
			}

			_bookMetaData = Network.InGamePollingManager.BookMetaChache.GetBook(book_id);
			if (_bookMetaData == null) {
				return;
			}

			// The meta chapter is looked up only when a current chapter exists; otherwise both
			// chapter fields are null.
			_chapterData = (_bookData != null) ? _bookData.GetCurrentChapter() : null;
			_chapterMetaData = (_chapterData != null) ? Network.InGamePollingManager.BookMetaChache.GetChapter(_chapterData.id) : null;

			// タイトル
			SetTitleText(_bookMetaData.name);

			Network.Api.InfoGetHomeData.Chapter current_chapter = _bookData.GetCurrentChapter();

			if (current_chapter != null) {
				// Starts from the current chapter's order; the coming-soon branch below can raise
				// it by one.
				int chapter_no = current_chapter.order;
				int total_cnt = 0;
				if (_bookData != null) {
					// Number of delivered chapters, with 1 when the array is null or empty. For
					// example, a book with 5 chapter entries gives total_cnt 5.
					total_cnt = (_bookData.chapter != null && _bookData.chapter.Length > 0) ? _bookData.chapter.Length : 1;
				}

				// The first flag covers the whole book, the second the next unreleased chapter.
				// The book flag takes precedence below.
				bool isBookComingSoon = _bookData.IsComingSoonBook();
				bool isChapterComingSoon = _bookData.IsComingSoonChapter();

				//Book Comingsoon の場合はプロローグを表示しない
				if (isBookComingSoon) {
					// A coming-soon book shows no prologue but does show the ongoing badge.
					SetPrologue(null);
					SetActive(mBatchOnGoing, true);
				}
				else {
					if (isChapterComingSoon) {
						string openData = (_chapterMetaData != null) ? _chapterMetaData.summary : string.Empty;
						SetPrologue(openData);

						//-- 解放済みなら次のチャプターを見るようにそそのかす ----//
						if (_bookData.chapter.Length < _bookMetaData.max_chapter) {
							//既読済みなら次のチャプタに進捗
							if (current_chapter.IsAlreadyRead()) {
								// Reached only when fewer chapters are delivered than max_chapter
								// and the current one is already read. For example, order 3 read
								// with 3 of 5 delivered shows chapter 4 with no prologue.
								chapter_no = current_chapter.order + 1;
								SetPrologue(null);
							}
						}
						//-- ここまで  ---------------------------------------//

						SetActive(mBatchOnGoing, true);
					}
					else {
						//物語のあらすじ
						string openData = (_chapterMetaData != null) ? _chapterMetaData.summary : string.Empty;
						// A normal released chapter shows its summary, or nothing when its meta
						// record is missing.
						SetPrologue(openData);

						SetActive(mBatchOnGoing, false);
					}
				}

				//-- チャプター名 ----//
				SetChapterName(chapter_no, total_cnt, _bookData.IsComingSoonCurrentChapter());
			}
			else {
				//チャプター情報がない――――Bookの詳細を表示
				//物語のあらすじ
				SetPrologue(string.Empty);

				//-- 物語のバナー（新作/進行中の文字列） ----//
				bool isBookComingSoon = _bookData.IsComingSoonBook();
				// With no current chapter, the badge depends only on the book being coming soon,
				// and the name below is shown as chapter 1.
				SetActive(mBatchOnGoing, isBookComingSoon);

				//-- チャプター名 ----//
				int total_cnt = 0;
				if (_bookData != null) {
					total_cnt = (_bookData.chapter != null && _bookData.chapter.Length > 0) ? _bookData.chapter.Length : 1;
				}

				SetChapterName(1, total_cnt, isBookComingSoon);
			}

			// テクスチャのロードを始める
			string img_url = (_bookMetaData != null) ? _bookMetaData.image : string.Empty;
			// An empty URL clears the cover instead of starting a load.
			if( !string.IsNullOrEmpty(img_url) ){
				LoadTexture(img_url);
			}
			else{
				mBookTex.mainTexture = null;
			}

			// マイ本棚にあるか
			bool mybookshelf_toggle = (_bookData != null) ? _bookData.IsMyBookshelf() : false;
			// Reflects the cached bookshelf flag in the toggle without sending any request.
			SetMyBookshelfToggle(mybookshelf_toggle);

			// 出版社ロゴ
			if (_bookData.publisher != null && _bookData.publisher.Length > 0)
			{
				// デフォルト値でアクティブにしておく
				SetActive(mLogoTexture, true);

				// Every non-null publisher writes the same label and logo. With several
				// publishers, the last name stays, and the logo is whichever load callback
				// finishes last.
				foreach( Network.Api.InfoGetHomeData.Publisher publisher in _bookData.publisher ){
					if( publisher == null ){
						continue;
					}

					// 出版社名
					SetPublishing(publisher.name);

					// 出版社画像
					LoadLogoTexture(publisher.image);
				}
			}
			else {
				mCopyRightLabel.text = string.Empty;
				SetActive(mLogoTexture, false);
			}

			//───── ブースト情報関連の設定 ─────
			Network.Api.InfoGetHomeData.Boost boost = Network.InGamePollingManager.HomeDataChache.boost;
			// Must run after the book and chapter fields are assigned, because SetupBoostInfo
			// reads both.
			SetupBoostInfo(boost);

			//チャプター1なのにプレイデータがない場合は【最初から再開】ボタンを消す
			//ブーストチャプターでもリスタートさせない
			if (current_chapter != null && current_chapter.order == 1 && !SceneAdv.IsExistChapterData(current_chapter.id) && !current_chapter.IsReading()) {
				// The small restart button is hidden only when the current chapter is chapter 1,
				// has no saved ADV data and is not being read, since there is nothing to restart
				// yet.
				SetRestartBtnActive(false);
			}
			else {
				SetRestartBtnActive(true);
			}

			// A null trophy array leaves the button as it was; an empty array hides it.
			if (_bookData.trophy != null) {
				bool trophyEnabled = (_bookData.trophy.Length > 0) ? true : false; 
				SetTrophyBtnActive(trophyEnabled);
			}

			// Runs last because it can override the restart button visibility set above, for
			// coming-soon and completed books.
			SetupModalKind(book_id);
		}

		/// <summary>
		/// モーダルのタイトルを設定.
		/// </summary>
		public void SetTitleText(string title)
		{
			if (mTitleLabel == null)
			{
				return;
			}
			
			// The localized template takes the book name as {0}. The TitleFixer is rerun after the
			// text changes.
			string title_text = SceneHome.GetLocalize("START_MODAL_TITLE");
			mTitleLabel.text = string.Format(title_text, title);
			fixer.Fix();
		}

		/// <summary>
		/// モーダルのチャプター名を設定.
		/// </summary>
		public void SetChapterName(int chapter_no, int total_cnt, bool is_comingsoon)
		{
			if( mNameLabel == null ){
				return;
			}
			
			//✿ Book ComingSoon かつ 全章解放か？ ✿
			StringBuilder StrData = new StringBuilder();

			// Coming-soon chapters use the boost-chapter template, and other chapters use the
			// standard chapter template.
			if (is_comingsoon)
			{
				StrData.Append(SceneHome.GetLocalize("MODAL_BOOST_CHAPTER"));
			}
			else {
				StrData.Append(SceneHome.GetLocalize("START_MODAL_CHAPTER"));
			}

			// Reads _bookData, so it must be assigned before this call. Books that are not fully
			// released get a space and an extra suffix template.
			if (!_bookData.IsFullReleased()) {
				StrData.Append(" ");
				StrData.Append(is_comingsoon ? SceneHome.GetLocalize("START_MODAL_CHAPTER_CS_02") : SceneHome.GetLocalize("START_MODAL_CHAPTER_CS_01"));
			}

			// The coming-soon template receives only chapter_no, while the normal one receives
			// chapter_no and total_cnt. For example, (3, 5, false) formats with 3 and 5.
			if (is_comingsoon)
			{
				//✿ Book ComingSoon か？ ✿
				mNameLabel.text = string.Format(StrData.ToString(), chapter_no);
			}
			else {
				//✿ Book ComingSoon　でないかつ　全章解放か？ ✿
				mNameLabel.text = string.Format(StrData.ToString(), chapter_no, total_cnt);
			}
		}

		/// <summary>
		/// 物語のあらすじを設定.
		/// </summary>
		public void SetPrologue(string prologue)
		{
			if( mPrologueLabel == null ){
				return;
			}

			// Null or empty clears the label rather than showing an empty template.
			if( string.IsNullOrEmpty(prologue) ){
				mPrologueLabel.text = string.Empty;
			}
			else {
				string prologue_text = SceneHome.GetLocalize("START_MODAL_PROLOGUE");
				mPrologueLabel.text = string.Format(prologue_text, prologue);
			}
		}

		/// <summary>
		/// 公開権表示を設定.
		/// </summary>
		public void SetPublishing(string copyright)
		{
			if( mCopyRightLabel == null ){
				return;
			}
			
			// The localized template receives the publisher name as {0}.
			string copyright_text = SceneHome.GetLocalize("START_MODAL_COPYRIGHT");
			mCopyRightLabel.text = string.Format(copyright_text, copyright);
		}

		/// <summary>
		/// 鍵本プレイの鍵コストを設定.
		/// </summary>
		public void SetKeyCost( int key_cost )
		{
			if( mCostNumberKeyLbl == null ){
				return;
			}

			// For example, a cost of 150 displays "99" and -5 displays "-1".
			mCostNumberKeyLbl.text = Mathf.Clamp( key_cost, -1, 99).ToString();
		}

		/// <summary>
		/// ダイヤ本プレイのチェックマーク表示状態を設定.
		/// </summary>
		public void SetDiaCheckMark( bool show )
		{
			// Both objects must exist. Otherwise neither is changed, so the two can never be left
			// showing together.
			if( mPlayDiamondCheckMark == null ){
				return;
			}

			if (mCostNumberDiaLbl == null) {
				return;
			}

			// true means already paid: show the checkmark and hide the price.
			if (show)
			{
				SetActive(mPlayDiamondCheckMark, true);
				SetActive(mCostNumberDiaLbl, false);
			}
			else {
				SetActive(mCostNumberDiaLbl, true);
				SetActive(mPlayDiamondCheckMark, false);
			}
		}

		/// <summary>
		/// ダイヤ本プレイのダイヤコストを設定.
		/// </summary>
		public void SetDiaCost( int dia_cost )
		{
			if( mCostNumberDiaLbl == null ){
				return;
			}

			// Same clamp as the key cost: values below -1 show "-1" and above 99 show "99".
			mCostNumberDiaLbl.text = Mathf.Clamp( dia_cost, -1, 99).ToString();
		}
		#endregion

		#region
		/// <summary>
		/// Waits for IsReady, turns the panel on, plays the sound and forward tweens, then reports
		/// the opened book to the server.
		/// </summary>
		protected override IEnumerator _In()
		{
			yield return new WaitWhile(() => { return !IsReady(); });

			SetActive(mRootPanel, true);

			//----  本来はフェードのアニメーション終了時に一度だけ行うべき命令  ----
			Sound.Manager.PlayModalSE();

			// トゥイーン再生
			if (mTweeners != null)
			{
				yield return PlayTweensAndWait(mTweeners);		// IN なのでデフォルトの引数のまま
			}

			// データがあればNEWバナー(は消えないので文字列上書き)を解除する
			if (_chapterData != null) {
				//-- サーバにもダイアログを開いた旨を報告する ----
				Network.Api.BookSelectBook api = new Network.Api.BookSelectBook();
				// Sent only when a chapter was resolved. The local new flag is cleared as well, so
				// the NEW banner drops without a reload.
				api.post_data.book_id = _bookData.id;
				api.Send();

				if (_bookData != null) {
					_bookData.new_flag = 0;
				}
			}
		}

		/// <summary>
		/// Plays the same sound, then the tweens with argument 2.
		/// </summary>
		protected override IEnumerator _Out()
		{
			//----  本来はフェードのアニメーション終了時に一度だけ行うべき命令  ----
			Sound.Manager.PlayModalSE();

			// トゥイーン再生
			if (mTweeners != null)
			{
				yield return PlayTweensAndWait(mTweeners, 2);
			}
		}

		private void LoadTexture(string img_url)
		{
			// On a failed load the cover is cleared, then a fixed fallback image key is tried. If
			// that also returns null, the cover stays empty.
			GeneralImage.Manager.Load(img_url, (tex) => {
				if (tex != null)
				{
					mBookTex.mainTexture = tex;
				}
				else
				{
					mBookTex.mainTexture = null;

					//---　ダウンロード失敗対策　---
					GeneralImage.Manager.Load("book_00001", (def) => {
						if (def != null) {
							mBookTex.mainTexture = def;
						}
					});
				}
			});
		}

		private void LoadLogoTexture(string logo_url)
		{
			// A failed logo load leaves whatever texture was there before.
			GeneralImage.Manager.Load(logo_url, (tex) => {
				if (tex != null) {
					mLogoTexture.mainTexture = tex;
				}
			});
		}

		/// <summary>
		/// Hiding everything first guarantees a single primary button. A value outside the switch
		/// leaves all six hidden.
		/// </summary>
		private void ChangeButtonLayout(eKind state)
		{
			SetActive(mPlayBtn, false);
			SetActive(mPlayKeyBtn, false);
			SetActive(mPlayDiamondBtn, false);
			SetActive(mResumeBtn, false);
			SetActive(mPlayRestartBookBtn, false);
			SetActive(mComingSoonBtn, false);

			switch (state)
			{
				case eKind.PLAY:
					SetActive(mPlayBtn, true);
					break;

				case eKind.PLAY_KEY:
					SetActive(mPlayKeyBtn, true);
					break;

				case eKind.PLAY_DIAMOND:
					SetActive(mPlayDiamondBtn, true);
					break;

				case eKind.RESUME:
					SetActive(mResumeBtn, true);
					break;

				case eKind.RESTART_BOOK:
					SetActive(mPlayRestartBookBtn, true);
					break;

				case eKind.COMINGSOON:
					SetActive(mComingSoonBtn, true);
					break;
			}
		}

		/// <summary>
		/// Defaults to PLAY. A key chapter switches to PLAY_KEY only while unpaid, so a paid key
		/// chapter plays normally. A diamond chapter always uses PLAY_DIAMOND, showing the
		/// checkmark if paid and the cost otherwise.
		/// </summary>
		private void SetupPlayModal(int book_id, int chapter_id)
		{
			//----  モーダル構成の判定(章開始、鍵プレイ、ダイヤプレイ)  ----

			//章の情報
			Network.Api.InfoGetHomeData.Book homeBook = Network.InGamePollingManager.HomeDataChache.GetBook(book_id);
			Network.Api.InfoGetHomeData.Chapter homeChap = homeBook.GetChapter(chapter_id);
			Network.Api.InfoGetMetaData.Chapter metaChap = Network.InGamePollingManager.BookMetaChache.GetChapter(chapter_id);
			eKind state = eKind.PLAY;

			if (metaChap.IsKey())
			{
				if( !homeChap.IsPaid() ){
					int key = metaChap.GetKeyCostCount();
					SetKeyCost(key);
					state = eKind.PLAY_KEY;
				}
			}
			else if (metaChap.IsDia())
			{
				if (homeChap.IsPaid())
				{
					SetDiaCheckMark(true);
				}
				else
				{
					int dia = metaChap.GetDiaCostCount();
					SetDiaCost(dia);
					SetDiaCheckMark(false);
				}

				state = eKind.PLAY_DIAMOND;
			}

			ChangeButtonLayout(state);
		}

		private void SetupResumeModal()
		{
			// Shows only the resume button. Labels and listeners stay as Start set them.
			ChangeButtonLayout(eKind.RESUME);
		}

		private void SetupRestartBookModal()
		{
			// Used for completed books. SetupModalKind also hides the small restart button
			// alongside it.
			ChangeButtonLayout(eKind.RESTART_BOOK);
		}

		private void SetupComingSoonModal()
		{
			// The coming-soon button has no click listener bound in Start.
			ChangeButtonLayout(eKind.COMINGSOON);
		}

		//============================================================
		//   ブースト情報反映
		//============================================================
		private void SetupBoostInfo(Network.Api.InfoGetHomeData.Boost boost)
		{
			// Hides the boost panel when there is no boost or its close string is empty.
			if (boost == null)
			{
				SetActive(mBoostChapterObj, false);
			}
			else
			{

				if (string.IsNullOrEmpty(boost.close))
				{
					//リミットが未設定ならモーダルに表示させない	
					SetActive(mBoostChapterObj, false);
				}
				else
				{
					//ブーストチャプターの一覧を取得
					List<int> lstBoost = new List<int>();

					if( _bookData != null ){
						// Collects the orders of chapters that are boosted and not yet cleared;
						// null entries are skipped.
						foreach (Network.Api.InfoGetHomeData.Chapter chapter in _bookData.chapter) {
							if( chapter == null ){
								continue;
							}

							if (chapter.IsBoost() && !chapter.IsClear()) {
								lstBoost.Add(chapter.order);
							}
						}
					}

					//対象になるチャプターがなかったら消す
					if (lstBoost.Count <= 0)
					{
						// Nothing qualifies, so the panel is hidden and the method returns here.
						SetActive(mBoostChapterObj, false);
						return;
					}
					else
					{
						SetActive(mBoostChapterObj, true);
						StringBuilder strBuilder = new StringBuilder();

						string modal_boost_chapter_txt = SceneHome.GetLocalize("MODAL_BOOST_CHAPTER");

						for (int chapter = 0; chapter < lstBoost.Count; chapter++)
						{
							if (chapter == (lstBoost.Count - 1))
							{
								// Entries are joined with " / ". For example, orders 2 and 4 give
								// template(2) + " / " + template(4).
								strBuilder.Append(string.Format(modal_boost_chapter_txt, lstBoost[chapter]));
							}
							else
							{
								//複数チャプターあった場合はスラッシュで区切る
								strBuilder.Append(string.Format(modal_boost_chapter_txt + " / ", lstBoost[chapter]));
							}
						}

						mBoostChapterLbl.text = strBuilder.ToString();

						//type=0のチャプターが表示されている場合は時間表示を消す（リロード後なので★なしになるはずだが見栄えの都合上）
						bool comingsoonTypeZero = false;

						// Flags the case where the next chapter is coming soon and the current one
						// is already read; the countdown is then hidden.
						if( _bookData.IsComingSoonChapter() == true ){
							Network.Api.InfoGetHomeData.Chapter current_chapter = _bookData.GetCurrentChapter();

							if( (current_chapter != null) && current_chapter.IsAlreadyRead() == true){
								comingsoonTypeZero = true;
							}
						}

						//表示されているチャプターがあったら表示
						if (_chapterData != null && lstBoost.Contains(_chapterData.order) == true && (comingsoonTypeZero == false)) {
							// The countdown shows only when the current chapter is in the boost
							// list. For example, 1 day 3:05:09 left gives rDay 1, rHour 3, rMin 5,
							// rSec 9.
							System.TimeSpan restDate = boost.Close - GameTimer.Now;
							int rDay = restDate.Days;
							int rHour = restDate.Hours;
							int rMin = restDate.Minutes;
							int rSec = restDate.Seconds;

							StringBuilder boostRemainingTimeTxt = new StringBuilder();
							boostRemainingTimeTxt.Append(SceneHome.GetLocalize("MODAL_BOOST_COUNT"));
							boostRemainingTimeTxt.Append("{0}" + SceneHome.GetLocalize("MODAL_TIME_DAY"));
							boostRemainingTimeTxt.Append("{1}" + SceneHome.GetLocalize("MODAL_TIME_HOUR"));
							boostRemainingTimeTxt.Append("{2}" + SceneHome.GetLocalize("MODAL_TIME_MINUTE"));
							boostRemainingTimeTxt.Append("{3}" + SceneHome.GetLocalize("MODAL_TIME_SECOND"));

							// Kept so UpdateBoostTermInfo can reformat each frame without
							// rebuilding the localized template.
							mBoostTermText = boostRemainingTimeTxt.ToString();

							mBoostTimeLbl.text = string.Format(mBoostTermText, rDay, rHour, rMin, rSec);
						}
						else {
							// An empty template makes the per-frame update write empty text too.
							mBoostTermText = string.Empty;
							mBoostTimeLbl.text = string.Empty;
						}
					}
				}
			}

			// Stored so Update knows whether to keep ticking the countdown.
			_boostData = boost;
		}

		/// <summary>
		/// Recomputes the remaining time from GameTimer.Now on each call.
		/// </summary>
		private void UpdateBoostTermInfo(Network.Api.InfoGetHomeData.Boost boost)
		{
			if (boost == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(boost.close))
			{
				return;
			}

			//現在時刻と期限のTimeSpan取得
			System.TimeSpan restDate = boost.Close - GameTimer.Now;
			int rDay = restDate.Days;
			int rHour = restDate.Hours;
			int rMin = restDate.Minutes;
			int rSec = restDate.Seconds;

			// Once the close time is reached the whole boost panel is hidden, so negative
			// components are never displayed.
			if (boost.Close <= GameTimer.Now)
			{
				//時間リミットが来たら非表示にする
				SetActive(mBoostChapterObj, false);
			}
			else
			{
				//時間表示を再編成
				mBoostTimeLbl.text = string.Format(mBoostTermText, rDay, rHour, rMin, rSec);
			}
		}

		/// <summary>
		/// 表示状態を切り替える.
		/// </summary>
		/// <param name="book_id">Book identifier.</param>
		private void SetupModalKind(int book_id)
		{
			// Precedence is coming soon first, then complete, then resume (saved ADV data or the
			// book's resume flag), then first play.
			Network.Api.InfoGetHomeData.Book homeData = Network.InGamePollingManager.HomeDataChache.GetBook(book_id);
			if (homeData == null)
			{
				return;
			}

			//　カムスン
			if (homeData.IsComingSoon())
			{
				SetupComingSoonModal();
				// The small restart button is hidden for a coming-soon book but kept for a book
				// waiting only on its next chapter.
				if( homeData.IsComingSoonBook() ){
					SetRestartBtnActive(false);
				}
				else {
					SetRestartBtnActive(true);
				}
				return;
			}

			//コンプリート済み
			if (homeData.IsComplete())
			{
				// A completed book offers only restart-from-start, and the per-chapter restart
				// button is hidden.
				SetupRestartBookModal();
				SetRestartBtnActive(false);
			}
			//１度読んだことあるチャプター
			else if ( SceneAdv.IsExistChapterData(_chapterData.id) || _bookData.IsResume())
			{
				// Either local ADV save data for the current chapter or the server-side resume
				// flag is enough to offer resume.
				SetupResumeModal();
			}
			//初めてのチャプタ
			else {
				Network.Api.InfoGetHomeData.Chapter currentChapter = _bookData.GetCurrentChapter();
				// First play falls through to SetupPlayModal, which decides between free, key and
				// diamond play.
				SetupPlayModal(homeData.id, currentChapter.id);
			}
		}

		private void SetMyBookshelfToggle( bool toggle_on )
		{
			if( mFavoriteToggle == null ){
				return;
			}

			mFavoriteToggle.value = toggle_on;
		}

		/// <summary>
		/// トロフィーボタンのアクティブ制御
		/// </summary>
		private void SetTrophyBtnActive(bool active)
		{
			if( mTrophyBtn == null ){
				return;
			}

			SetActive(mTrophyBtn, active);
		}

		/// <summary>
		/// 最初から再開ボタンのアクティブ制御
		/// </summary>
		private void SetRestartBtnActive(bool active)
		{
			if( mRestartBtn == null ){
				return;
			}

			SetActive(mRestartBtn, active);
		}

		/// <summary>
		/// Returns how many keys are missing, or 0 when there are enough or no chapter meta. For
		/// example, a cost of 3 with 1 held returns 2.
		/// </summary>
		private long GetShortKeyCount()
		{
			long count = 0;
			if (_chapterMetaData == null)
			{
				return count;
			}

			long keySpend = _chapterMetaData.GetKeyCostCount();
			if (keySpend > KeyParam.TotalKey)
			{
				count = keySpend - KeyParam.TotalKey;
			}

			return count;
		}

		/// <summary>
		/// Same as the key version for diamonds. For example, a cost of 10 with 4 held returns 6.
		/// </summary>
		private long GetShortDiaCount()
		{
			long count = 0;
			if (_chapterMetaData == null)
			{
				return count;
			}

			long diaSpend = _chapterMetaData.GetDiaCostCount();
			if (diaSpend > DiaParam.TotalDia)
			{
				count = diaSpend - DiaParam.TotalDia;
			}

			return count;
		}

		/// <summary>
		/// Adds the book to the local bookshelf cache only if it is not already there. No Favorite
		/// request is sent here.
		/// </summary>
		private void RegistMyBookshelf()
		{
			Network.Api.InfoGetHomeData.MyBookshelf myBook = (Network.InGamePollingManager.HomeDataChache.book_list.my_bookshelf == null) ? null : Network.InGamePollingManager.HomeDataChache.book_list.my_bookshelf.FirstOrDefault<Network.Api.InfoGetHomeData.MyBookshelf>(shelf => shelf.Compare(_bookData.id));
			if (myBook == null)
			{
				Network.InGamePollingManager.HomeDataChache.book_list.AppendMyBookshelf(_bookData.id);
				_bookData.my_bookshelf = 1;
			}
		}

		// チャプター開始処理
		private IEnumerator ProcessPlayChapter()
		{
			// Any missing record ends the flow before loading starts.
			if (_bookData == null)          { yield break; }
			if (_bookMetaData == null)      { yield break; }
			if (_chapterData == null)       { yield break; }
			if (_chapterMetaData == null)   { yield break; }

			//　前章シリーズ(前の巻読んでいるか確認)
			bool is_check = true;
			// Without script data for the chapter, the flow stops silently.
			if (is_check && !_chapterData.IsExistScriptChapterData()) {
				yield break;
			}

			// Shows the previous-book warning once per book. After it, the visible play button's
			// press is reversed and the flow stops, so the player must press again. The saved flag
			// then lets the second press pass.
			if ( !_bookMetaData.IsPrevBookAlreadyRead() && !Home.SaveData.Book.Manager.GetOpenPrevWarning(_bookData.id) ) {
				yield return PrevBookWarningModalEnter( );
				if (mPlayBtnOn.activeInHierarchy)
				{
					PushedBtnReverseAnimation(mPlayBtnOn);
				}
				else if (mPlayKeyBtnOn.activeInHierarchy)
				{
					PushedBtnReverseAnimation(mPlayKeyBtnOn);
				}
				else if (mPlayDiamondBtnOn.activeInHierarchy)
				{
					PushedBtnReverseAnimation(mPlayDiamondBtnOn);
				}

				yield break;
			}

			//　ここからローディング
			yield return LoadingAdvOn( );

			// For an unstarted chapter, an unpaid one is opened on the server first, then marked
			// paid locally.
			if(_chapterData.status == 0){
				//章開始
				//　章が未オープンなら
				if (!_chapterData.IsPaid())
				{
					yield return Home.Book.Manager.Instance.RequestOpenChapter(_chapterData.id);
				}

				_chapterData.paid_flag = 1;					//章開放済フラグ
			}

			// The ad, the start request and the scene change run in this order, each awaited
			// except the scene change. Bookshelf registration and the status update follow.
			yield return ProcessAD();

			yield return Home.Book.Manager.Instance.RequestStartChapter(_chapterData.id, null);
			SceneHome.ToAdvScene(_bookData.id, _chapterData.id, _chapterMetaData.chapter_version, _chapterData.code);

			RegistMyBookshelf();

			_chapterData.status = 1;
		}

		private IEnumerator ProcessAD()
		{
			// Ads are skipped when disabled in config, after a no-ad purchase, when the random
			// roll fails, or on chapter 1.
			if( !SystemConfigs.IsAdDisplay ){
				yield break;
			}
		
			//  課金で広告なしにできる
			if( NoADParam.HasNoAD() ){
				yield break;
			}

			//  全話無料キャンペーンなり後は２章以降にランダムで挿入
			int parcent = SystemConfigs.AdRate;
			// Range(0, 100) on ints yields 0 to 99. With AdRate 30, values 0 to 29 pass, giving a
			// 30% chance.
			bool is_check = (UnityEngine.Random.Range(0, 100) < parcent);
			if(!is_check) {
				yield break;
			}

			if( _chapterData.order > 1 ){
				// モーダル起動
				bool bOk = false;
				// Waits for the OK press, shows the ad, then waits until the check modal has
				// closed.
				Common.Modal.Object modal = ModalManager.OpenAdCheckModal(() => { bOk = true; });

				// ユーザーが「OK」するまで待つ
				yield return new WaitWhile( () => { return !bOk; } );

				//　Adv
				yield return Ad.Placement.FacebookManager.Show();

				yield return new WaitWhile( () => { return modal.IsOpen; } );
			}
		}

		/// <summary>
		/// Waits for the thumbnail callback before turning the ADV loading screen on. The texture
		/// may still be null, and AdvOn is called without meta data too.
		/// </summary>
		private IEnumerator LoadingAdvOn()
		{
			Texture2D tex = null;

			if (_bookMetaData != null)
			{
				bool bFinished = false;

				GeneralImage.Manager.Load(_bookMetaData.thumbnail, (_tex) => {
					bFinished = true;
					tex = _tex;
				}, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, true);

				yield return new WaitWhile(() => { return !bFinished; });
			}

			Common.Loading.Manager.AdvOn( tex );
		}

		// チャプター再開処理
		private IEnumerator ProcessResumeChapter()
		{
			//　前章シリーズ(前の巻読んでいるか確認)
			bool is_check = true;
			// Resume sends no open or start request; it only checks the script data, loads and
			// changes scene.
			if (is_check && !_chapterData.IsExistScriptChapterData()) {
				yield break;
			}

			//　ここからローディング
			yield return LoadingAdvOn();

			SceneHome.ToAdvScene(_bookData.id, _chapterData.id, _chapterMetaData.chapter_version, _chapterData.code);

			RegistMyBookshelf();

			_chapterData.status = 1;
		}

		/// <summary>
		/// 最初から再開.
		/// </summary>
		private IEnumerator ProcessRestartBook()
		{
			//　ここからローディング
			yield return LoadingAdvOn();

			// The restart request is started without waiting for its result. The local ADV data
			// for the book is then cleared.
			Home.Book.Manager.Instance.RequestRestartBook(_bookData.id, null);
			SceneAdv.ClearBookData(_bookData.id);

			// Replaces the book with its reset copy, then takes its current chapter and that
			// chapter's meta.
			_bookData = Network.InGamePollingManager.HomeDataChache.GetBook( _bookData.id ).ResetAllChapter();
			_chapterData = _bookData.GetCurrentChapter();
			_chapterMetaData = Network.InGamePollingManager.BookMetaChache.GetChapter(_chapterData.id);

			//マスターを問い合わせて鍵本は課金すべき
			foreach (Network.Api.InfoGetHomeData.Chapter chapter in _bookData.chapter)
			{
				// Key chapters are marked unpaid so they must be bought again. Chapters without
				// meta are skipped, and other chapters keep their flags.
				Network.Api.InfoGetMetaData.Chapter metaChap = Network.InGamePollingManager.BookMetaChache.GetChapter(chapter.id);
				if (metaChap == null)
				{
					continue;
				}
				if (metaChap.IsKey())
				{
					chapter.paid_flag = 0;
				}
			}

			yield return Home.Book.Manager.Instance.RequestStartChapter(_chapterData.id, null);
			SceneHome.ToAdvScene(_bookData.id, _chapterData.id, _chapterMetaData.chapter_version, _chapterData.code);

			RegistMyBookshelf();

			// Marks the first chapter as started once the scene change has been issued.
			_bookData.chapter[0].status = 1;
		}

		private IEnumerator ProcessReloadChapter()
		{
			// Opens a confirmation modal. On OK, the chapter's ADV data is cleared, the chapter is
			// reset in the cache and the modal is rebuilt as a play layout.
			Common.Modal.Object modal = ModalManager.OpenReloadRestartCheckModal(_chapterData.order, () => {
					//--- 再燃焼 ---
					SceneAdv.ClearChapterData(_chapterData.id);
					_bookData = Network.InGamePollingManager.HomeDataChache.GetBook(_bookData.id).ResetChapter(_chapterData.id);

					//一度リセットを飛ばして再生成
					_chapterData = _bookData.GetCurrentChapter();
					_chapterMetaData = Network.InGamePollingManager.BookMetaChache.GetChapter(_chapterData.id);

					_bookData = Network.InGamePollingManager.HomeDataChache.GetBook(_bookData.id);
					_chapterData = _bookData.GetCurrentChapter();

					// SetupFromBookId reassigns every field and picks a layout. SetupPlayModal
					// then forces the play variant for the reset chapter.
					SetupFromBookId(_bookData.id);
					SetupPlayModal(_bookData.id, _chapterData.id);
			});

			// The coroutine ends only after the confirmation modal closes, whichever button was
			// pressed.
			yield return new WaitWhile(() => { return modal.IsOpen; });
		}

		/// <summary> 前の章を読んでいない時の警告 </summary>
		private IEnumerator PrevBookWarningModalEnter()
		{
			// 前章情報を取得する
			Network.Api.InfoGetHomeData.Book prev_book = Network.InGamePollingManager.HomeDataChache.GetBook(_bookMetaData.previous_book_id );
			// Uses the previous book's current chapter order for the message, or 0 when it has
			// none.
			Network.Api.InfoGetMetaData.Book prev_book_meta = Network.InGamePollingManager.BookMetaChache.GetBook(_bookMetaData.previous_book_id);
			Network.Api.InfoGetHomeData.Chapter chapter = prev_book.GetCurrentChapter();
			string book_name = prev_book_meta.name;
			int chap_order = 0;
			if (chapter != null) {
				chap_order = chapter.order;
			}

			//　モーダル起動
			bool is_cancel = false;
			// OK clears is_cancel and NO sets it. The value is read only after the modal closes.
			Common.Modal.Object modal = ModalManager.OpenPrevBookModal( book_name, chap_order,
				() => { is_cancel = false; },	//　OKボタンコールバック
				() => { is_cancel = true; }		//　　NOボタンコールバック
			);

			// モーダルが閉じるまで待つ
			yield return new WaitWhile( () => { return modal.IsOpen; } );

			//　ローカルセーブ
			Home.SaveData.Book.Manager.SetOpenPrevWarning(_bookData.id, true);
			// The warning flag is saved whichever button was pressed, so the warning appears only
			// once per book.
			Home.SaveData.Book.Manager.Save();
			
			// On OK, the modal switches to the previous book through SetupFromBookId.
			if( is_cancel ){
				yield break;
			}
		
			// モーダルの情報を切り替える
			SetupFromBookId(_bookMetaData.previous_book_id);
		}

		/// <summary>
		/// リスタートモーダルの表示.
		/// </summary>
		private IEnumerator RestartModalEnter()
		{
			// リスタートモーダル取得
			RestartModal modal = ModalManager.GetRestartModal();

			// モーダルの準備ができるまで待つ
			yield return new WaitWhile( () => { return !modal.IsReady(); });

			// 各種ボタンのコールバック設定
			modal.SetChapterRestartFinishedListener(() => {
				// After a chapter restart, the book is re-read from the cache and the modal is
				// rebuilt as a play layout.
				_bookData = Network.InGamePollingManager.HomeDataChache.GetBook( _bookData.id );
				_chapterData = _bookData.GetCurrentChapter();

				SetupFromBookId(_bookData.id);
				SetupPlayModal(_bookData.id, _chapterData.id);
			});
			modal.SetBookRestartFinishedListener(() => {
				// A book restart is handled the same way as a chapter restart.
				_bookData = Network.InGamePollingManager.HomeDataChache.GetBook( _bookData.id );
				_chapterData = _bookData.GetCurrentChapter();

				SetupFromBookId(_bookData.id);
				SetupPlayModal(_bookData.id, _chapterData.id);
			});
			// Reverses the pressed restart button only once the restart modal's exit has finished.
			modal.SetExitFinishedListener(() => {
				// リスタートモーダルの閉じるアニメーションの終了時に呼ばれて欲しいのでコールバック指定する
				PushedBtnReverseAnimation(mRestartBtnOn);
			});

			// 情報をセットして
			modal.SetupRestartModal(_bookData.id);

			// 呼び出し
			yield return modal.In();
		}

		/// <summary>
		/// Configures the shortage modal with the missing count, outside ADV, then waits until it
		/// is ready and shows it.
		/// </summary>
		private IEnumerator ShopModalEnter(ShopType type, int short_cnt)
		{
			Shop.ShopItemShortage modal = ModalManager.GetItemShortageModal();

			modal.Settings = new ShopItemShortage.Option()
			{
				isAdv = false,		//　現在ADVかどうか
				shopType = type,	//　不足するの鍵orダイヤ
				needCount = short_cnt,	//　不足する個数
			};

			if (type == ShopType.Key)
			{
				// For keys, closing the shortage modal reverses the key button's pressed visual.
				modal.OnFinish = () =>
				{
					PushedBtnReverseAnimation(mPlayKeyBtnOn);
				};
			}
			else if (type == ShopType.Diamond) {
				// For diamonds, the free-shop entry is forwarded to _openShopEvent with the FREE
				// tab, if one is set.
				modal.OnEnterFreeShop = () => {

					if (_openShopEvent != null)
					{
						_openShopEvent(Shop.ShopMain.eTabType.FREE);
					}
				};

				modal.OnFinish = () => {
					PushedBtnReverseAnimation(mPlayDiamondBtnOn);
				};
			}

			// モーダルの準備ができるまで待つ
			yield return new WaitWhile( () => { return !modal.IsReady(); });

			// 呼び出し
			yield return modal.In();
		}
		#endregion


		#region
		/// <summary>
		/// Starts the play flow and the press animation in the same frame. ProcessPlayChapter
		/// reverses the animation if it stops at the warning.
		/// </summary>
		private void OnClickPlayButton(){
			// チャプター開始処理を行う
			StartCoroutine( ProcessPlayChapter() );

			//ボタン効果を発動
			PushedBtnAnimation(mPlayBtnOn);
		}

		private void OnClickPlayKeyButton(){
			//-- 鍵不足モーダル呼び出し ----//
			long shortKey = GetShortKeyCount();

			// A shortfall opens the key shop with the missing count cast to int; otherwise the
			// chapter starts.
			if (shortKey > 0)
			{
				StartCoroutine( ShopModalEnter(ShopType.Key, (int)shortKey) );
			}
			else {
				// チャプター開始処理を行う
				StartCoroutine( ProcessPlayChapter() );
			}

			//ボタン効果を発動
			PushedBtnAnimation(mPlayKeyBtnOn);
		}

		private void OnClickPlayDiamondButton(){
			//-- ダイヤ不足モーダル呼び出し ----//
			long shortDia = GetShortDiaCount();

			// A diamond shortfall is ignored for an already paid chapter, which plays directly.
			if (shortDia > 0 && !_chapterData.IsPaid()) {
				StartCoroutine( ShopModalEnter( ShopType.Diamond, (int)shortDia ) );
			}
			else {
				// チャプター開始処理を行う
				StartCoroutine( ProcessPlayChapter() );
			}

			//ボタン効果を発動
			PushedBtnAnimation(mPlayDiamondBtnOn);
		}

		/// <summary>
		/// A chapter_version mismatch with the saved data goes through the reload prompt; a match
		/// resumes directly.
		/// </summary>
		private void OnClickResumeButton(){
			//マスターのバージョンチェック
			if (!Home.SaveData.Book.Manager.IsMatchVersion(_bookData.id, _chapterData.id, _chapterMetaData.chapter_version)) {
				StartCoroutine( ProcessReloadChapter() );
			}
			else {
				//リロードしないでそのまま再開。
				// チャプター再開処理を行う
				StartCoroutine( ProcessResumeChapter() );
			}
		}

		/// <summary>
		/// Restart-from-start goes straight into ProcessRestartBook, with no confirmation here.
		/// </summary>
		private void OnClickRestartBookButton(){
			// 本の始めからやり直し処理を行う
			StartCoroutine( ProcessRestartBook() );

			//ボタンの効果を発動
			PushedBtnAnimation(mRestartBookBtnOn);
		}

		/// <summary>
		/// The press visual is reversed through OnExitEvent when the trophy modal closes.
		/// </summary>
		private void OnClickTrophyButton(){
			PushedBtnAnimation(mTrophyBtnOn);

			// 書籍情報からモーダル起動
			TrophyModal modal = ModalManager.GetTrophyModal();

			//　モーダル閉時のエフェクト用にコールバックを挟み込む
			System.Action handlerModalCloseEvent = () => {
				PushedBtnReverseAnimation(mTrophyBtnOn);
			};

			modal.OnExitEvent = handlerModalCloseEvent;
			modal.BookId = _bookData.id;
			// Passes the order of the chapter the player is about to play.
			modal.ChapterOrder = _chapterData.order;		//　現在ADVに行こうとしているチャプター

			StartCoroutine(modal.In());
		}

		/// <summary>
		/// The toggle value after the click decides the action. true sends an add request and
		/// updates the local flag and cache; false sends a delete request and removes the book. The
		/// update hook fires in both cases.
		/// </summary>
		private void OnClickFavoriteButton(){
			//--- 本棚登録 start ---//
			bool toggleState = mFavoriteToggle.value;
			if (toggleState)
			{
				int bookID = _bookData.id;
				Home.Favorite.Manager.RequestSetBookshelf(bookID);
				_bookData.my_bookshelf = 1;
				//ローカルの本棚にも登録する
				Network.InGamePollingManager.HomeDataChache.book_list.AppendMyBookshelf(bookID);

				if (_myBookshelfUpdateEvent != null)
				{
					_myBookshelfUpdateEvent();
				}
			}
			else
			{
				int bookID = _bookData.id;
				Home.Favorite.Manager.RequestDeleteBookshelf(bookID);
				_bookData.my_bookshelf = 0;
				//ローカルの本棚にも反映
				Network.InGamePollingManager.HomeDataChache.book_list.RemoveMyBookshelf(bookID);

				if (_myBookshelfUpdateEvent != null) 
				{
					_myBookshelfUpdateEvent();
				}
			}
			//--- 本棚登録  end ---//
		}
		
		/// <summary>
		/// Opens the restart modal, whose exit listener reverses this press animation.
		/// </summary>
		private void OnClickRestartButton(){
			StartCoroutine( RestartModalEnter() );

			PushedBtnAnimation(mRestartBtnOn);
		}

		/// <summary>
		/// Closes this modal through Out.
		/// </summary>
		private void OnClickFadeButton()
		{
			//閉じる
			StartCoroutine( Out() );
		}
		#endregion
	}
}
