/*
 * Advertises another app with a title, description, image, publisher and a download button, which
 * opens the app's URL after a yes/no confirmation. SetupOther fills the content from a home-data
 * entry and stores the URL. ModalBase's In then runs _In, which waits for Start, shows the panel,
 * sets the button label, wires the listeners and plays the opening tweens. Tapping the screen
 * cover closes the modal through Out. The static Instance points at the most recently awakened
 * copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network.Api;
using GeneralImage;

namespace Home
{
    namespace Modal
    {
        public class DownloadApplicationModal : ModalBase
        {
            [SerializeField, ObjectSet("set")]
            private UIPanel mRootPanel = null;
            [SerializeField, ObjectSet("Modal")]
            private GameObject mModalObj = null;
            [SerializeField, ObjectSet("Modal/Label_Title")]
            private UILabel mTitleLbl = null;
            [SerializeField, ObjectSet("Modal/Image")]
            private UITexture mTexture = null;
            [SerializeField, ObjectSet("Modal/Label_Text")]
            private UILabel mTextLbl = null;
            [SerializeField, ObjectSet("Base_Title")]
            private UISprite spriteTitle = null;

            [SerializeField, ObjectSet("Modal/Texture_Publisher")]
            private UITexture mPublisherTexture = null;
            [SerializeField, ObjectSet("Modal/Label_Publisher")]
            private UILabel mPublisherNameLbl = null;

            [SerializeField, ObjectSet("Modal/Button_Download")]
            private UIButton mDownloadBtn = null;
            [SerializeField, ObjectSet("Modal/Button_Download/base_on/Label_Download_on")]
            private UILabel mDownloadBtnOnLbl = null;
            [SerializeField, ObjectSet("Modal/Button_Download/base_off/Label_Download_off")]
            private UILabel mDownloadBtnOffLbl = null;
            [SerializeField, ObjectSet("Modal/Button_Download/base_on")]
            private GameObject mDownloadBtnOnObj = null;
            [SerializeField, ObjectSet("Screen_cover_anime")]
            private GameObject mScreenCoverObj = null;
            [SerializeField, ObjectSet("Screen_cover_anime/Screen_cover")]
            private UIButton mFadeButton = null;

            private Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();
            private UITweener[] mTweens = null;

            /// <summary>
            /// Every Awake sets this, so it refers to the newest instance. OnDestroy clears it only
            /// when it still points to the instance being destroyed.
            /// </summary>
            private static DownloadApplicationModal _instance = null;

            /// <summary>
            /// SetupOther stores this value, and it is read when the user confirms the download. If
            /// SetupOther was never called, it keeps its initial value.
            /// </summary>
            private string downloadUrl = string.Empty;

            public static DownloadApplicationModal Instance { get { return _instance; } }

            protected override string ViewName { get { return "他アプリダウンロードモーダル"; } }
            private void Awake()
            {
                _instance = this;
                isStarted = false;
                mTweens = GetComponentsInChildren<UITweener>(gameObject);

                SetActive(mRootPanel, false);

                fixer.Init(mTitleLbl, spriteTitle);
            }

            private void Start()
            {
                isStarted = true;
            }

            protected override void OnDestroy() {
                base.OnDestroy();
                // This check stops an older copy being destroyed from clearing the reference to a
                // newer one.
                if (_instance == this)
                {
                    _instance = null;
                }
            }

            /// <summary>
            /// Can be called before In. It writes the title and text labels directly and starts the
            /// image loads, and _In never overwrites those labels.
            /// </summary>
            public void SetupOther(Network.Api.InfoGetHomeData.Other other)
            {
                //モーダル情報取得
                mTitleLbl.text = string.Format(SceneHome.GetLocalize("MODAL_TITLE_0310"), other.name);
                mTextLbl.text = string.Format(SceneHome.GetLocalize("MODAL_MSG_0310"), other.description);
                // When the image field is null or empty, no load starts and the texture keeps
                // whatever the scene assigned.
                if (!string.IsNullOrEmpty(other.image))
                {
                    Manager.Load(other.image, (Texture2D tex) =>
                    {
                        mTexture.mainTexture = tex;

                    }, Manager.LoadType.LoadOrDownload);
                }
                downloadUrl = other.url;
                // Called after the title has been formatted, so the fixer works on the final title
                // text.
                fixer.Fix();
                // Every publisher writes to the same texture and label, so the label shows the
                // last publisher's name. The texture comes from whichever load callback runs last,
                // and a null texture leaves the previous one in place.
                foreach (Network.Api.InfoGetHomeData.Publisher publisher in other.publisher)
                {
                    GeneralImage.Manager.Load(publisher.image, (Texture2D texture) =>
                    {
                        if(texture != null)
                        {
                            this.mPublisherTexture.mainTexture = texture;
                        }

                    }, Manager.LoadType.LoadOrDownload);

                    this.mPublisherNameLbl.text = publisher.name;
                }
            }

            protected override IEnumerator _In()
            {
                yield return new WaitWhile(() => { return !IsReady(); });

                SetActive(mRootPanel, true);

                // The on and off child labels of the download button get the same text, so the
                // button reads the same in both states.
                mDownloadBtnOffLbl.text = mDownloadBtnOnLbl.text = SceneHome.GetLocalize("BUT_APP");

                SetButtonListener(mDownloadBtn, OnClick_DownloadButton);
                SetButtonListener(mFadeButton, OnClickFadeButton);

                // The cover tap plays the system-and-back sound, which marks it as the close
                // action.
                SetButtonSE(mFadeButton, Sound.Manager.SEType.SYSTEM_AND_BACK);
                Sound.Manager.PlayModalSE();

                if (mTweens != null)
                {
                    yield return PlayTweensAndWait(mTweens, 1);
                }
            }

            protected override IEnumerator _Out()
            {
                Sound.Manager.PlayModalSE();
                if (mTweens != null)
                {
                    yield return PlayTweensAndWait(mTweens, 2);
                }
            }

            private void OnClick_DownloadButton()
            {
                StartCoroutine(OpenDownloadUrl());
            }
            private IEnumerator OpenDownloadUrl()
            {
                // Shows the button as pressed while the confirmation is open. Every path below
                // ends by reversing this.
                PushedBtnAnimation(this.mDownloadBtnOnObj);

                // true時にキャンセル
                bool is_cancel = false;

                // YES leaves is_cancel false and NO sets it true. The loop below then polls once
                // per frame until the dialog is no longer open.
                var modal = Common.Modal.Manager.OpenYesNoText(SceneHome.GetLocalize("MODAL_TITLE_0311_ANDROID"), SceneHome.GetLocalize("MODAL_MSG_0311_ANDROID"),
                    SceneHome.GetLocalize("YES"), () => { is_cancel = false; }, SceneHome.GetLocalize("NO"), () => { is_cancel = true; });
                while (modal.IsOpen)
                    yield return null;

                // Answering NO restores the button's look immediately and skips opening the URL.
                if (is_cancel)
                {
                    this.PushedBtnReverseAnimation(mDownloadBtnOnObj);
                    yield break;
                }

                Application.OpenURL(this.downloadUrl);

                // After the URL is handed to the platform, the pressed look is kept for one more
                // second before it is restored.
                yield return new WaitForSeconds(1f);

                this.PushedBtnReverseAnimation(mDownloadBtnOnObj);
            }

            /// <summary>
            /// Among the listeners wired in _In, tapping the screen cover is the only way to close
            /// this modal.
            /// </summary>
            private void OnClickFadeButton()
            {
                StartCoroutine(Out());
            }
        }
    }
}
