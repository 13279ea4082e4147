/*
 * Runs the scenario settings modal: sound and push-notification switches, help and share buttons,
 * a version line and an OK button that closes it. Awake localizes the texts, loads the switches
 * from UserData and wires the buttons, while Start attaches the switch change handlers a frame
 * later. Closing goes through the OK button's tween, whose finish callback raises OnFinished,
 * destroys the modal and pops the crash-report view pushed in Awake. A tap on the screen cover
 * closes it the same way by playing that tween directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fabric.Crashlytics;
using Common;
using USEncoder;

namespace Adv.Modal
{
	public class Options : UIBase
	{
		public System.Action OnShare;
		public System.Action OnFinished;
		
		[ObjectSet("Label_Title")]
		[SerializeField] private UILabel labelTitle;
		[ObjectSet("Label_Audio")]
		[SerializeField] private UILabel labelAudio;
		[ObjectSet("Label_Notification")]
		[SerializeField] private UILabel labelNotification;
		[ObjectSet("Label_Version")]
		[SerializeField] private UILabel labelVersion;
		[ObjectSet("Base_Title")]			[SerializeField] private UISprite spriteTitle;
		[ObjectSet("Button_Audio/base_L/Label_On_L", "Button_Audio/base_R/Label_On_R")]
		[SerializeField] private UILabel[] labelAudioOns;
		[ObjectSet("Button_Audio/base_L/Label_Off_L", "Button_Audio/base_R/Label_Off_R")]
		[SerializeField] private UILabel[] labelAudioOffs;
		[ObjectSet("Button_Notification/base_L/Label_On_L", "Button_Notification/base_R/Label_On_R")]
		[SerializeField] private UILabel[] labelNotificationOns;
		[ObjectSet("Button_Notification/base_L/Label_Off_L", "Button_Notification/base_R/Label_Off_R")]
		[SerializeField] private UILabel[] labelNotificationOffs;

		[ObjectSet("Button_Audio")]			[SerializeField] private UIToggle toggleAudio;
		[ObjectSet("Button_Notification")]	[SerializeField] private UIToggle toggleNotification;
		[ObjectSet("Button_Help")]			[SerializeField] private Common.Modal.Button buttonHelp;
		[ObjectSet("Button_Share")]			[SerializeField] private Common.Modal.Button buttonShare;
		[ObjectSet("Button_OK")]			[SerializeField] private Common.Modal.Button buttonOk;

		[ObjectSet("Screen_cover")]			[SerializeField] private UIEventListener eventListener;

		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		#region Lifecycle
		void Awake()
		{
			Crashlytics.PushView("シナリオ設定画面");
			
			//基礎見た目関わる所を初期化
			fixer.Init(labelTitle, spriteTitle);
			SetText(labelTitle, LocalizeManager.GetUi("OP_UI_TITLE"));
			SetText(labelAudio, LocalizeManager.GetUi("OP_UI_AUDIO_TITLE"));
			SetText(labelNotification, LocalizeManager.GetUi("OP_UI_PUSH_TITLE"));
			if (buttonHelp != null)
			{
				buttonHelp.SetText(LocalizeManager.GetUi("BUT_HELP_2"));
			}
			if (buttonShare != null)
			{
				buttonShare.SetText(LocalizeManager.GetUi("BUT_SHARE"));
			}
			if (buttonOk != null)
			{
				buttonOk.SetText(LocalizeManager.GetUi("BUT_OK_0107"));
			}
			fixer.Fix();
			SetTexts(labelAudioOns, LocalizeManager.GetUi("ON"));
			SetTexts(labelAudioOffs, LocalizeManager.GetUi("OFF"));
			SetTexts(labelNotificationOns, LocalizeManager.GetUi("ON"));
			SetTexts(labelNotificationOffs, LocalizeManager.GetUi("OFF"));
			SetText(labelVersion, string.Format(LocalizeManager.GetUi("OP_UI_VERSION"), AppSettings.BundleVersion));
			
			//各ボタンが押された際の挙動を作る
			if (toggleAudio != null)
			{
				// The switch values are set here before any change handler exists, so loading them
				// neither saves nor sends anything.
				toggleAudio.value = UserData.IsSoundOn;
			}
			if (toggleNotification != null)
			{
				toggleNotification.value = UserData.IsNotification;
			}
			if (buttonHelp != null)
			{
				buttonHelp.SetButtonListener(() =>
				{
					Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.Help));
					// SetToggle(false) returns the button to its unpressed state so it can be used
					// again while the modal stays open.
					buttonHelp.SetToggle(false);
				}, false);
			}
			if (buttonShare != null)
			{
				buttonShare.SetButtonListener(() =>
				{
					if (OnShare != null)
					{
						OnShare();
					}
					buttonShare.SetToggle(false);
				}, false);
			}
			if (buttonOk != null)
			{
				buttonOk.SetButtonListener(() =>
				{
					// Every control's collider is switched off so nothing else can be pressed
					// while the close tween plays.
					BehaviourBase.SetEnable(toggleAudio.GetComponent<BoxCollider2D>(), false);
					BehaviourBase.SetEnable(toggleNotification.GetComponent<BoxCollider2D>(), false);
					if (buttonHelp != null)
					{
						buttonHelp.SetColliderEnabled(false);
					}
					if (buttonShare != null)
					{
						buttonShare.SetColliderEnabled(false);
					}
					buttonOk.SetColliderEnabled(false);
				}, true);
				// Teardown hangs on the OK tween rather than the click, so the screen-cover path,
				// which only plays this tween, reaches the same OnFinished and destroy.
				buttonOk.SetPlayTweenFinished(() =>
				{
					if (OnFinished != null)
					{
						OnFinished();
					}
					Destroy(gameObject);
					Crashlytics.PopView();
				});
			}
			
			//どこかタップしたらスイッチ類を無効
			if (eventListener != null)
			{
				eventListener.onClick = delegate(GameObject go) {
					BehaviourBase.SetEnable(toggleAudio.GetComponent<BoxCollider2D>(), false);
					BehaviourBase.SetEnable(toggleNotification.GetComponent<BoxCollider2D>(), false);
					if (buttonHelp != null)
					{
						buttonHelp.SetColliderEnabled(false);
					}
					if (buttonShare != null)
					{
						buttonShare.SetColliderEnabled(false);
					}
					if (buttonOk != null)
					{
						buttonOk.SetColliderEnabled(false);
						buttonOk.PlayTween();
					}
					// Clearing the handler makes the cover close the modal once; another tap
					// during the tween does nothing.
					eventListener.onClick = null;
				};
			}
		}

		IEnumerator Start()
		{
			// Waiting one frame attaches the handlers below only after the first frame, so a
			// change notification a toggle raises while starting up reaches none of them.
			yield return null;

			if (toggleAudio != null)
			{
				EventDelegate.Set(toggleAudio.onChange, () => {
					// Sound changes are saved at once; the save is skipped if no UserData instance
					// exists.
					UserData.IsSoundOn = toggleAudio.value;
					if (UserData.Instance != null)
					{
						UserData.Instance.Save();
					}
				});
			}
			if (toggleNotification != null)
			{
				EventDelegate.Set(toggleNotification.onChange, () => {
					// While IsDeviceSettingEnabled is true the switch never changes the stored
					// flag: switching on while notifications are not enabled shows a dialog (just
					// OK on iOS 7, elsewhere a button that opens the app's settings) and flips the
					// switch back off, and switching off shows the dialog and flips it back on.
					// Switching on while IsEnabled is true leaves the switch on but saves nothing.
					if (Notification.Manager.IsDeviceSettingEnabled)
					{
						string title = LocalizeManager.GetUi("MODAL_TITLE_0409");
						string message = LocalizeManager.GetUi ("MODAL_MSG_0409");
	
						if (toggleNotification.value)
						{
							//最初からOFFだった場合はモーダル表示
							if (!Notification.Manager.IsEnabled)
							{
								if (Notification.Manager.IsiOS7)
								{
									string okLabel = LocalizeManager.GetUi("OK");
									Common.Modal.Manager.OpenOneButton(title, message, okLabel);
								}
								else
								{
									string okLabel = LocalizeManager.GetUi ("BUT_OSSETTINGS");
									Common.Modal.Manager.OpenOneButton(title, message, okLabel, () =>
									{
										Notification.Manager.GoToAppSetting();
									});
								}
								toggleNotification.value = false;
							}
						}
						else
						{
							//OnにしてたのをOffに変えたらモーダル出すだけ出して、スイッチはオンに戻す
							string okLabel = LocalizeManager.GetUi("OK");
							Common.Modal.Manager.OpenOneButton(title, message, okLabel);
							toggleNotification.value = true;
						}
					}
					else
					{
						// Otherwise the new value is saved locally and sent to the server as a
						// one-entry config list, with PushFlag 1 for on and 0 for off.
						UserData.IsNotification = toggleNotification.value;
						UserData.Instance.Save();

						Network.Api.UserSetConfig req = new Network.Api.UserSetConfig();
						req.post_data.user_config = new Network.Api.UserSetConfig.UserConfig[1];
						req.post_data.user_config[0] = new Network.Api.UserSetConfig.UserConfig() {
							id = (int)Network.ConfigTypeId.PushFlag,
							value = UserData.IsNotification ? 1 : 0
						};
						req.Send();
					}
				});
			}
		}
		#endregion

		private void SetTexts(UILabel[] labels, string text)
		{
			if (labels == null)
			{
				return;
			}
			foreach (UILabel label in labels)
			{
				SetText(label, text);
			}
		}

		private void OnApplicationPause(bool pause)
		{
			if (!pause && toggleNotification != null)
			{
				// On resume the switch is re-synced from the stored flag; false as the second
				// argument of UIToggle.Set suppresses the change notification, so the Start
				// handler does not save or send again.
				toggleNotification.Set(UserData.IsNotification, false);
			}
		}
	}
}
