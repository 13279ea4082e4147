/*
 * Asks the player which of two save data sets to keep and shows the first and last login dates of
 * each; Init fills in these dates from a UserGetTakeoverCodeOther response. Use now sends
 * UserUpdateTakeoverCode and then closes the modal. Use backup first asks for a yes/no
 * confirmation, then sends UserInputTakeoverCode and reboots on success. Sign out logs out of
 * Facebook and closes. Each of these actions locks all three buttons through
 * SetButtonColliderEnabled. Each closing path runs Out, which plays the child tweens, destroys the
 * modal and then invokes DataTransferModalDestroy.
 */
using System;
using System.Collections;

using UnityEngine;

namespace Common.Modal
{
	public class SaveDataMismatch : UIBase
	{
		[SerializeField, ObjectSet("Label_Title")]
		private UILabel labelTitle;
		[SerializeField, ObjectSet("Label_Text")]
		private UILabel labelText;
		[SerializeField, ObjectSet("Label_NowData")]
		private UILabel labelNowData;
		[SerializeField, ObjectSet("Label_NowData_Date")]
		private UILabel labelNowDataDate;
		[SerializeField, ObjectSet("Label_BackupData")]
		private UILabel labelBackupData;
		[SerializeField, ObjectSet("Label_BackupData_Date")]
		private UILabel labelBackupDataDate;

		[SerializeField, ObjectSet("Base_Title")]
		private UISprite spriteTitle;

		[SerializeField, ObjectSet("Button_UseNow")]
		private Button buttonUseNow;
		[SerializeField, ObjectSet("Button_UseBackup")]
		private Button buttonUseBackup;
		[SerializeField, ObjectSet("Button_SignOut")]
		private Button buttonSignout;

		/// <summary>
		/// Collects every UITweener under this object once in Awake; Out plays them all with
		/// EaseOut before destroying the modal.
		/// </summary>
		private UITweener[] tweens;

		private TitleFixer fixer = new TitleFixer();

		//takeoverType
		public string TakeoverCode { get; set; }
		/// <summary>
		/// The caller must set TakeoverCode and TakeoverType before either data button is pressed,
		/// because both requests send them.
		/// </summary>
		public Network.TakeoverType TakeoverType { get; set; }

		public Action DataTransferModalDestroy { get; set; }

		private void Awake()
		{
			fixer.Init(this.labelTitle, this.spriteTitle);

			SetText(this.labelTitle, LocalizeManager.GetUi("MODAL_TITLE_0104"));
			SetText(this.labelText, LocalizeManager.GetUi("MODAL_MSG_0104"));

			SetText(this.labelNowData, LocalizeManager.GetUi("MODAL_TITLE_USEDATA_NEW"));
			SetText(this.labelBackupData, LocalizeManager.GetUi("MODAL_TITLE_USEDATA_BACKUP"));

			fixer.Fix();

			if(this.buttonUseNow != null)
			{
				this.buttonUseNow.SetText(LocalizeManager.GetUi("BUT_USEDATA_NEW"));
				this.buttonUseNow.SetButtonListener(OnClickUseNow, false);
			}

			if(this.buttonUseBackup != null)
			{
				this.buttonUseBackup.SetText(LocalizeManager.GetUi("BUT_USEDATA_BACKUP"));
				this.buttonUseBackup.SetButtonListener(OnClickBackup, false);
			}

			if(this.buttonSignout != null)
			{
				this.buttonSignout.SetText(LocalizeManager.GetUi("BUT_FACEBOOK_SIGNOUT"));

				this.buttonSignout.SetButtonListener(
					() => {
						// Logs out of Facebook, locks the buttons and closes the modal without
						// sending any takeover request.
						SNS.Facebook.Logout();

						this.SetButtonColliderEnabled(false);

						StartCoroutine(Out());
					}, false
				);
			}

			this.tweens = this.gameObject.GetComponentsInChildren<UITweener>();
		}

		public void Init(Network.Api.UserGetTakeoverCodeOther.ResponseData response)
		{
			// Each date label receives the first and last login of its data set as short dates in
			// the current culture, inserted into a localized format string.
			SetText(this.labelNowDataDate, string.Format(LocalizeManager.GetUi("MODAL_MSG_USEDATA_NEW"), response.my_login.First.ToShortDateString(), response.my_login.Last.ToShortDateString()));
			SetText(this.labelBackupDataDate, string.Format(LocalizeManager.GetUi("MODAL_MSG_USEDATA_BACKUP"), response.other_login.First.ToShortDateString(), response.other_login.Last.ToShortDateString()));
		}

