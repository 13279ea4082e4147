/*
 * Shows the official-notice modal, with buttons linking to the game's social accounts and official
 * site. Awake registers the instance in a static field, hides the root panel and gathers every
 * tween under it. _In waits for readiness, fills the localized labels, wires the buttons and hides
 * social buttons whose URL is empty in InGamePollingManager.HomeDataChache. It then re-lays out
 * the grid and plays the in-tweens. Each link button runs a short coroutine that shows its pressed
 * state, opens the URL, waits one second and restores the button. Tapping the screen cover runs
 * Out, and _Out plays the closing tweens.
 */
using System.Collections;
using UnityEngine;
using Network;

namespace Home.Modal {

    public class OfficialNoticeModal : ModalBase {
        //外部参照
        [SerializeField, ObjectSet("set")]
        private UIPanel mRootPanel;

        [SerializeField, ObjectSet("Modal")]
        private GameObject mModalObj;

        [SerializeField, ObjectSetAttribute("Modal/Label_Title")]
        private UILabel mTitleLbl;

        [SerializeField, ObjectSetAttribute("Modal/Image")]
        private UITexture mTexture = null;

        [SerializeField, ObjectSet("Modal/Label_Text")]
        private UILabel mTextLbl;

        [SerializeField, ObjectSet("Modal/Grid")]
        private UIGrid mGrid;

        [SerializeField, ObjectSetAttribute("Base_Title")]
        private UISprite spriteTitle; //タイトルオブジェクト

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Facebook")]
        private UIButton mFacebookBtn;

        [SerializeField,ObjectSetAttribute("Modal/Grid/Button_Facebook/base_on/Label_Facebook_on") ]
        private UILabel mFacebookBtnOnLbl;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Facebook/base_off/Label_Facebook_off")]
        private UILabel mFacebookBtnOffLbl;

        [SerializeField, ObjectSet("Modal/Grid/Button_Facebook/base_on")]
        private GameObject mFacebookBtnOnObj;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Twitter") ]
        private UIButton mTwitterBtn;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Twitter/base_on/Label_Twitter_on")]
        private UILabel mTwitterBtnOnLbl;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Twitter/base_off/Label_Twitter_off")]
        private UILabel mTwitterBtnOffLbl;

        [SerializeField, ObjectSet("Modal/Grid/Button_Twitter/base_on")]
        private GameObject mTwitterBtnOnObj;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Instagram")]
        private UIButton mInstagramBtn;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Instagram/base_on/Label_Instagram_on")]
        private UILabel mInstagramBtnOnLbl;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_Instagram/base_off/Label_Instagram_off")]
        private UILabel mInstagramBtnOffLbl;

        [SerializeField, ObjectSet("Modal/Grid/Button_Instagram/base_on")]
        private GameObject mInstagramBtnOnObj;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_OfficialSite")]
        private UIButton mOfficialSiteBtn;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_OfficialSite/base_on/Label_OfficialSite_on")]
        private UILabel mOfficialSiteBtnOnLbl;

        [SerializeField, ObjectSetAttribute("Modal/Grid/Button_OfficialSite/base_off/Label_OfficialSite_off")]
        private UILabel mOfficialSiteBtnOffLbl;

        [SerializeField, ObjectSet("Modal/Grid/Button_OfficialSite/base_on")]
        private GameObject mOfficialSiteBtnOnObj;

        [SerializeField, ObjectSetAttribute("Screen_cover_anime")]
        private GameObject mScreenCoverObj;

        [SerializeField, ObjectSetAttribute("Screen_cover_anime/Screen_cover")]
        private UIButton mFadeButton;

        //vars
        private UITweener[] mTweens;

        /// <summary>
        /// Points at the most recently awakened notice modal. OnDestroy clears it only if it still
        /// refers to this object, so destroying an older copy never drops a newer one.
        /// </summary>
        private static OfficialNoticeModal _instance = null;

        /// <summary>
        /// Awake binds it to the title label and title sprite. Fix is called in _In after the title
        /// text is assigned, so it works on the localized string.
        /// </summary>
        private Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

        //--------初期化-------------

        public static OfficialNoticeModal Instance {
            get {
                return _instance;
            }
        }

