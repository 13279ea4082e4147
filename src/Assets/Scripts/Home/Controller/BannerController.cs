/*
 * Drives one banner widget. A button click raises OnClickEvent and releases the home drag scroll.
 * LoadTexture fetches an image through GeneralImage.Manager into the texture. Presses and drags
 * call an injected timer-reset action, and while the press flag is set Update calls that action
 * every frame, so the timer it resets cannot run out during a hold. The flag is cleared only by
 * OnDragEnd or a click.
 */
using UnityEngine;

using GeneralImage;

namespace Home.Controller
{
    /// <summary>
    /// バナー加工クラス
    /// </summary>
    public class BannerController : UIBase
    {
        /// <summary>
        /// ボタン
        /// </summary>
        [SerializeField, ObjectSet("Button_Banner")]
        private UIButton mButton = null;

        /// <summary>
        /// テキスチャ
        /// </summary>
        [SerializeField, ObjectSet("Button_Banner")]
        private UITexture mTexture = null;

        [SerializeField, ObjectSet("Button_Banner")]
        private UIWidget mWidget = null;

        /// <summary>
        /// クリックイベント
        /// </summary>
        private event System.Action _onClickEvent;

        /// <summary>
        /// クリックイベント
        /// </summary>
        public event System.Action OnClickEvent
        {
            add
            {
                _onClickEvent += value;
            }
            remove
            {
                _onClickEvent -= value;
            }
        }

        private bool mIsPressed = false;
        /// <summary>
        /// Injected through InitTimer; while it is null, touches reset nothing.
        /// </summary>
        private System.Action _initTimer = null;

        /// <summary>
        /// テクスチャを取得したか
        /// </summary>
        private bool _loadedTexure = false;

        public bool LoadedTexture
        {
            get { return _loadedTexure; }
        }

        public int Width
        {
            get
            {
                // Returns 0 before the texture is bound, so callers reading Width get no size
                // rather than an exception.
                if (mTexture == null)
                {
                    return 0;
                }

                return mTexture.width;
            }
        }

        public System.Action InitTimer
        {
            set { _initTimer = value; }
        }

        private void Start()
        {
            SetButtonListener(mButton, OnClick_Banner);
        }

        private void Update()
        {
            if (mIsPressed)
            {
                if(_initTimer != null)
                {
                    _initTimer();
                }
            }
        }

        protected override void OnDestroy()
        {
            _initTimer = null;
            _onClickEvent = null;

            base.OnDestroy();
        }


        /// <summary>
        /// NGUI calls this with true on touch down and false on release. Both cases reset the
        /// timer, but release does not clear mIsPressed.
        /// </summary>
        private void OnPress(bool pressed)
        {
            if (pressed)
            {
                // ドラッグ中にし機能を封印する
                if (HomeDragScroll.Instance != null)
                {
                    HomeDragScroll.Instance.SetDragScrollPress(false);
                }

                mIsPressed = true;
            }

            if (_initTimer != null)
            {
                _initTimer();
            }
        }

        /// <summary>
        /// Every drag step resets the timer too, so it stays at zero for the whole swipe.
        /// </summary>
        private void OnDrag(Vector2 delta)
        {
            if (_initTimer != null)
            {
                _initTimer();
            }
        }

        public void OnDragEnd()
        {
            if (HomeDragScroll.Instance != null)
            {
                HomeDragScroll.Instance.ReleaseDragScroll();
            }

            mIsPressed = false;
        }

        /// <summary>
        /// テクスチャの大きさ調整
        /// </summary>
        /// <param name="width"></param>
        public void SetTextureWidth(float width)
        {
            // The width is rounded to whole pixels, so 750.6 becomes 751, and Width later reads
            // this rounded value back.
            mTexture.width = Mathf.RoundToInt(width);
        }

        /// <summary>
        /// 画像の読み込み
        /// </summary>
        public void LoadTexture(string img_url)
        {
            GeneralImage.Manager.Load(img_url, (tex) =>
            {
                // LoadedTexture becomes true whenever this callback runs, whatever tex holds.
                _loadedTexure = true;

                // 画像を貼り付け
                mTexture.mainTexture = tex;
            });
        }

        /// <summary>
        /// モーダル用バナークリック時のコールバック
        /// </summary>
        private void OnClick_Banner()
        {
            // Listeners run first; then the drag scroll is released and the press flag is cleared,
            // which stops the per-frame timer resets in Update.
            if (_onClickEvent != null)
            {
                _onClickEvent();
            }

            if (HomeDragScroll.Instance != null)
            {
                HomeDragScroll.Instance.ReleaseDragScroll();
            }

            mIsPressed = false;
        }
    }
}
