/*
 * Drives one book tile on the home screen: title text, thumbnail, badge objects and a button.
 * Initialize points the tile's CustomUIDragScrollView at the horizontal and vertical scroll views
 * of the enclosing PanelController and registers the button; until it runs, clicks have no
 * listener. A click runs the single callback set by RegistOnClickEvent and then releases the home
 * drag scroll. Every setter returns quietly when its target object is not bound.
 */
using System;
using UnityEngine;

using GeneralImage;

namespace Home.Controller
{
    /// <summary>
    /// 本加工クラス
    /// </summary>
    public class BookController : UIBase
    {
        /// <summary>
        /// タイトル
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/Label_BookTitle")]
        private UILabel mTitleLbl = null;

        /// <summary>
        /// 親オブジェクト
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book")]
        private GameObject mBook = null;

        /// <summary>
        /// ボタン
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book")]
        private UIButton mBookBtn = null;

        /// <summary>
        /// テクスチャ
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/Texture_BookThumbnail")]
        private UITexture mBookTexture = null;

        /// <summary>
        /// 完結済み
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/BookBatch_Complete")]
        private GameObject mCompleteBatchObj = null;

        [SerializeField, ObjectSet("set/Button_Book/BookBatch_Complete/Label_Complete")]
        private UILabel mCompleteBatchLbl = null;

        /// <summary>
        /// 公開前
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/BookBatch_ComingSoon")]
        private GameObject mComingSoonBatchObj = null;

        [SerializeField, ObjectSet("set/Button_Book/BookBatch_ComingSoon/Label_ComingSoon")]
        private UILabel mComingSoonBatchLbl = null;

        /// <summary>
        /// 先行
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/BookBatch_Boost")]
        private GameObject mBoostBatchObj = null;

        [SerializeField, ObjectSet("set/Button_Book/BookBatch_Boost/Label_Boost")]
        private UILabel mBoostBatchLbl = null;

        /// <summary>
        /// ダイヤ
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/BookBatch_Diamond")]
        private GameObject mDiaBatchObj = null;

        /// <summary>
        /// PR
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/BookBatch_PR")]
        private GameObject mPrBatchObj = null;

        [SerializeField, ObjectSet("set/Button_Book/BookBatch_PR/Label_PR")]
        private UILabel mPrBatchLbl = null;

        /// <summary>
        /// NEW
        /// </summary>
        [SerializeField, ObjectSet("set/Button_Book/BookBatch_New")]
        private GameObject mNewBatchObj = null;

        [SerializeField, ObjectSet("set/Button_Book/BookBatch_New/Label_New")]
        private UILabel mNewBatchLbl = null;

        /// <summary>
        /// Cached by Initialize from mBook, which is also where its two scroll views are assigned.
        /// </summary>
        private CustomUIDragScrollView dragScrollView;

        /// <summary>
        /// スタートしたか
        /// </summary>
        private bool _started = false;

        /// <summary>
        /// スタートしたか
        /// </summary>
        public bool Started
        {
            get { return _started; }
        }

        /// <summary>
        /// 本がタッチされた時の処理
        /// </summary>
        public Action _onClickEvent = null;

        private void Awake()
        {
            _started = false;
            _onClickEvent = null;
        }

        private void Start()
        {
            // This flag alone backs IsReady, so the tile reports ready once Start has run, even if
            // Initialize has not.
            _started = true;
        }

        protected override void OnDestroy()
        {
            // The callback is dropped on destroy, so the tile keeps no reference to its owner's
            // handler.
            _onClickEvent = null;

            base.OnDestroy();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Initialize expects a CustomUIDragScrollView on mBook.
            dragScrollView = mBook.GetComponent<CustomUIDragScrollView>();

            //設定する
            PanelController p = GetComponentInParent<PanelController>();

            if(p != null)
            {
                // Horizontal drags go to the first UIScrollView under the panel and vertical drags
                // to the panel's ParentScrollView. Outside a PanelController, neither is assigned.
                dragScrollView.HorizontalScrollView = p.GetComponentInChildren<UIScrollView>();
                dragScrollView.VerticalScrollView = p.ParentScrollView;
            }

            //ボタンを登録
            SetButtonListener(mBookBtn, IconButtonEvent);
        }