        protected override string ViewName {
            get {
                return "公式からのお知らせモーダル";
            }
        }

        void Awake() {
            //インスタンスの登録
            _instance = this;

            // isStarted stays false from Awake until Start runs.
            this.isStarted = false;
            mTweens = GetComponentsInChildren<UITweener>(true);

            //ルートラベルを出すのはスタートから
            BehaviourBase.SetActive(mRootPanel, false);

            fixer.Init(mTitleLbl, spriteTitle);
        }

        // Use this for initialization
        void Start() {
            this.isStarted = true;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            //ゲームオブジェクトが消えるので、Modalインゲーンスも解除する
            if (_instance == this) {
                _instance = null;
            }
        }

        protected override IEnumerator _In() {
            //Prefab生成直後なので、Start()を待ちます
            yield return new UnityEngine.WaitWhile(() => {
                return !IsReady();
            });

            // The panel hidden in Awake is shown here. The labels below are filled in the same
            // frame, with no yield in between.
            BehaviourBase.SetActive(mRootPanel, true);

            //多言語対応

            //モーダルタイトル
            mTitleLbl.text = SceneHome.GetLocalize("MODAL_TITLE_0308");

            //モーダル本文
            mTextLbl.text = SceneHome.GetLocalize("MODAL_MSG_0308");

            //Facebookボタン表示
            mFacebookBtnOnLbl.text = mFacebookBtnOffLbl.text = SceneHome.GetLocalize("BUT_SNS_FB_0308");

            //Instagramボタン表示
            mInstagramBtnOnLbl.text = mInstagramBtnOffLbl.text = SceneHome.GetLocalize("BUT_SNS_INSTA_0308");

            //Twitterボタン表示
            mTwitterBtnOnLbl.text = mTwitterBtnOffLbl.text = SceneHome.GetLocalize("BUT_SNS_TWITTER_0308");

            //公式ボタン表示
            mOfficialSiteBtnOnLbl.text = mOfficialSiteBtnOffLbl.text = SceneHome.GetLocalize("BUT_SNS_OFFICIAL_0308");


            // Runs only after mTitleLbl has its localized text.
            fixer.Fix();

            // Listeners are attached each time _In runs. The official-site button is always wired
            // and is never hidden by the checks below.
            UIBase.SetButtonListener(mFacebookBtn, OnClick_FacebookButton);
            UIBase.SetButtonListener(mTwitterBtn, OnClick_TwitterButton);
            UIBase.SetButtonListener(mInstagramBtn, OnClick_InstagramButton);
            UIBase.SetButtonListener(mOfficialSiteBtn, OnClick_OfficialSiteButton);
            UIBase.SetButtonListener(mFadeButton, OnClickFadeButton);

            // サーバー側で公開して貰っている公式アカウントのURLに応じてボタンの表示を切り替え
            if (InGamePollingManager.HomeDataChache != null &&
                InGamePollingManager.HomeDataChache.book_list != null) {
                // FACEBOOK
                {
                    // A social button is shown only when the cached book list returns a non-empty
                    // URL for its SnsId. If the cache or book_list is null, the whole block is
                    // skipped and the three buttons keep whatever active state they had.
                    bool result = !string.IsNullOrEmpty(InGamePollingManager.HomeDataChache.book_list.GetSnsUrl(SnsId.Facebook));
                    BehaviourBase.SetActive(mFacebookBtn, result);
                }
                // TWITTER
                {
                    bool result = !string.IsNullOrEmpty(InGamePollingManager.HomeDataChache.book_list.GetSnsUrl(SnsId.Twitter));
                    BehaviourBase.SetActive(mTwitterBtn, result);
                }
                // INSTAGRAM
                {
                    bool result = !string.IsNullOrEmpty(InGamePollingManager.HomeDataChache.book_list.GetSnsUrl(SnsId.Instagram));
                    BehaviourBase.SetActive(mInstagramBtn, result);
                }
            }

            // Repositions after the visibility changes so the grid layout follows which buttons
            // are now active.
            mGrid.Reposition();

            //フェードエリアは装飾なしのため、手動で設定
            UIBase.SetButtonSE(mFadeButton, 0); // SE0無音

            //音
            Sound.Manager.PlayModalSE();

            //アニメーション
            if(mTweens != null) {
                // Waits for the tweens played with argument 1; _Out plays them with 2.
                yield return PlayTweensAndWait(mTweens,  1);
            }

        }

