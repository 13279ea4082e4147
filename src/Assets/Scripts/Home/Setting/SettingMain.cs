/*
 * Runs the home settings panel. It opens and closes the panel with tweens, fills in localized
 * labels, and connects four toggles (language, notification, audio, Facebook) and two buttons to
 * handlers that update UserData. Some of those handlers also tell the server. Start puts the saved
 * values into the toggles first and attaches the handlers after, and _In waits for Start to finish
 * before opening. A language change and a cache deletion both end by loading the reboot scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network;
using Network.Api;
using Sound;
using SNS;
using Common.Loading;
using Common.Modal;
using Root.Modal;
using Notification;
using GeneralImage;
using AssetBundles;
using Home.Controller;
using Home.Modal;

namespace Home.Setting
{
	public class SettingMain : MainBase
	{
		/// <summary>
		/// Set in Awake to this component's GameObject. Open and Close activate it before they
		/// start a coroutine, because Unity cannot run a coroutine on an inactive object.
		/// </summary>
		GameObject mRoot;
		
		#region Inspector
		[SerializeField, ObjectSet("set/anime")]
		GameObject mViewAnimeObj;
		
		[SerializeField, ObjectSet("set/anime/Label_Notification"),]
		UILabel mNotificationLbl;
		[SerializeField, ObjectSet("set/anime/Button_Notification"),]
		SettingToggleButton mNotificationToggle;
		
		[SerializeField, ObjectSet("set/anime/Label_Language")]
		UILabel mLanguageLbl;
		[SerializeField, ObjectSet("set/anime/Button_Language")]
		SettingToggleButton mLanguageToggle;
		
		[SerializeField, ObjectSet("set/anime/Label_Audio")]
		UILabel mAudioLbl;
		[SerializeField, ObjectSet("set/anime/Button_Audio")]
		SettingToggleButton mAudioToggle;
		
		[SerializeField, ObjectSet("set/anime/Label_Facebook")]
		UILabel mFacebookLbl;
		[SerializeField, ObjectSet("set/anime/Button_Facebook")]
		SettingToggleButton mFacebookToggle;
		
		[SerializeField, ObjectSet("set/anime/Button_DataTransfer")]
		Common.Modal.Button mDataTransferButton;
		
		[SerializeField, ObjectSet("set/anime/Button_Storage")]
		Common.Modal.Button mStrageButton;

		[SerializeField, ObjectSet("set/anime/Label_Version")]
		UILabel mVersionLbl;

		[SerializeField, ObjectSet("bar_4")]
		GameObject goBar4;

		#endregion

		public bool Started
		{
			get
			{
				return _started;
			}
		}

		public bool IsOpen
		{
			get
			{
				return _isOpen;
			}
		}
		
		bool _started;
		bool _isOpen;
		
		/// <summary>
		/// Stop _In and _Out from running twice at once. Each flag is raised at the start of its
		/// coroutine and cleared only when that coroutine reaches its end.
		/// </summary>
		bool isInRequest;
		bool isOutRequest;

		protected override string ViewName
		{
			get
			{
				return "設定画面";
			}
		}
				
		// Use this for initialization
		void Awake()
		{
			_started = false;
			
			_isOpen = false;
			
			isInRequest = false;
			isOutRequest = false;
			
			mRoot = this.gameObject;
			
			// All UITweener components on the animated container. _In and _Out replay this same
			// set, and both skip the animation when the array is null.
			mMainTweens = mViewAnimeObj.GetComponents<UITweener>();

			// With language switching off, the rows below the language row move up by the gap
			// between the language and audio labels, so the audio row takes the language row's
			// place. Example: a language label at y -120 and an audio label at y -200 give 80, and
			// every listed row moves up 80 units.
			if (AppSettings.IsEnableLanguage == false)
			{
				float lang_lbl_y = mLanguageLbl.transform.localPosition.y - mAudioLbl.transform.localPosition.y;

				foreach (var component in new Component[] { mAudioLbl, mAudioToggle, mFacebookLbl, mFacebookToggle, mDataTransferButton, mStrageButton, mVersionLbl })
				{
					component.transform.localPosition += new Vector3(0f, lang_lbl_y, 0f);
				}

				BehaviourBase.SetActive(mLanguageLbl, false);
				BehaviourBase.SetActive(mLanguageToggle, false);
				BehaviourBase.SetActive(goBar4, false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		IEnumerator Start()
		{
			mLanguageLbl.text = SceneHome.GetLocalize("SETTINGS_UI_LANGUAGE");
			mLanguageToggle.SetButtonText(SceneHome.GetLocalize("ENGLISH"), SceneHome.GetLocalize("JAPANESE"));

			mNotificationLbl.text = SceneHome.GetLocalize("SETTINGS_UI_NOTIFICATION");
			mNotificationToggle.SetButtonText(SceneHome.GetLocalize("ON"), SceneHome.GetLocalize("OFF"));
			
			mAudioToggle.SetButtonText(SceneHome.GetLocalize("ON"), SceneHome.GetLocalize("OFF"));

			mFacebookLbl.text = SceneHome.GetLocalize("UI_MSG_FB");
			mFacebookToggle.SetButtonText(SceneHome.GetLocalize("SIGNIN"), SceneHome.GetLocalize("SIGNOUT"));
			
			mDataTransferButton.SetText(SceneHome.GetLocalize("BUT_DATATRANSFER"));

			mStrageButton.SetText(SceneHome.GetLocalize("BUT_STORAGE"));
			
			UIBase.SetText(mVersionLbl, string.Format(LocalizeManager.GetUi("OP_UI_VERSION"), AppSettings.BundleVersion));
			
			yield return null;
			
			// Remembers the language as it was when the panel started. RebootChangedLanguage uses
			// it to skip the server call when the language is unchanged.
			languageOld = UserData.Language;

			mLanguageToggle.SetValue(UserData.Language == LanguageId.English);
			mNotificationToggle.SetValue(UserData.IsNotification);
			mAudioToggle.SetValue(UserData.IsSoundOn);
			mFacebookToggle.SetValue(UserData.IsFacebookSignIn);
			
			// The handlers are attached only after the SetValue calls above. Until then OnChange
			// finds null callbacks, so loading the saved values saves nothing, sends nothing and
			// starts no reboot.
			mLanguageToggle.OnTrueEvent = LanguageEnglish;
			mLanguageToggle.OnFalseEvent = LanguageJapanse;

			mNotificationToggle.OnTrueEvent = NotificationOn;
			mNotificationToggle.OnFalseEvent = NotificationOff;

			mAudioToggle.OnTrueEvent = AudioOn;
			mAudioToggle.OnFalseEvent = AudioOff;

			mFacebookToggle.OnTrueEvent = FaceBookSignIn;
			mFacebookToggle.OnFalseEvent = FaceBookSignOut;

			mDataTransferButton.SetButtonListener(OnClick_DataTransferButton, false);

			mStrageButton.SetButtonListener(OnClick_StorageButton, false);

			_started = true;
		}
		
		/// <summary>
		/// On resume the toggle is read again from UserData.IsNotification. With notify false,
		/// UIToggle does not raise onChange, so no handler runs and nothing is saved or sent.
		/// </summary>
		void OnApplicationPause(bool pause)
		{
			if (!pause && mNotificationToggle != null)
				mNotificationToggle.Set(UserData.IsNotification, false);
		}

		public void Initialize()
		{
			BehaviourBase.SetActive(mRoot, false);
		}
		
		public bool IsReady ()
		{
			return true;
		}

		/// <summary>
		/// Ignored while already open. Otherwise it activates the root first, because
		/// StartCoroutine fails on an inactive GameObject, and then starts In.
		/// </summary>
		public void OpenSetting()
		{
			if (this._isOpen == true)
				return;
			
			if (mRoot != null && mRoot.activeSelf == false)
				BehaviourBase.SetActive(mRoot, true);
			
			StartCoroutine(In());
		}
		
		/// <summary>
		/// Mirrors OpenSetting: it is ignored while closed, and it reactivates the root if needed
		/// so the Out coroutine can run.
		/// </summary>
		public void CloseSetting()
		{
			if (this._isOpen == false)
				return;
			
			if (mRoot != null && mRoot.activeSelf == false)
				BehaviourBase.SetActive(mRoot, true);
			
			StartCoroutine(Out());
		}

		#region MainBase

		/// <summary>
		/// Waits until Start has set _started, then plays the sound and the tweens and sets the
		/// header title. The panel is marked open only at the end, so IsOpen stays false during the
		/// animation.
		/// </summary>
		override protected IEnumerator _In()
		{
			if (_isOpen)
				yield break;

			if (isInRequest)
				yield break;

			isInRequest = true;
			
			yield return new WaitWhile(() => !_started);
			
			Sound.Manager.PlayModalSE();

			if (mMainTweens != null)
			{
				yield return PlayTweensAndWait(mMainTweens);
			}

			HomeHeaderController.SetTitle(HomeHeaderController.eTitle.SETTINGS);
			
			_isOpen = true;
			
			isInRequest = false;
		}

		/// <summary>
		/// Closing counterpart of _In. It is skipped unless the panel is open and not already
		/// closing, and it plays the tweens with an extra argument of 2. _isOpen is cleared only
		/// after the tweens finish.
		/// </summary>
		override protected IEnumerator _Out()
		{
			if (_isOpen == false)
				yield break;
			
			if (isOutRequest)
				yield break;

			isOutRequest = true;
			
			Sound.Manager.PlayModalSE();

			if (mMainTweens != null)
			{
				yield return PlayTweensAndWait(mMainTweens, 2);
			}

			_isOpen = false;

			isOutRequest = false;
		}

		UITweener[] mMainTweens;

		#endregion

		#region notification

		/// <summary>
		/// When IsDeviceSettingEnabled is false, the choice is stored, saved and sent to the
		/// server. Otherwise, if Notification.Manager.IsEnabled is false, a modal is shown and the
		/// toggle goes back to off. If IsEnabled is true, nothing is stored here.
		/// </summary>
		void NotificationOn()
		{
			if (Notification.Manager.IsDeviceSettingEnabled == false)
			{
				UserData.IsNotification = true;
				UserData.Instance.Save();
				
				CallSetConfigNotification();
			}
			else
			{
				if (Notification.Manager.IsEnabled == false)
				{
			        var title = LocalizeManager.GetUi("MODAL_TITLE_0409");
			        var text =  LocalizeManager.GetUi("MODAL_MSG_0409");
		        
					// On iOS 7 the modal has only an OK button. On other systems its button calls
					// GoToAppSetting.
					if (Notification.Manager.IsiOS7)
					{
						var button = LocalizeManager.GetUi("OK");
						Common.Modal.Manager.OpenOneButton(title, text, button);
					}
					else
					{
						var button = LocalizeManager.GetUi("BUT_OSSETTINGS");
						Common.Modal.Manager.OpenOneButton(title, text, button, () => {Notification.Manager.GoToAppSetting();});
					}

					mNotificationToggle.SetValue(false);
				}
			}
		}

		/// <summary>
		/// Works like NotificationOn, but when IsDeviceSettingEnabled is true, turning
		/// notifications off is always refused: a modal is shown and the toggle is set back to on.
		/// </summary>
		void NotificationOff()
		{
			if (Notification.Manager.IsDeviceSettingEnabled == false)
			{
				UserData.IsNotification = false;
				UserData.Instance.Save();
				
				CallSetConfigNotification();
			}
			else
			{
		        var title = LocalizeManager.GetUi("MODAL_TITLE_0409");
		        var text =  LocalizeManager.GetUi("MODAL_MSG_0409");
		        var button = LocalizeManager.GetUi("OK");
		        
				Common.Modal.Manager.OpenOneButton(title, text, button);
				mNotificationToggle.SetValue(true);
			}
		}

		/// <summary>
		/// Sends one PushFlag config entry, with 1 for on and 0 for off, read from the UserData
		/// that was just updated. The request is not awaited.
		/// </summary>
		void CallSetConfigNotification()
		{
			var api = new UserSetConfig();
			api.post_data.user_config = new UserSetConfig.UserConfig[1]
			{new UserSetConfig.UserConfig(){id = (int)ConfigTypeId.PushFlag, value = UserData.IsNotification ? 1 :0}};
			
			api.Send();
		}
		#endregion
		
		#region Language

		LanguageId languageOld;

		/// <summary>
		/// Does nothing unless language switching is enabled. UserData.Language is set in every
		/// case, but Save runs only when UserData.Instance exists.
		/// </summary>
		void LanguageEnglish()
		{
			if (AppSettings.IsEnableLanguage == true)
			{
				UserData.Language = LanguageId.English;
				
				if (UserData.Instance != null)
					UserData.Instance.Save();

				StartCoroutine(RebootChangedLanguage());
			}
		}

		void LanguageJapanse()
		{
			if (AppSettings.IsEnableLanguage == true)
			{
				UserData.Language = LanguageId.Japanese;
				
				if (UserData.Instance != null)
					UserData.Instance.Save();

				StartCoroutine(RebootChangedLanguage());
			}
		}

		#endregion

		#region Audio

		void AudioOn()
		{
			UserData.IsSoundOn = true;
			
			if (UserData.Instance != null)
				UserData.Instance.Save();
		}

		void AudioOff()
		{
			UserData.IsSoundOn = false;

			if (UserData.Instance != null)
				UserData.Instance.Save();
		}

		#endregion

		#region Facebook

		/// <summary>
		/// Logs out of any existing Facebook session before Login. A null or empty user id from the
		/// callback turns the toggle back off. Otherwise _FacebookSignIn checks the account's
		/// takeover data.
		/// </summary>
		void FaceBookSignIn()
		{
			if (Facebook.Unity.FB.IsLoggedIn)
				SNS.Facebook.Logout();

			SNS.Facebook.Login((userId) => {
				if (string.IsNullOrEmpty(userId))
				{
					mFacebookToggle.SetValue(false);
				}
				else
				{
					StartCoroutine(_FacebookSignIn(userId));
				}
			});
		}

		/// <summary>
		/// bHomeSetting true skips the result message and the destroy callback. Afterwards the
		/// toggle is set from UserData.IsFacebookSignIn as it stands once the flow ends.
		/// </summary>
		IEnumerator _FacebookSignIn(string userId)
		{
			yield return Root.Modal.DataTransfer.DataTransferFromSNS(TakeoverType.Facebook, userId, ModalManager.GetSaveDataMismatchPrefab(), transform,
			                                              true);
			mFacebookToggle.SetValue(UserData.IsFacebookSignIn);
		}

		void FaceBookSignOut()
		{
			SNS.Facebook.Logout();
		}

		#endregion

		#region DataTransfer

		/// <summary>
		/// The cancel callback clears the button's toggle state so the button shows as not pressed
		/// again.
		/// </summary>
		void OnClick_DataTransferButton()
		{
			var modal = ModalManager.GetDataTransferModal();
			modal.OnClick_Cancel = () => {
				mDataTransferButton.SetToggle(false);
			};
			
			StartCoroutine(modal.In());
		}

		#endregion

		#region Storage

		/// <summary>
		/// Asks for confirmation first. Yes starts DeleteCache; No only resets the button's toggle
		/// state.
		/// </summary>
		void OnClick_StorageButton()
		{
			var title = LocalizeManager.GetUi("MODAL_TITLE_0416");
			var text = LocalizeManager.GetUi("MODAL_MSG_0416");
			var buttonText = LocalizeManager.GetUi("YES");
			var backText = LocalizeManager.GetUi("NO");
			Common.Modal.Manager.OpenYesNoText(title, text, buttonText, () => {
				StartCoroutine(DeleteCache());
			}, backText,  () => {
				mStrageButton.SetToggle(false);
			});
		}

		IEnumerator DeleteCache()
		{
			Common.Loading.Manager.On(false);

			List<string> files = new List<string>();
			files.Add("localize/*");

			yield return AssetBundles.Manager.DeleteCache(files.ToArray());
			files.Clear();

			// 画像削除
			var bookMetaDispacher = InGamePollingManager.BookMetaChache;
			if (bookMetaDispacher != null && bookMetaDispacher.book_meta != null)
			{
				if (bookMetaDispacher.book_meta.book != null)
				{
					foreach(var book in bookMetaDispacher.book_meta.book)
					{
						if (string.IsNullOrEmpty(book.thumbnail) == false)
							files.Add(book.thumbnail);				
					}
				}

				yield return null;

				if (bookMetaDispacher.book_meta.trophy != null)
				{
					foreach(var trophy in bookMetaDispacher.book_meta.trophy)
					{
						if (string.IsNullOrEmpty(trophy.off_image) == false)
							files.Add(trophy.off_image);

						if (string.IsNullOrEmpty(trophy.on_image) == false)
							files.Add(trophy.on_image);
					}
				}
			}

			var homeDataDispacher = InGamePollingManager.HomeDataChache;
			if (homeDataDispacher != null && homeDataDispacher.book_list != null && homeDataDispacher.book_list.banner_image != null)
			{
				yield return null;

				foreach(var banner in homeDataDispacher.book_list.banner_image)
				{	
					if (banner != null && string.IsNullOrEmpty(banner.image) == false)
						files.Add(banner.image);
				}
			}

			yield return GeneralImage.Manager.DeleteCache(files.ToArray());

		    Common.Loading.Manager.Off();

		    var title = LocalizeManager.GetUi("MODAL_TITLE_0417");
		    var text = LocalizeManager.GetUi("MODAL_MSG_0417");
		    var buttonText = LocalizeManager.GetUi("OK");
			var modal = Common.Modal.Manager.OpenOneButton(title, text, buttonText);
			// A destroyed Unity object compares as false, so this waits until the completion modal
			// has been destroyed.
			yield return new WaitWhile(() => modal);

			SceneManager.Load(SceneId.SceneReboot);
		}

		#endregion

		/// <summary>
		/// The language is sent to the server, and the request awaited, only when it differs from
		/// the value seen at Start. The confirmation modal and the reboot happen even when the
		/// language did not change.
		/// </summary>
		IEnumerator RebootChangedLanguage()
		{
			if (languageOld != UserData.Language)
			{
				var api = new UserSetConfig();
				api.post_data.user_config = new UserSetConfig.UserConfig[1]
				{new UserSetConfig.UserConfig(){id = (int)ConfigTypeId.Language, value = (int)UserData.Language}};

				yield return api.Send();
			}

			var title = SceneHome.GetLocalize("MODAL_TITLE_0408_LANGUAGE");
			var text = SceneHome.GetLocalize("MODAL_MSG_0408_LANGUAGE");
			var buttonText = SceneHome.GetLocalize("OK");

			var modal = Common.Modal.Manager.OpenOneButton(title, text, buttonText);
			yield return new WaitWhile(() => modal.IsOpen);

			SceneManager.Load(SceneId.SceneReboot);
		}
	}
}
