/*
 * Asks the player to confirm issuing a data-transfer password. The caller sets OnClick_OK before
 * the player presses OK. _In fills the localized title, body and OK/CANCEL labels, wires both
 * buttons and plays the in-tweens. OK runs the stored action, if there is one, and then closes the
 * modal. CANCEL closes it without running anything.
 */
using System.Collections;
using UnityEngine;

namespace Home.Modal {

    public class PasswordIssueModal : ModalBase {

        //外部参照
        [SerializeField, ObjectSet("set")]
        private UIPanel mRootPanel;

        [SerializeField, ObjectSet("Modal")]
        private GameObject mModalObj;

        [SerializeField, ObjectSet("Modal/Label_Title")]
        private UILabel mTitleLbl;

        [SerializeField, ObjectSet("Modal/Label_Text")]
        private UILabel mTextLbl;

        [SerializeField, ObjectSet("Base_Title")]
        private UISprite spriteTitle;          //タイトルオブジェクト

        [SerializeField, ObjectSet("Modal/Button_OK")]
        private UIButton mOkButton;

        [SerializeField, ObjectSet("Modal/Button_OK/base_on/Label_OK_on")]
        private UILabel mOkOnLbl;

        [SerializeField, ObjectSet("Modal/Button_OK/base_off/Label_OK_off")]
        private UILabel mOkOffLbl;

        [SerializeField, ObjectSet("Modal/Button_Cancel")]
        private UIButton mCancelButton;

        [SerializeField, ObjectSet("Modal/Button_Cancel/base_on/Label_Cancel_on")]
        private UILabel mCancelOnLbl;

        [SerializeField, ObjectSet("Modal/Button_Cancel/base_off/Label_Cancel_off")]
        private UILabel mCancelOffLbl;

        [SerializeField, ObjectSet("Screen_cover")]
        private GameObject mFadeObj;

        //vars
        private UITweener[] mTweens = null;

        /// <summary>
        /// Holds the caller's confirm action. It can only be written through OnClick_OK, and a new
        /// assignment replaces the previous action rather than adding to it.
        /// </summary>
        private System.Action _onClick_Ok;

        Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

        public System.Action OnClick_OK {
            set { _onClick_Ok = value; }
        }

        //--------初期化-------------

        protected override string ViewName {
            get {
                return "データ引継ぎパスワード発行モーダル";
            }
        }

        void Awake() {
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

        protected override IEnumerator _In() {
            //Prefab生成直後なので、Start()を待ちます
            yield return new UnityEngine.WaitWhile(() => {
                return !IsReady();
            });

            BehaviourBase.SetActive(mRootPanel, true);

            //多言語対応

            //モーダルタイトル
            mTitleLbl.text = SceneHome.GetLocalize("MODAL_TITLE_0414");

            //モーダル本文
            mTextLbl.text = SceneHome.GetLocalize("MODAL_MSG_0414");


            //はい/いいえボタン表示
            mOkOnLbl.text = mOkOffLbl.text = SceneHome.GetLocalize("OK");
            mCancelOnLbl.text = mCancelOffLbl.text = SceneHome.GetLocalize("CANCEL");



            fixer.Fix();

            // Listeners are set each time _In runs. Both buttons end in Out, and only OK runs the
            // callback first.
            UIBase.SetButtonListener(mOkButton, OnClick_OKButton);
            UIBase.SetButtonListener(mCancelButton, OnClick_CancelButton);

            //音
            Sound.Manager.PlayModalSE();

            //アニメーション
            if(mTweens != null) {
                // Plays the in-tweens with argument 1 and waits; _Out uses 2.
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

        void OnClick_OKButton() {
            // The action runs synchronously before the closing coroutine starts, so it runs while
            // the modal is still open. With no action set, OK just closes.
            if (_onClick_Ok != null) {
                _onClick_Ok();
            }
			StartCoroutine(Out());
		}

		/// <summary>
		/// Cancel and the fade handler both close without calling _onClick_Ok.
		/// </summary>
		void OnClick_CancelButton() {
			StartCoroutine(Out());
		}

		void OnClickFadeButton() {
			StartCoroutine(Out());
		}
	}
}
