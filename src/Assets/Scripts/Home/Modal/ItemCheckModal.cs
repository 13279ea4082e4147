/*
 * Shows how many keys and diamonds the player holds, each split into free and purchased counts. It
 * also offers two buttons that open legal-notice web pages and a close button. ModalBase's In runs
 * _In after Start. _In fills every label from localized strings and from the counts in KeyParam
 * and DiaParam, wires the buttons, starts loading inline images for the body text and plays the
 * opening tweens. Closing runs _Out, which plays the closing tweens and then a one-shot
 * OnExitEvent before ModalBase destroys the object. Both legal buttons follow the same pattern:
 * pressed look, open a URL, wait one second, restore the look.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using Adv.Message;

namespace Home
{
    namespace Modal
    {
        public class ItemCheckModal : ModalBase
        {
            [SerializeField, ObjectSet("set")]
            private UIPanel mRootPanel = null;
            [SerializeField, ObjectSet("Modal")]
            private GameObject mModalObj = null;
            [SerializeField, ObjectSet("Modal/Label_Title")]
            private UILabel mTitleLbl = null;
            [SerializeField, ObjectSet("Modal/Label_Text")]
            private UILabel mTextLbl = null;
            [SerializeField, ObjectSet("Base_Title")]
            private UISprite spriteTitle = null;

            [SerializeField, ObjectSet("Modal/base_text_path/Label_PathsHaveNumber")]
            private UILabel mPathsHaveNumberLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_path/Label_Free")]
            private UILabel mPathsFreeyLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_path/Label_Free/Label_PathsFreeNumber")]
            private UILabel mPathsFreeNumberLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_path/Label_Pay")]
            private UILabel mPathsPayLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_path/Label_Pay/Label_PathsPayNumber")]
            private UILabel mPathsPayNumberLbl = null;

            [SerializeField, ObjectSet("Modal/base_text_diamond/Label_DiamondHaveNumber")]
            private UILabel mDiamondsHaveNumberLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_diamond/Label_Free")]
            private UILabel mDiamondsFreeyLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_diamond/Label_Free/Label_PathsFreeNumber")]
            private UILabel mDiamondsFreeyNumberLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_diamond/Label_Pay")]
            private UILabel mDiamondsPayLbl = null;
            [SerializeField, ObjectSet("Modal/base_text_diamond/Label_Pay/Label_PathsPayNumber")]
            private UILabel mDiamondsPayNumberLbl = null;

            [SerializeField, ObjectSet("Modal/Button_1")]
            private UIButton mFandsSettlementLawBtn = null;
            [SerializeField, ObjectSet("Modal/Button_1/base_on/Label_Buton_1_on")]
            private UILabel mFandsSettlementLawBtnOnLbl = null;
            [SerializeField, ObjectSet("Modal/Button_1/base_off/Label_Buton_1_off")]
            private UILabel mFandsSettlementLawBtnOffLbl = null;
            [SerializeField, ObjectSet("Modal/Button_1/base_on")]
            private GameObject mFandsSettlementLawBtnOnObj = null;

            [SerializeField, ObjectSet("Modal/Button_2")]
            private UIButton mTransactionLawBtn = null;
            [SerializeField, ObjectSet("Modal/Button_2/base_on/Label_Buton_2_on")]
            private UILabel mTransactionLawBtnOnLbl = null;
            [SerializeField, ObjectSet("Modal/Button_2/base_off/Label_Buton_2_off")]
            private UILabel mTransactionLawBtnOffLbl = null;
            [SerializeField, ObjectSet("Modal/Button_2/base_on")]
            private GameObject mTransactionLawBtnOnObj = null;

            [SerializeField, ObjectSet("Modal/Button_Close")]
            private UIButton mCloseBtn = null;
            [SerializeField, ObjectSet("Modal/Button_Close/base_on/Label_Close_on")]
            private UILabel mCloseBtnOnLbl = null;
            [SerializeField, ObjectSet("Modal/Button_Close/base_off/Label_Close_off")]
            private UILabel mCloseBtnOffLbl = null;

            [SerializeField, ObjectSet("Screen_cover")]
            private GameObject mScreenCoverObj = null;

            /// <summary>
            /// Awake initializes this with the title label and its sprite. _In calls Fix only after
            /// the title text is set.
            /// </summary>
            private Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();
            /// <summary>
            /// Every UITweener under this object. They are played with argument 1 when opening and
            /// 2 when closing.
            /// </summary>
            private UITweener[] mTweens = null;

            /// <summary>
            /// Can only be set from outside. _Out reads it once after the closing tweens and then
            /// clears it, so a callback set before closing runs at most once.
            /// </summary>
            public System.Action OnExitEvent { private get; set; }

            protected override string ViewName { get { return "アイテム保持数確認モーダル"; } }
            private void Awake()
            {
                // Awake resets this flag and Start sets it, so IsReady stays false and _In waits
                // until Start has run.
                isStarted = false;
                mTweens = GetComponentsInChildren<UITweener>();

                // The panel stays hidden until _In has filled in the labels and counts.
                SetActive(mRootPanel, false);

                fixer.Init(mTitleLbl, spriteTitle);
            }

            private void Start()
            {
                isStarted = true;
            }

            protected override void OnDestroy() { base.OnDestroy(); }

            protected override IEnumerator _In()
            {
                // Polls once per frame until Start has set isStarted.
                yield return new WaitWhile(() => { return !IsReady(); });

                SetActive(mRootPanel, true);

                // タイトル
                mTitleLbl.text = SceneHome.GetLocalize("MODAL_TITLE_0406");

                // テキスト表示
                mTextLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406");
                // パス
                mPathsHaveNumberLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406_KEY_1");
                mPathsFreeyLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406_KEY_2");
                // The counts are read once, when the modal opens. Nothing in this class updates
                // them while the modal stays open.
                mPathsFreeNumberLbl.text = KeyParam.FreeKey.ToString();
                mPathsPayLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406_KEY_3");
                mPathsPayNumberLbl.text = KeyParam.PurchaseKey.ToString();
                // ダイヤ
                mDiamondsHaveNumberLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406_DIAMOND_1");
                mDiamondsFreeyLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406_DIAMOND_2");
                // The diamond section uses the same layout as the keys: a localized caption, then
                // the free and purchased counts, here taken from DiaParam.
                mDiamondsFreeyNumberLbl.text = DiaParam.FreeDia.ToString();
                mDiamondsPayLbl.text = SceneHome.GetLocalize("MODAL_MSG_0406_DIAMOND_3");
                mDiamondsPayNumberLbl.text = DiaParam.PurchaseDia.ToString();

                // ボタン設定
                mFandsSettlementLawBtnOffLbl.text = mFandsSettlementLawBtnOnLbl.text = SceneHome.GetLocalize("BUT_LAW_1");
                // Each button's on and off labels get the same text, so the caption does not
                // change when the button is pressed.
                mTransactionLawBtnOffLbl.text = mTransactionLawBtnOnLbl.text = SceneHome.GetLocalize("BUT_LAW_2");

                mCloseBtnOffLbl.text = mCloseBtnOnLbl.text = SceneHome.GetLocalize("CLOSE");

                // ボタンのイベント突っ込み
                SetButtonListener(mFandsSettlementLawBtn, OnClick_FandsSettleLawButton);
                SetButtonListener(mTransactionLawBtn, OnClick_TrasactionLawButton);
                SetButtonListener(mCloseBtn, OnClick_CloseButton);

                fixer.Fix();

                // Runs as its own coroutine, so the opening tweens do not wait for it. The inline
                // images can still be loading after the modal is already shown.
                StartCoroutine(LoadTextImage());

                Sound.Manager.PlayModalSE();
                if (mTweens != null)
                {
                    yield return PlayTweensAndWait(mTweens, 1);
                }
            }

            /// <summary>
            /// Works with the GeneralImageManager on the body text label. It sets the image
            /// positions first, waits for the images to be created, and only then makes all of them
            /// visible.
            /// </summary>
            private IEnumerator LoadTextImage()
            {
                GeneralImageManager imageManager = mTextLbl.GetComponent<GeneralImageManager>();
                imageManager.SetImagePos();
                yield return imageManager.CreateGeneralImages(false);
                imageManager.SetActiveAllObjects(true);
            }

            protected override IEnumerator _Out()
            {
                Sound.Manager.PlayModalSE();
                if (mTweens != null)
                {
                    yield return PlayTweensAndWait(mTweens, 2);
                }
                // モーダル閉じ終わった後に渡された処理があるか
                if (this.OnExitEvent != null)
                {
                    this.OnExitEvent();
                    // Cleared after the call, so a later Out cannot run it a second time. This
                    // happens before ModalBase destroys the object.
                    this.OnExitEvent = null;
                }
            }

            /// <summary>
            /// ファンズ決済利用規約ボタン
            /// </summary>
            private void OnClick_FandsSettleLawButton()
            {
                StartCoroutine(OpenFandsSettleLawUrl());
            }
            /// <summary>
            /// Pressed look, then the payment-law page, then the normal look again after one
            /// second. The button stays tappable during that second.
            /// </summary>
            private IEnumerator OpenFandsSettleLawUrl()
            {
                PushedBtnAnimation(this.mFandsSettlementLawBtnOnObj);

                // The address comes from the server URL configuration, chosen by type, so it is
                // not fixed in this class.
                Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.PaymentLaw));

                // The wait only delays restoring the button's look; the URL has already been
                // handed off.
                yield return new WaitForSeconds(1f);

                this.PushedBtnReverseAnimation(this.mFandsSettlementLawBtnOnObj);
            }

            /// <summary>
            /// 特定商取引ボタン
            /// </summary>
            private void OnClick_TrasactionLawButton()
            {
                StartCoroutine(OpenTransactionLawUrl());
            }
            /// <summary>
            /// Same sequence as OpenFandsSettleLawUrl, but for the transaction-law page and its own
            /// button.
            /// </summary>
            private IEnumerator OpenTransactionLawUrl()
            {
                PushedBtnAnimation(this.mTransactionLawBtnOnObj);

                Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.TransactionLaw));

                yield return new WaitForSeconds(1f);

                this.PushedBtnReverseAnimation(this.mTransactionLawBtnOnObj);
            }

            /// <summary>
            /// 閉じるボタン
            /// </summary>
            private void OnClick_CloseButton()
            {
                // Out ignores the call if the modal is not yet fully open or is already closing,
                // so extra taps start nothing.
                StartCoroutine(Out());
            }

        }
    }
}
