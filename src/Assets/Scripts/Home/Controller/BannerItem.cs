/*
 * Sits beside a BannerController and links it to one banner's data and to the view that owns the
 * carousel. Awake grabs the controller, Start gives it this item's timer-reset method and
 * subscribes to its click, and OnDestroy unsubscribes. SetupBannerInfo stores the banner, looks up
 * its image URL and starts the load. A click then forwards the stored banner to OnClickBanner.
 */
using System;
using UnityEngine;

namespace Home.Controller
{
    /// <summary>
    /// バナー枠クラス
    /// </summary>
    [RequireComponent(typeof(BannerController))]
    public class BannerItem : BehaviourBase
    {
        /// <summary>
        /// バナー操作
        /// </summary>
        private BannerController mBannerCtrl;

        /// <summary>
        /// Receives the banner data when the banner is clicked; the view that creates this item
        /// sets it.
        /// </summary>
        private System.Action<Network.Api.InfoGetHomeData.Banner> _onClickBanner = null;
        private Network.Api.InfoGetHomeData.Banner _bannerData = null;

        /// <summary>
        /// リスナー登録
        /// </summary>
        public System.Action<Network.Api.InfoGetHomeData.Banner> OnClickBanner
        {
            get { return _onClickBanner; }
            set { _onClickBanner = value; }
        }

        public Network.Api.InfoGetHomeData.Banner BannerData
        {
            get { return _bannerData; }
        }

        public int Width
        {
            get { return mBannerCtrl.Width; }
        }

        private System.Action _initTimer = null;

        /// <summary>
        /// SetupBannerInfo and FitScreenSizeTexture both use mBannerCtrl, so they depend on Awake
        /// having run first.
        /// </summary>
        private void Awake()
        {
            // 操作担当をセット
            this.mBannerCtrl = this.GetComponent<BannerController>();

            // 取得してなければ除外
            _bannerData = null;
        }

        /// <summary>
        /// The controller is given ActionInitTimer, which reads _initTimer on each call, so
        /// SetInitTimer works whether it is called before or after Start.
        /// </summary>
        private void Start()
        {
            // タイマー初期化する
            if (this.mBannerCtrl != null)
            {
                // バナーにタイマー初期化アクションを登録
                this.mBannerCtrl.InitTimer = this.ActionInitTimer;

                // クリック時の処理を登録
                this.mBannerCtrl.OnClickEvent += BannerClick_Callback;
            }
        }

        private void Update()
        {
        }

        protected override void OnDestroy()
        {
            _initTimer = null;

            // クリック処理を削除
            if (this.mBannerCtrl != null)
            {
                mBannerCtrl.OnClickEvent -= BannerClick_Callback;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// スクリーンサイズに合わせて画像を撮る
        /// </summary>
        public void FitScreenSizeTexture()
        {
            // スクリーンサイズに合わせて画像を広げる
            float width = UI.Root.Current.GetActualScreenSize().x;
            // Stretches the banner to the actual screen width; the controller rounds the value to
            // whole pixels.
            mBannerCtrl.SetTextureWidth(width);
        }

        /// <summary>
        /// バナー情報を設定
        /// </summary>
        /// <param name="banner"></param>
        public void SetupBannerInfo(Network.Api.InfoGetHomeData.Banner banner)
        {
            _bannerData = banner;

            string img_url = string.Empty;
            // Without book_list the URL stays empty, and the load is still requested with it.
            if (Network.InGamePollingManager.HomeDataChache.book_list != null)
            {
                img_url = Network.InGamePollingManager.HomeDataChache.book_list.GetBannerImageUrl(banner.id);
            }

            mBannerCtrl.LoadTexture(img_url);
        }

        /// <summary>
        /// アクションを渡してタイマー初期化         
        /// </summary>
        /// <param name="action"></param>
        public void SetInitTimer(System.Action action)
        {
            _initTimer = action;
        }

        /// <summary>
        /// タイマー初期化を実際にやるメソッド
        /// </summary>
        private void ActionInitTimer()
        {
            if (_initTimer != null)
            {
                _initTimer();
            }
        }

        /// <summary>
        /// バナークリック時のコールバック
        /// </summary>
        private void BannerClick_Callback()
        {
            // The data passed is whatever SetupBannerInfo stored last, or null if it was never
            // called, since Awake clears it.
            if (_onClickBanner != null)
            {
                _onClickBanner(_bannerData);
            }
        }
    }
}
