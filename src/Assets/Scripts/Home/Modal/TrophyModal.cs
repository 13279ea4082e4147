/*
 * Shows a modal that lists one book's trophies grouped by chapter and shows details for a chosen
 * trophy. `_In` waits until the modal is ready, resets the labels, and builds one
 * `TrophyChapterNumber` row for each chapter that has trophies inside a `UITable`. It then reveals
 * the root, plays the entry tweens and scrolls the list to the row of the chapter the previous
 * screen was on. `ChangeTrophyInfomation` swaps the default caption for the trophy detail panel
 * and fills it. Tapping the screen cover runs `Out`, which plays the exit tweens and then fires
 * `OnExitEvent` once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Home.Modal
{
    /// <summary>
    /// トロフィー確認モーダルのコンポーネント
    /// </summary>
    public class TrophyModal : ModalBase
    {
        /// <summary>インスタンス</summary>
        private static TrophyModal _instance = null;
        /// <summary>
        /// Set in Awake to the most recently awakened modal, and set back to null only when that
        /// same modal is destroyed.
        /// </summary>
        public static TrophyModal Instance
        {
            get { return _instance; }
        }

        /// <summary>チャプターの数字部分のプレハブ</summary>
        [SerializeField]
        private GameObject mChapterNumberPrefab = null;

        /// <summary>Modalのルートゲームオブジェクト</summary>
        [SerializeField]
        private GameObject mRoot = null;

        /// <summary>モード格納</summary>
        [SerializeField, ObjectSet("Modal")]
        private GameObject mModalObj = null;

        /// <summary>スクリーンを覆うゲームオブジェクト</summary>
        [SerializeField, ObjectSet("Screen_cover_anime")]
        private GameObject mScreenCoverObj = null;

        /// <summary>タイトルラベル</summary>
        [SerializeField, ObjectSet("Modal/Label_Title")]
        private UILabel mTitleLbl = null;

        /// <summary>トロフィー達成前キャプション</summary>
        [SerializeField, ObjectSet("Modal/Label_FirstMessage")]
        private UILabel mFirstMessageLbl = null;

        [SerializeField, ObjectSet("Modal/Scroll_View")]
        private UIScrollView mScrollView = null;

        [SerializeField, ObjectSet("Modal/Scroll_View/Table_TrophyChapterNumber")]
        private UITable mTable = null;

        /// <summary>画面を覆うオブジェクトについているボタン</summary>
        [SerializeField, ObjectSet("Screen_cover_anime/Screen_cover")]
        private UIButton mFadeButton = null;

        [SerializeField, ObjectSet("Modal/Base_Trophy")]
        private UISprite mBaseTrophySprite = null;

        [SerializeField, ObjectSet("Modal/Base_Trophy/Texture_Trophy")]
        private UITexture mTrophyTexture = null;

        [SerializeField, ObjectSet("Modal/Base_Trophy/Texture_Trophy/Label_Condition")]
        private UILabel mConditionLbl = null;

        [SerializeField, ObjectSet("Modal/Base_Trophy/Texture_Trophy/Label_MessageArea")]
        private UILabel mMessageAreaLbl = null;

        [SerializeField, ObjectSet("Base_Title")]
        private UISprite spriteTitle = null;


        /// <summary>モーダルが持つ部品</summary>
        UITweener[] mTweens = null;

        private List<TrophyChapterNumber> mChapterList = null;

        /// <summary>達成したトロフィーのベースのスプライト部品の名前</summary>
        private readonly string TROPHY_ACHIEVED_BASE_SPRITE = "home_base_trophy";

        /// <summary>未達成のトロフィーのベースのスプライト部品の名前</summary>
        private readonly string TROPHY_NOT_ACHIEVED_BASE_SPRITE = "home_base_trophy_grayout";

        /// <summary>表示しているモーダルのタイトル等のタイトル</summary>

        Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

        /// <summary>閉じたときに飛ばす画面遷移コールバック</summary>
        public System.Action OnExitEvent { private get; set; }

        /// <summary>タイトルに表示する本のID</summary>
        public int BookId { get; set; }

        /// <summary>前の画面のチャプターの番号</summary>
        public int ChapterOrder { get; set; }

        /// <summary>画面名</summary>
        protected override string ViewName
        {
            get { return "トロフィー確認モーダル"; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Awake()
        {
            // Each Awake overwrites this, so if two modals exist the one awakened last is the one
            // returned.
            _instance = this;
            isStarted = false;

            mChapterList = new List<TrophyChapterNumber>();

            // 部品取得
            mTweens = GetComponentsInChildren<UITweener>(true);

            // The root stays hidden until `_In` has built the chapter rows, so the list is not
            // seen while it is being filled.
            BehaviourBase.SetActive(mRoot, false);

            // The fixer is bound to the title label and sprite here, before `SetTitle` calls `Fix`
            // on it.
            fixer.Init(mTitleLbl, spriteTitle);
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        private void Start()
        {
            isStarted = true;
        }

        /// <summary>
        /// アンロード時
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // インスタンス解放
            if (_instance == this)
            {
                // The reference is cleared only if it still points here, so destroying an older
                // modal does not null out a newer one.
                _instance = null;
            }
        }

        /// <summary>
        /// 表示ロジック開始
        /// </summary>
        protected override IEnumerator _In()
        {
            // Polls `IsReady` once per frame and continues only when it returns true.
            yield return new WaitWhile(() => { return IsReady() == false; });

            // 初期化
            mTitleLbl.text = string.Empty;
            mConditionLbl.text = string.Empty;
            mMessageAreaLbl.text = string.Empty;
            // This default caption stays until a trophy is first chosen, when
            // `SetTrophyInfomationIcon` hides it.
            mFirstMessageLbl.text = Network.Messages.GetServerMessage(Network.ServerMessageType.TrophyDefault);

            // フェードボタンを押したとき
            UIBase.SetButtonListener(mFadeButton, OnClick_Fade, false);
            UIBase.SetButtonSE(mFadeButton, 0);
            SetTitle(BookId);

            // 一覧の中で前の画面のチャプターが何番目か（トロフィーのないチャプターは一覧に出ない）
            int listNo = 1;
            // When the cache is null no rows are built and `listNo` stays 1, and
            // `MoveTargetTrophyPosition` then returns because the list is empty.
            if (Network.InGamePollingManager.HomeDataChache != null)
            {
                var allTrophies = Network.InGamePollingManager.HomeDataChache.GetTrophyDictionaryFromChapter(BookId);

                foreach (var chapterNo in allTrophies.Keys)
                {
                    // Empty chapters are skipped before they are counted, so they never shift
                    // `listNo`. For example, with keys 1 to 4, chapter 2 empty and `ChapterOrder`
                    // 4, `listNo` ends as 1 + 1 (chapter 1) + 1 (chapter 3) = 3.
                    if (allTrophies[chapterNo].Length <= 0) continue;
                    if (chapterNo < ChapterOrder) listNo++;

                    TrophyChapterNumber chapterObj =
                        BehaviourBase.Instantiate<TrophyChapterNumber>(
                        mChapterNumberPrefab,
                        this.transform
                       );

                    mChapterList.Add(chapterObj);
                    // With `worldPositionStays` set to false, the row keeps its local layout
                    // values under the table instead of keeping its world placement.
                    chapterObj.transform.SetParent(mTable.transform, false);

                    // サイズ等に変更が合った場合の通知
                    NGUITools.MarkParentAsChanged(chapterObj.gameObject);

                    chapterObj.Initialize(allTrophies[chapterNo]);
                    chapterObj.SetChapterNo(chapterNo);
                    // The table is repositioned after each row is added, so every new row is laid
                    // out below the ones before it.
                    mTable.Reposition();
                }
            }

            // モーダルを出現
            BehaviourBase.SetActive(mRoot, true);
            Sound.Manager.PlayModalSE();

            // パーツの再生完了待ち
            if (mTweens != null) yield return PlayTweensAndWait(mTweens, 1);

            // The table is repositioned again after the tweens finish, because the scroll offset
            // below is summed from the rows' heights.
            mTable.Reposition();

            // The scroll position uses the row index (`listNo`), not the chapter number, because
            // chapters without trophies have no row.
            MoveTargetTrophyPosition(listNo);
        }

        /// <summary>
        /// 退場ロジック開始
        /// </summary>
        protected override IEnumerator _Out()
        {
            Sound.Manager.PlayModalSE();

            // パーツの再生完了待ち
            if (mTweens != null) yield return PlayTweensAndWait(mTweens, 2);

            // 指定されているOnExit呼び出し
            if (OnExitEvent != null)
            {
                // The callback is cleared after it runs, so a second exit does not fire it again.
                OnExitEvent();
                OnExitEvent = null;
            }
        }

        /// <summary>
        /// 本のタイトルを指定された文字列に更新
        /// </summary>
        /// <param name="book_id">表示する本のID</param>
        private void SetTitle(int book_id)
        {
            // The title stays empty, as reset in `_In`, if the label, the book cache or the book
            // entry is missing.
            if (mTitleLbl == null)
            {
                return;
            }

            if(Network.InGamePollingManager.BookMetaChache==null)
            {
                return;
            }

            var book_data = Network.InGamePollingManager.BookMetaChache.GetBook(book_id);

            if (book_data != null)
            {
                mTitleLbl.text = book_data.name;
                // The fixer is called only after the title text has really changed.
                fixer.Fix();
            }
        }

        /// <summary>
        /// トロフィー条件とメッセージを設定
        /// </summary>
        /// <param name="title">トロフィー条件</param>
        /// <param name="message">トロフィー説明文</param>
        private void SetTrophyInfomation(string title, string message)
        {
            if (mConditionLbl != null)
            {
                mConditionLbl.text = title;
            }

            if (mMessageAreaLbl != null)
            {
                mMessageAreaLbl.text = message;
            }
        }

        /// <summary>
        /// トロフィーの画像を設定
        /// </summary>
        /// <param name="achieved">達成している場合:true、未達成:false</param>
        /// <param name="texture_path">トロフィー画像のパス</param>
        private void SetTrophyInfomationIcon(bool achieved, string texture_path)
        {
            if (mBaseTrophySprite != null)
            {
                // The first time a trophy is chosen, the default caption is hidden and the detail
                // panel is shown. Later calls skip this because the panel is already active.
                if (!mBaseTrophySprite.gameObject.activeSelf)
                {
                    BehaviourBase.SetActive(mFirstMessageLbl, false);
                    BehaviourBase.SetActive(mBaseTrophySprite, true);
                }
            }

            // A value of true selects `home_base_trophy`, and false selects the gray-out variant.
            string base_path = (achieved) ?
                TROPHY_ACHIEVED_BASE_SPRITE :
                TROPHY_NOT_ACHIEVED_BASE_SPRITE;

            mBaseTrophySprite.spriteName = base_path;

            // The texture is assigned only when the loader calls this callback with the loaded
            // image.
            GeneralImage.Manager.Load(texture_path, (Texture2D tex) =>
            {
                mTrophyTexture.mainTexture = tex;
            }, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, false);
        }

        /// <summary>
        /// トロフィーの情報を変更する
        /// </summary>
        /// <param name="achieved">トロフィー達成状態</param>
        /// <param name="title">トロフィー条件</param>
        /// <param name="message">トロフィー説明文</param>
        /// <param name="texture_path">トロフィー画像のパス</param>
        public void ChangeTrophyInfomation(bool achieved, string title, string message, string texture_path)
        {
            SetTrophyInfomationIcon(achieved, texture_path);

            // 未達成の場合、メッセージが空だとキャプションが前のものが残る可能性があるので消す
            if (achieved)
            {
                // Only achieved trophies show their description text.
                SetTrophyInfomation(title, message);
            }
            else
            {
                SetTrophyInfomation(title, string.Empty);
            }
        }

        /// <summary>
        /// 一覧の指定した番目（1から）のチャプターの箇所に移動する
        /// </summary>
        private void MoveTargetTrophyPosition(int chapterNo)
        {
            if (mChapterList == null) return;
            if (mChapterList.Count <= 0) return;
            // Returns if there are fewer rows than the rows above the target. A target of 1 passes
            // and scrolls by zero.
            if (mChapterList.Count < chapterNo - 1) return;

            // Brings the scroll view up to date with the repositioned table before it is moved.
            mScrollView.UpdatePosition();
            mScrollView.UpdateScrollbars();

            // Sums the heights of the rows above the target. For a target of 3, this is the height
            // of row 0 plus the height of row 1.
            float relativeHeight = 0f;
            for (int i = 0; i < chapterNo - 1; i++)
            {
                relativeHeight += mChapterList[i].GetTableHeight();
            }

            Vector3 move = Vector3.zero;
            move.y = relativeHeight;
            // A positive y offset moves the content up by that height, which brings the target row
            // to the top of the view.
            mScrollView.MoveRelative(move);
            // Clamps the content so a target near the end does not scroll past the list's bounds.
            mScrollView.RestrictWithinBounds(true);
        }

        #region ボタンロジック
        /// <summary>
        /// 画面の暗くする部分を押したとき
        /// </summary>
        private void OnClick_Fade()
        {
            // Starts the exit sequence in a coroutine, which runs the tweens and then the exit
            // callback.
            StartCoroutine(Out());
        }
        #endregion
    }
}
