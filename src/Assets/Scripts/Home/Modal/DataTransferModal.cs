/*
 * Shows a data-transfer menu with three choices: issue a takeover password, enter one, or cancel.
 * ModalBase drives it: In waits for Start, then _In fills the localized button texts, wires the
 * listeners and plays the opening tweens. _Out locks the buttons and plays the closing tweens, and
 * then ModalBase destroys the object. The issue path opens a confirmation modal, requests a code
 * from the server, shows the code in a display modal and then closes this one. Both outcomes of
 * the issue path, and the cancel button, call the OnClick_Cancel hook before closing.
 */
using UnityEngine;
using System.Collections;
using Common;

namespace Home
{
    namespace Modal
    {
        public class DataTransferModal : ModalBase
        {
            [SerializeField, ObjectSet("set")]
            private UIPanel mRootPanel = null;
            [SerializeField, ObjectSet("Modal")]
            private GameObject mModalObj = null;
            [SerializeField, ObjectSet("Modal/Label_Title")]
            private UILabel mTitleLbl = null;
            [SerializeField, ObjectSet("Base_Title")]
            private UISprite spriteTitle = null;
            [SerializeField, ObjectSet("Modal/Button_PasswordIssuance")]
            private Common.Modal.Button mPasswordIssuanceButton = null;
            [SerializeField, ObjectSet("Modal/Button_PasswordInput")]
            private Common.Modal.Button mPasswordInputButton = null;
            [SerializeField, ObjectSet("Modal/Button_Cancel")]
            private Common.Modal.Button mCancelButton = null;

            private Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();
            /// <summary>
            /// Awake fills this with every UITweener under this object. The same set plays when
            /// opening and when closing, with a different second argument each time.
            /// </summary>
            private UITweener[] mTweens = null;

            private System.Action _onClick_Cancel;
            /// <summary>
            /// Write-only hook. It runs when the user leaves this menu by cancelling, by declining
            /// issuance, or after the issued code has been shown.
            /// </summary>
            public System.Action OnClick_Cancel { set { _onClick_Cancel = value; } }

            protected override string ViewName { get { return "データ引き継ぎモーダル"; } }
            private void Awake()
            {
                // Awake resets this flag and Start sets it, so IsReady stays false and _In waits
                // until Start has run.
                isStarted = false;
                mTweens = GetComponentsInChildren<UITweener>();

                // The root panel stays hidden until _In has run, so the modal is never seen before
                // its texts and listeners are in place.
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

                mTitleLbl.text = SceneHome.GetLocalize("MODAL_TITLE_0410");
                mPasswordInputButton.SetText(SceneHome.GetLocalize("BUT_PW_INPUT_2"));
                mPasswordIssuanceButton.SetText(SceneHome.GetLocalize("BUT_PW_VIEW"));
                mCancelButton.SetText(SceneHome.GetLocalize("CANCEL"));

                mPasswordInputButton.SetButtonListener(OnClickPasswordInputButton);
                mPasswordIssuanceButton.SetButtonListener(OnClickPasswordIssuanceButton);
                mCancelButton.SetButtonListener(OnClickCancelButton, true);

                Sound.Manager.PlayModalSE();
                // Called after the title text is assigned, because Awake gave the fixer the title
                // label and its sprite.
                fixer.Fix();

                if (mTweens != null)
                {
                    yield return PlayTweensAndWait(mTweens, 1);
                }
            }

            protected override IEnumerator _Out()
            {
                // The buttons are made untappable first, so no click handler can start while the
                // closing tweens play.
                SetButtonColliders(false);
                Sound.Manager.PlayModalSE();

                if (mTweens != null)
                {
                    yield return PlayTweensAndWait(mTweens, 2);
                }
            }

            private void OnClickPasswordIssuanceButton()
            {
                // Locking all three buttons keeps a second tap from starting another issuance.
                // They are not unlocked on this path, because both of its outcomes end with Out.
                SetButtonColliders(false);

                StartCoroutine(_PasswordIssuance());
            }

            private IEnumerator _PasswordIssuance()
            {
                // Only the confirmation modal's OK callback sets this. Closing that modal any
                // other way leaves it false and takes the cancel branch below.
                bool bOk = false;
                {
                    PasswordIssueModal modal = ModalManager.GetPasswordIssueModal();
                    StartCoroutine(modal.In());
                    modal.OnClick_OK = () => { bOk = true; };
                    // Waits while the modal reference still converts to true, which means until
                    // the confirmation modal's object has been destroyed.
                    yield return new WaitWhile(() => { return modal; });
                }
                if (!bOk)
                {
                    if (_onClick_Cancel != null)
                    {
                        _onClick_Cancel();
                    }
                    // Declining closes this menu without sending any server request.
                    yield return Out();
                    yield break;
                }

                Network.Api.UserCreateTakeoverCode api = new Network.Api.UserCreateTakeoverCode();
                string code = string.Empty;
                api.IsDisplayModalIfFailed = true;
                // Sends the request and waits for it to finish. The loop then takes only the first
                // entry of the returned takeover list; if the list is empty, code keeps its
                // initial value.
                yield return api.Send();
                foreach (var takeover in api.response_data.takeover)
                {
                    code = takeover.code;
                    break;
                }

                {
                    PasswordDisplayModal modal = ModalManager.GetPasswordDisplayModal();
                    StartCoroutine(modal.In());
                    modal.SetPassword(code);
                    // Same wait as for the confirmation modal: execution continues only once the
                    // display modal has been destroyed.
                    yield return new WaitWhile(() => { return modal; });
                }

                if (_onClick_Cancel != null)
                {
                    _onClick_Cancel();
                }

                yield return Out();

                yield break;
            }

            private void OnClickPasswordInputButton()
            {
                SetButtonColliders(false);

                Common.Modal.PasswordInput modal = ModalManager.GetPasswordInputModal();

                modal.OnCancel = () =>
                {
                    // パスワード入力側でキャンセルした場合は
                    // パスワード入力ボタンが押された状態になるのでオフにする
                    mPasswordInputButton.SetToggle(false);

                    // Undoes the SetButtonColliders(false) at the top of this handler, so this
                    // menu can be used again.
                    SetButtonColliders(true);
                };
            }

            private void OnClickCancelButton()
            {
                // The hook runs before the closing animation starts, not after it ends.
                if (_onClick_Cancel != null)
                {
                    _onClick_Cancel();
                }
                StartCoroutine(Out());
            }

            /// <summary>
            /// Turns the tap colliders of all three buttons on or off together. It is used to lock
            /// the menu while it closes and while another modal takes input.
            /// </summary>
            private void SetButtonColliders(bool isEnabled)
            {
                mPasswordInputButton.SetColliderEnabled(isEnabled);
                mPasswordIssuanceButton.SetColliderEnabled(isEnabled);
                mCancelButton.SetColliderEnabled(isEnabled);
            }
        }
    }
}