		private void OnClickUseNow()
		{
			// Locks all buttons so a second tap cannot send another request; this path closes the
			// modal and does not unlock them.
			this.SetButtonColliderEnabled(false);

			var api = new Network.Api.UserUpdateTakeoverCode();
			api.IsDisplayModalIfFailed = true;
			api.post_data.takeover_type = (int)this.TakeoverType;
			api.post_data.takeover_code = this.TakeoverCode;
			// The response is not inspected; once the request finishes, the modal animates out and
			// closes.
			api.OnRequestFinish = (response) => {
				StartCoroutine(Out());
			};
			
			api.Send();
		}

		private void OnClickBackup()
		{
			this.SetButtonColliderEnabled(false);
			StartCoroutine(_UseBackup());
		}

		private IEnumerator _UseBackup()
		{
			string title = LocalizeManager.GetUi("MODAL_TITLE_0104B");
			string text = LocalizeManager.GetUi("MODAL_MSG_0104B");
			string buttonTextOk = LocalizeManager.GetUi("BUT_YES_0104B");
			string buttonTextNo = LocalizeManager.GetUi("BUT_NO_0104B");

			bool bOk = false;

			// Only the Yes callback sets bOk, so closing the confirmation in any other way leaves
			// it false and the backup request is skipped.
			Object modal = Common.Modal.Manager.OpenYesNoText(title, text, buttonTextOk,
				new EventDelegate.Callback(() => {
					bOk = true;
				}), buttonTextNo,
				null
			);
			yield return new WaitWhile(() => modal);

			if(!bOk)
			{
				// Declining unlocks the buttons and ends without sending a request.
				this.SetButtonColliderEnabled(true);
				yield break;
			}

			var api = new Network.Api.UserInputTakeoverCode();
			api.post_data.platform_id = SgpPlugin.PlatformId;
			api.post_data.takeover_code = this.TakeoverCode;
			api.post_data.takeover_type = (int)this.TakeoverType;
			api.post_data.term_id = SgpPlugin.TermId;
			api.post_data.user_config = new Network.Api.UserInputTakeoverCode.UserConfig[]
			{
				new Network.Api.UserInputTakeoverCode.UserConfig
				{
					// Sends Disable only when the device notification setting and the user flag
					// are both off, and Enable in every other case.
					id = (int)Network.Api.UserInputTakeoverCode.PostData.UserConfigId.Notification,
					value = (!Notification.Manager.IsDeviceSettingEnabled && !UserData.IsNotification) ? (int)Network.Api.UserInputTakeoverCode.PostData.UserConfigValue.Disable : (int)Network.Api.UserInputTakeoverCode.PostData.UserConfigValue.Enable
				}
			};
			api.IsDisplayModalIfFailed = true;
			yield return api.Send();

			// Success needs a takeover user id above zero; any other id shows the backup failure
			// message and unlocks the buttons.
			bool bSuccess = api.response_data.takeover_user.id > 0;
			title = string.Empty;
			text = string.Empty;

			if(bSuccess)
			{
				text = LocalizeManager.GetUi("MODAL_MSG_0412");
			}
			else
			{
				text = LocalizeManager.GetUi("MODAL_MSG_0104C");
			}

			modal = Common.Modal.Manager.OpenOneButton(title, text, LocalizeManager.GetUi("BUT_OK_0412"),
				null);
			yield return new WaitWhile(() => modal.IsOpen);

			if(bSuccess)
			{
				// A successful takeover loads the reboot scene, but only after the player has
				// closed the result modal.
				SceneManager.Load(SceneId.SceneReboot, false);
			}
			else
			{
				this.SetButtonColliderEnabled(true);
			}

			yield break;
		}

		private void SetButtonColliderEnabled(bool flag)
		{
			if(this.buttonUseNow != null)
			{
				this.buttonUseNow.SetColliderEnabled(flag);
			}

			if(this.buttonUseBackup != null)
			{
				this.buttonUseBackup.SetColliderEnabled(flag);
			}

			if(this.buttonSignout != null)
			{
				this.buttonSignout.SetColliderEnabled(flag);
			}
		}

		private IEnumerator Out()
		{
			yield return PlayTweensAndWait(this.tweens,
				(int)UITweener.Method.EaseOut);

			// Unity carries out Destroy at the end of the frame, so the callback below still runs
			// in this coroutine.
			Destroy(this.gameObject);

			if(this.DataTransferModalDestroy != null)
			{
				this.DataTransferModalDestroy();
			}

			yield break;
		}
	}
}