        /// <summary>
        /// 準備が完了しているか
        /// </summary>
        public bool IsReady()
        {
            // Checks only the Start flag; it does not wait for Initialize or for the thumbnail.
            return _started;
        }

        /// <summary>
        /// タイトルテキストを設定
        /// </summary>
        /// <param name="title"></param>
        public void SetTitleText(string title)
        {
            if (mTitleLbl == null)
            {
                return;
            }

            mTitleLbl.text = title;
        }

        /// <summary>
        /// NEWアイコンのアクティブ状態を設定
        /// </summary>
        /// <param name="active"></param>
        public void SetNewIcon(bool active)
        {
            if (mNewBatchObj == null)
            {
                return;
            }

            // Each badge setter toggles one object; nothing here keeps badges mutually exclusive,
            // so callers decide which to show.
            SetActive(mNewBatchObj, active);
        }

        /// <summary>
        /// ダイアモンドアイコンのアクティブ状態を設定
        /// </summary>
        /// <param name="active"></param>
        public void SetDiaIcon(bool active)
        {
            if (mDiaBatchObj == null)
            {
                return;
            }

            SetActive(mDiaBatchObj, active);
        }

        /// <summary>
        /// PRアイコンのアクティブ状態を設定
        /// </summary>
        /// <param name="active"></param>
        public void SetPrIcon(bool active)
        {
            if (mPrBatchObj == null)
            {
                return;
            }

            SetActive(mPrBatchObj, active);
        }

        /// <summary>
        /// ブーストアイコンのアクティブ状態を設定
        /// </summary>
        /// <param name="active"></param>
        public void SetBoostIcon(bool active)
        {
            if (mBoostBatchObj == null)
            {
                return;
            }

            SetActive(mBoostBatchObj, active);
        }

        /// <summary>
        /// つづきものアイコンのアクティブ状態を設定
        /// </summary>
        /// <param name="active"></param>
        public void SetComingSoonIcon(bool active)
        {
            if (mComingSoonBatchObj == null)
            {
                return;
            }

            SetActive(mComingSoonBatchObj, active);
        }

        /// <summary>
        /// かんけつものアイコンのアクティブ状態を設定
        /// </summary>
        /// <param name="active"></param>
        public void SetCompleteIcon(bool active)
        {
            if (mCompleteBatchObj == null)
            {
                return;
            }

            SetActive(mCompleteBatchObj, active);
        }

        /// <summary>
        /// ボタンをグレーアウトする
        /// </summary>
        /// <param name="is_grayout"></param>
        public void SetBookGrayout(bool is_grayout)
        {
            if (mBookBtn == null)
            {
                return;
            }

            // Only true changes the colours, setting all four button states to gray; passing false
            // changes nothing.
            if (is_grayout)
            {
                mBookBtn.defaultColor = Color.gray;
                mBookBtn.disabledColor = Color.gray;
                mBookBtn.pressed = Color.gray;
                mBookBtn.hover = Color.gray;
            }
        }

        /// <summary>
        /// 画像をロード
        /// </summary>
        /// <param name="img_url"></param>
        public void LoadTexture(string img_url)
        {
            if (mBookTexture == null)
            {
                return;
            }

            GeneralImage.Manager.Load(img_url, (tex) =>
            {
                // A null texture is ignored, so the previous thumbnail stays in place.
                if (tex != null)
                {
                    // 画像を貼り付け
                    mBookTexture.mainTexture = tex;
                }
            });
        }

        /// <summary>
        /// 本に登録されたコールバック
        /// </summary>
        /// <param name="ev"></param>
        public void RegistOnClickEvent(Action ev)
        {
            // Replaces any earlier callback instead of adding to it, so only one listener exists
            // at a time.
            _onClickEvent = ev;
        }

        /// <summary>
        /// 本に登録されたコールバックを解除
        /// </summary>
        public void UnregistOnClickEvent()
        {
            _onClickEvent = null;
        }

        /// <summary>
        /// 本モーダル用ボタン
        /// </summary>
        private void IconButtonEvent()
        {
            // With no callback registered, a click still releases the home drag scroll.
            if (_onClickEvent != null)
            {
                _onClickEvent();
            }

            if (HomeDragScroll.Instance != null)
            {
                HomeDragScroll.Instance.ReleaseDragScroll();
            }
        }
    }
}
