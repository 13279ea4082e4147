/*
 * Collects a takeover code of up to 12 characters and sends it as a UserInputTakeoverCode request
 * of type Sid, along with the platform id, the terminal id and the notification setting. The
 * confirm button stays disabled while the field is empty. A press locks both buttons and runs
 * ExecuteDataTransfer, which waits for the server and shows the result in a one-button modal.
 * After that modal closes, success loads the reboot scene and failure unlocks the buttons again.
 */
using System;
using System.Collections;

using UnityEngine;

namespace Common.Modal
{
	public class PasswordInput : UIBase
	{
		[SerializeField, ObjectSet("Label_Title")]
		private UILabel labelTitle;
		[SerializeField, ObjectSet("Label_Text")]
		private UILabel labelText;
		[SerializeField, ObjectSet("Label_PasswordInput")]
		private UILabel labelPasswordInput;
		[SerializeField, ObjectSet("Base_Title")]
		private UISprite spriteTitle;
		[SerializeField, ObjectSet("Input")]
		private UIInput input;
		[SerializeField, ObjectSet("Button_DataTransfer")]
		private Button buttonDataTransfer;
		[SerializeField, ObjectSet("Button_Cancel")]
		private Button buttonCancel;

		public Action OnCancel;
		private TitleFixer fixer = new TitleFixer();

		private void Awake()
		{
			fixer.Init(this.labelTitle, this.spriteTitle);

			SetText(this.labelTitle, LocalizeManager.GetUi("MODAL_TITLE_0410"));
			SetText(this.labelText, LocalizeManager.GetUi("MODAL_MSG_0411"));
			SetText(this.labelPasswordInput, LocalizeManager.GetUi("MODAL_MSG_0411_2"));

			// Fix runs only after the title label holds its localized text, so it works on the
			// final string.
			fixer.Fix();

			if(this.buttonDataTransfer != null)
			{
				this.buttonDataTransfer.SetText(LocalizeManager.GetUi("BUT_PW_CHECK"));
				this.buttonDataTransfer.SetButtonListener(OnClickDataTransfer, false);
			}

			if(this.buttonCancel != null)
			{
				this.buttonCancel.SetText(LocalizeManager.GetUi("BUT_CANCEL_0411"));
				// Cancel acts when the button's tween finishes: it runs the optional OnCancel
				// callback first and then destroys the modal.
				this.buttonCancel.SetPlayTweenFinished(() =>
				{
					if(this.OnCancel != null) this.OnCancel();
					Destroy(this.gameObject);
				});
			}

			if(this.input != null)
			{
				this.input.defaultText = LocalizeManager.GetUi("UI_TAP_INPUT");
				this.input.characterLimit = 12;

				// An empty field disables the confirm button and greys its label to (140,140,140);
				// any text enables the button and restores the default label colour.
				EventDelegate.Set(this.input.onChange, () =>
				{
					if(this.buttonDataTransfer != null)
					{
						if(string.IsNullOrEmpty(this.input.value))
						{
							this.buttonDataTransfer.SetButtonEnabled(false);
							this.buttonDataTransfer.SetTextColor(new Color32(140, 140, 140, 255));
						}
						else
						{
							this.buttonDataTransfer.SetButtonEnabled(true);
							this.buttonDataTransfer.RevertDefaultTextColor();
						}
					}
				});
			}
		}

		private void Start()
		{
			//default
			if(this.buttonDataTransfer != null)
			{
				// onChange fires only when the text changes, so the button is disabled here to
				// match the field, which starts empty.
				this.buttonDataTransfer.SetButtonEnabled(false);
				this.buttonDataTransfer.SetTextColor(new Color32(140, 140, 140, 255));
			}
		}

		private void OnClickDataTransfer()
		{
			if(this.buttonDataTransfer != null)
			{
				// Both buttons are locked so neither can be pressed again while the request and
				// the result modal are pending.
				this.buttonDataTransfer.SetColliderEnabled(false);
			}

			if(this.buttonCancel != null)
			{
				this.buttonCancel.SetColliderEnabled(false);
			}

			StartCoroutine(ExecuteDataTransfer());
		}

		private IEnumerator ExecuteDataTransfer()
		{
			var api = new Network.Api.UserInputTakeoverCode();
			api.post_data.platform_id = SgpPlugin.PlatformId;
			api.post_data.takeover_code = this.input.value;
			api.post_data.takeover_type = (int)Network.TakeoverType.Sid;
			api.post_data.term_id = SgpPlugin.TermId;
			api.post_data.user_config = new Network.Api.UserInputTakeoverCode.UserConfig[]
			{
				new Network.Api.UserInputTakeoverCode.UserConfig
				{
					// The notification setting is sent as Disable only when the device setting and
					// the user flag are both off. If the device setting is off but the user flag
					// is on, it is sent as Enable.
					id = (int)Network.Api.UserInputTakeoverCode.PostData.UserConfigId.Notification,
					value = (!Notification.Manager.IsDeviceSettingEnabled && !UserData.IsNotification) ? (int)Network.Api.UserInputTakeoverCode.PostData.UserConfigValue.Disable : (int)Network.Api.UserInputTakeoverCode.PostData.UserConfigValue.Enable
				}
			};
			api.IsDisplayModalIfFailed = true;
			yield return api.Send();

			// A takeover user id above zero counts as success, and an id of 0 or below counts as
			// failure.
			bool bSuccess = api.response_data.takeover_user.id > 0;
			string title = string.Empty;
			string text = string.Empty;

			if(bSuccess)
			{
				text = LocalizeManager.GetUi("MODAL_MSG_0412");
			}
			else
			{
				text = LocalizeManager.GetUi("MODAL_MSG_0413");
			}

			Object modal = Common.Modal.Manager.OpenOneButton(title, text, LocalizeManager.GetUi("BUT_OK_0412"),
				null);
			yield return new WaitWhile(() => modal.IsOpen);

			if(bSuccess)
			{
				SceneManager.Load(SceneId.SceneReboot, false);
			}
			else
			{
				if(this.buttonDataTransfer != null)
				{
					// Resets the confirm button and unlocks both buttons so the player can enter
					// another code.
					this.buttonDataTransfer.SetToggle(false);
					this.buttonDataTransfer.SetColliderEnabled(true);
				}

				if(this.buttonCancel != null)
				{
					this.buttonCancel.SetColliderEnabled(true);
				}
			}

			yield break;
		}
	}
}
