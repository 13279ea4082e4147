/*
 * Shows a data-transfer password to the player. The owner passes the text in through SetPassword.
 * _In fills the localized title, body, caption and OK labels, wires the OK button and plays the
 * in-tweens. OK closes the modal through Out, and _Out plays the closing tweens with the modal
 * sound.
 */
using System.Collections;
using UnityEngine;

namespace Home.Modal {

    public class PasswordDisplayModal : ModalBase {

        //外部参照
        [SerializeField, ObjectSet("set")]
        private UIPanel mRootPanel;

        [SerializeField, ObjectSet("Modal")]
        private GameObject mModalObj;

        [SerializeField, ObjectSet("Modal/Label_Title")]
        private UILabel mTitleLbl;

        [SerializeField, ObjectSet("Modal/Label_Text")]
        private UILabel mTextLbl;

        [SerializeField, ObjectSet("Modal/Label_PasswordTakeover")]
        private UILabel mPasswordTakeoverLbl;

        [SerializeField, ObjectSet("Modal/Label_Password")]
        private UILabel mPasswordLbl;

        [SerializeField, ObjectSet("Base_Title")]
        private UISprite spriteTitle;          //タイトルオブジェクト

        [SerializeField, ObjectSet("Modal/Button_OK")]
        private UIButton mOkButton;

        [SerializeField, ObjectSet("Modal/Button_OK/base_on/Label_OK_on")]
        private UILabel mOkOnLbl;

        [SerializeField, ObjectSet("Modal/Button_OK/base_off/Label_OK_off")]
        private UILabel mOkOffLbl;

        [SerializeField, ObjectSet("Screen_cover")]
        private GameObject mFadeObj;

        //vars
        private UITweener[] mTweens = null;

        Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

        //--------初期化-------------

        protected override string ViewName {
            get {
                return "データ引継ぎパスワード確認モーダル";
            }
        }

        void Awake() {
            // Stays false from Awake until Start sets it true; _In waits on IsReady before showing
            // the panel.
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
        }

        /// <summary>
        /// Can be called right after creation, before _In, because _In never writes mPasswordLbl.
        /// If the label reference is missing, the call does nothing.
        /// </summary>
        public void SetPassword(string password) {

            if(mPasswordLbl == null)
                return;

            mPasswordLbl.text = password;
        }

        protected override IEnumerator _In() {
            //Prefab生成直後なので、Start()を待ちます
            yield return new UnityEngine.WaitWhile(() => {
                return !IsReady();
            });

            // The panel and every label are set in the same frame, with no yield in between.
            BehaviourBase.SetActive(mRootPanel, true);

            //多言語対応

            //モーダルタイトル
            mTitleLbl.text = SceneHome.GetLocalize("MODAL_TITLE_0415");

            //モーダル本文
            mTextLbl.text = SceneHome.GetLocalize("MODAL_MSG_0415");

            mPasswordTakeoverLbl.text = SceneHome.GetLocalize("MODDAL_MSG_0415_2");


            //OKボタン表示
            mOkOnLbl.text = mOkOffLbl.text = SceneHome.GetLocalize("OK");



            fixer.Fix();

            // OK is the only button this method wires, and pressing it closes the modal.
            UIBase.SetButtonListener(mOkButton, OnClick_OKButton);

            //音
            Sound.Manager.PlayModalSE();

            //アニメーション
            if(mTweens != null) {
                // Argument 1 for the opening pass; _Out uses 2 for the closing pass.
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
        /// パスワード画面を閉じる.
        /// </summary>
		void OnClick_OKButton() {
			StartCoroutine(Out());
		}

		void OnClickFadeButton() {
            // Goes through BehaviourBase's sibling BackButtonEvent, which ends in the same Out
            // coroutine as OK.
            BackButtonEvent();
        }

        private void BackButtonEvent() {
            StartCoroutine(Out());
        }
    }
}
