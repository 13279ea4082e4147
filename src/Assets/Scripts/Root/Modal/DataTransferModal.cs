/*
 * Modal that moves save data by Facebook or by password. Init localizes the texts and connects the
 * three buttons. The Facebook path logs in and passes the user id to the static
 * DataTransferFromSNS, which asks the server about that takeover code and then either opens a
 * mismatch modal or registers the code. The settings panel calls the same static method with
 * bHomeSetting true. The button colliders are turned off while a step runs or the modal closes,
 * and the modal is destroyed when the cancel button's tween finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using Common.Modal;
using Common.Loading;
using Network;
using Network.Api;
using Sound;
using SNS;

namespace Root.Modal
{

    public class DataTransfer : UIBase
    {

        public GameObject modalPasswordInputPrefab;
        public GameObject modalSavedataMismatchPrefab;

        #region Inspector

        [SerializeField, ObjectSet("Label_Title")]
        private UILabel labelTitle;
        [SerializeField, ObjectSet("Label_Text")]
        private UILabel labelText;
        [SerializeField, ObjectSet("Base_Title")]
        private UISprite spriteTitle;

        [SerializeField, ObjectSet("Button_Facebook")]
        private Common.Modal.Button buttonFacebook;
        [SerializeField, ObjectSet("Button_PasswordInput")]
        private Common.Modal.Button buttonPasswordInput;
        [SerializeField, ObjectSet("Button_Cancel")]
        private Common.Modal.Button buttonCancel;

        #endregion

        private TitleFixer fixer = new TitleFixer();

        void Awake()
        {
            // TitleFixer receives the title label and sprite here, and Init calls Fix only after
            // it has set the title text.
            fixer.Init(labelTitle, spriteTitle);
        }

        public void Init()
        {
            SetText(labelTitle, LocalizeManager.GetUi("MODAL_TITLE_0103"));
            SetText(labelText, LocalizeManager.GetUi("MODAL_MSG_0103"));

            fixer.Fix();

            if (buttonFacebook != null)
            {
                buttonFacebook.SetText(LocalizeManager.GetUi("BUT_SNS_FB"));
                // Logs out of Facebook, clears the button's pressed state, and runs
                // TransferFacebook with an empty finish callback.
                buttonFacebook.SetButtonListener(() => {

                    SNS.Facebook.Logout();
                    buttonFacebook.SetToggle(false);
                    StartCoroutine(TransferFacebook(modalSavedataMismatchPrefab, transform,
                    () => {
                    }));
                }, false);
            }

            if (buttonPasswordInput != null)
            {
                buttonPasswordInput.SetText(LocalizeManager.GetUi("BUT_PW_INPUT"));
                buttonPasswordInput.SetButtonListener(OnClickPasswordInput, false);
            }
            
            if (buttonCancel != null)
            {
                buttonCancel.SetText(LocalizeManager.GetUi("BUT_CANCEL_0103"));
                // Cancel only disables the buttons. The modal is destroyed when the cancel
                // button's tween finishes.
                buttonCancel.SetButtonListener(() => {
                    SetButtonColliders(false);
                }, false);

                buttonCancel.SetPlayTweenFinished(() => { Destroy(gameObject); });
            }
        }

        /// <summary>
        /// Waits for the login callback. A null or empty id ends the flow without a server call.
        /// Otherwise DataTransferFromSNS runs with a destroy callback that disables the buttons and
        /// closes the modal through the cancel tween, or destroys it directly when there is no
        /// cancel button. onFinished runs in both cases.
        /// </summary>
        public IEnumerator TransferFacebook(GameObject modalDataMismatchPrefab, Transform parent, Action onFinished)
        {
            bool bFinished = false;
            string userId = string.Empty;
            SNS.Facebook.Login((id) => {
                bFinished = true;
                userId = id;
            });
            yield return new WaitWhile(() => bFinished == false);

            if (!string.IsNullOrEmpty(userId))
            {
                yield return DataTransferFromSNS(TakeoverType.Facebook, userId, modalDataMismatchPrefab, parent, false, () => {
                    SetButtonColliders(false);
                    if (buttonCancel != null) buttonCancel.PlayTween();
                    else Destroy(gameObject);
                });
            }

            if (onFinished != null)
                onFinished();
        }

        /// <summary>
        /// Sends the user id as the takeover code and reads takeover_status.status: 1 or 2 counts
        /// as existing data, and any other value as none. Unless bHomeSetting is true, a result
        /// message is shown and awaited first. Status 2 opens the mismatch modal under parent,
        /// passes dataTransferDestroy to it, and waits until it is destroyed; status 1 does nothing
        /// more. With no data, the code is registered through UserUpdateTakeoverCode, and
        /// dataTransferDestroy is called only outside home settings.
        /// </summary>
        public static IEnumerator DataTransferFromSNS(TakeoverType type, string userId, GameObject mismatchPrefab, Transform parent, bool bHomeSetting = false,
          Action dataTransferDestroy = null)
        {
            var api = new UserGetTakeoverCodeOther();
            api.IsDisplayModalIfFailed = true;
            api.post_data.takeover_type = (int)type;
            api.post_data.takeover_code = userId;
            yield return api.Send();

            bool existData = (api.response_data.takeover_status.status == 1
                || api.response_data.takeover_status.status == 2);

            if (bHomeSetting == false)
            {
                string txt = LocalizeManager.GetUi(existData ? "MODAL_MSG_0103_2" : "MODAL_MSG_0103_3");
                var modal = Common.Modal.Manager.OpenOneButton(string.Empty, txt, LocalizeManager.GetUi("BUT_OK_0103"));
                yield return new WaitWhile(() => modal.IsOpen);
            }            

            if (existData)
            {
                var mismatch = api.response_data.takeover_status.status != 1;
                if (mismatch)
                {
                    var modal = Instantiate<SaveDataMismatch>(mismatchPrefab, parent);
                    modal.Init(api.response_data);
                    modal.TakeoverCode = userId;
                    modal.TakeoverType = type;
                    modal.DataTransferModalDestroy = dataTransferDestroy;
                    yield return new WaitWhile(() => modal);
                }
            }
            else
            {
                var updateApi = new UserUpdateTakeoverCode();
                updateApi.IsDisplayModalIfFailed = true;
                updateApi.post_data.takeover_type = (int)type;
                updateApi.post_data.takeover_code = userId;
                yield return updateApi.Send();

                if (bHomeSetting == false)
                {
                    if (dataTransferDestroy != null)
                        dataTransferDestroy();
                    yield break;
                }
            }
        }

        /// <summary>
        /// Disables this modal's buttons and opens the password modal as a child. Its cancel
        /// callback clears the password button's pressed state and turns the buttons back on.
        /// </summary>
        void OnClickPasswordInput()
        {
            SetButtonColliders(false);
            var modal = Instantiate<PasswordInput>(modalPasswordInputPrefab, transform);
            modal.OnCancel = () => {
                if (buttonPasswordInput != null)
                {
                    buttonPasswordInput.SetToggle(false);
                }
                SetButtonColliders(true);
            };
        }

        private void SetButtonColliders(bool flag)
        {
            if (buttonFacebook != null) buttonFacebook.SetColliderEnabled(flag);
            if (buttonPasswordInput != null) buttonPasswordInput.SetColliderEnabled(flag);
            if (buttonCancel != null) buttonCancel.SetColliderEnabled(flag);
        }

    }
}