        //モーダルアウトの処理。
        protected override IEnumerator _Out() {

            Sound.Manager.PlayModalSE();

            if(mTweens != null) {
                yield return PlayTweensAndWait(mTweens,  2);
            }
        }

        /// <summary>
        /// Facebookクリック時処理（アプリを優先開起検討）
        /// </summary>
		void OnClick_FacebookButton()
		{
            // Started as a coroutine so the one-second pressed state does not hold up the click
            // handler.
            StartCoroutine(OpenOfficialFaceBook());
		}

        /// <summary>
        /// Shows the pressed on-state, opens the link, holds for one second, then reverses the
        /// animation. The URL falls back to an empty string when the cache or book list is missing,
        /// and that empty string is still passed to BOKApp.OpenURLWithApp.
        /// </summary>
        private IEnumerator OpenOfficialFaceBook()
        {
            PushedBtnAnimation(mFacebookBtnOnObj);
            string url = (InGamePollingManager.HomeDataChache != null && InGamePollingManager.HomeDataChache.book_list != null) ? InGamePollingManager.HomeDataChache.book_list.GetSnsUrl(Network.SnsId.Facebook) : string.Empty;
            BOKApp.OpenURLWithApp(url);
            yield return new WaitForSeconds(1f);
            PushedBtnReverseAnimation(mFacebookBtnOnObj);
        }

        /// <summary>
        /// Twitterクリック時処理（アプリを優先開起検討）
        /// </summary>
		void OnClick_TwitterButton()
		{
            StartCoroutine(OpenOfficialTwitter());
		}

        private IEnumerator OpenOfficialTwitter()
        {
            // Same sequence as the Facebook coroutine, using SnsId.Twitter.
            PushedBtnAnimation(mTwitterBtnOnObj);
            string url = (InGamePollingManager.HomeDataChache != null && InGamePollingManager.HomeDataChache.book_list != null) ? InGamePollingManager.HomeDataChache.book_list.GetSnsUrl(Network.SnsId.Twitter) : string.Empty;
            BOKApp.OpenURLWithApp(url);
            yield return new WaitForSeconds(1f);
            PushedBtnReverseAnimation(mTwitterBtnOnObj);
        }

        /// <summary>
        /// Instagramクリック時処理（アプリを優先開起検討）
        /// </summary>
		void OnClick_InstagramButton()
		{
            StartCoroutine(OpenOfficialInstagram());
		}

        private IEnumerator OpenOfficialInstagram()
        {
            // Same sequence as the Facebook coroutine, using SnsId.Instagram.
            PushedBtnAnimation(mInstagramBtnOnObj);
            string url = (InGamePollingManager.HomeDataChache != null && InGamePollingManager.HomeDataChache.book_list != null) ? InGamePollingManager.HomeDataChache.book_list.GetSnsUrl(Network.SnsId.Instagram) : string.Empty;
            BOKApp.OpenURLWithApp(url);
            yield return new WaitForSeconds(1f);
            PushedBtnReverseAnimation(mInstagramBtnOnObj);
        }

        /// <summary>
        /// 公式サイトのクリック時処理
        /// </summary>
		void OnClick_OfficialSiteButton()
		{
            StartCoroutine(OpenOfficialSite());
		}

        private IEnumerator OpenOfficialSite()
        {
            PushedBtnAnimation(mOfficialSiteBtnOnObj);
            // Unlike the social buttons, this takes its URL from UrlConfigs for
            // ServerUrlType.HomePage and opens it with Application.OpenURL, with no cache check.
            Application.OpenURL(UrlConfigs.GetServerUrl(ServerUrlType.HomePage));
            yield return new WaitForSeconds(1f);
            PushedBtnReverseAnimation(mOfficialSiteBtnOnObj);
        }

		void OnClickFadeButton() {
			// Tapping the screen cover closes the modal through the base Out coroutine.
			StartCoroutine(Out());
		}
	}
}
