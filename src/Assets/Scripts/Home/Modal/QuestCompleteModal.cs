/*
 * Shows the reward popup for a cleared quest. Initialize fills the title, the message and up to
 * two reward lines from the quest data. _In then waits for IsReady, shows the root panel, wires
 * the OK button and the screen cover, and plays tween group 1. Closing goes through Out, whose
 * _Out plays the modal sound and tween group 2. The OK button runs the caller's OnClickOkButton
 * callback before closing, while the cover button closes without it.
 */
namespace Home.Modal
{
	using UnityEngine;
	using Common.Modal;

	public class QuestCompleteModal :ModalBase
	{
		[SerializeField, ObjectSet("set")]
		private UIPanel mRootPanel;
		[SerializeField, ObjectSet("Modal")]
		private GameObject mModalObj;
		[SerializeField, ObjectSet("Modal/Label_Title")]
		private UILabel mTitleLbl;
		[SerializeField, ObjectSet("Modal/Label_Text")]
		private UILabel mTextLbl;
		[SerializeField, ObjectSet("Modal/Label_GiveNumber")]
		private UILabel mGiveNumberLbl;
		[SerializeField, ObjectSet("Modal/Label_GiveNumber/Icon_Reward")]
		private UISprite mGiveNumberIconSprite;
		[SerializeField, ObjectSet("Modal/Label_GiveNumber_Bonus")]
		private UILabel mGiveNumberBonusLbl;
		[SerializeField, ObjectSet("Modal/Label_GiveNumber_Bonus/Icon_Reward")]
		private UISprite mGiveNumberBonusIconSprite;
		[SerializeField, ObjectSet("Modal/Button_OK")]
		private UIButton mOkButton;
        [SerializeField, ObjectSet("Screen_cover_anime")]
		private GameObject mFadeObj;
		[SerializeField, ObjectSet("Screen_cover_anime/Screen_cover")]
		private UIButton mFadeButton;
        [SerializeField, ObjectSet("Base_Title")]
        private UISprite spriteTitle;

        private UITweener[] mTweens;
        private bool _initialized;
		private System.Action _onCilckOkButton;

        /// <summary>
        /// Adjusts the title label and the base sprite together. Awake binds them, and Initialize
        /// calls Fix only after the title text is set, so the adjustment works on the final text.
        /// </summary>
        TitleFixer fixer = new TitleFixer();


		private readonly string PATH_ICON_NAME = "common_icon_paths";
		private readonly string DIAMOND_ICON_NAME = "common_icon_diamond";

		public bool Initialized { get { return _initialized; } }
		public System.Action OnClickOkButton { set { _onCilckOkButton = value; } }

		protected override string ViewName { get { return "クエスト報酬獲得モーダル"; } }

		void Awake ()
		{
			_initialized = false;
			isStarted = false;
			
			// Collected once at wake so that opening (group 1) and closing (group 2) both play
			// from the same tween set.
			mTweens = GetComponentsInChildren<UITweener>(gameObject);
			// Kept hidden until _In turns the panel on after the modal is ready.
			SetActive(mRootPanel, false);

            fixer.Init(mTitleLbl, spriteTitle);
		}

		void Start ()
		{
			isStarted = true;
		}

        public void Initialize(Network.Api.InfoGetNoticeQuest.ClearQuest quest)
        {
			// タイトル

			string title = SceneHome.GetLocalize("MODAL_TITLE_0603");
			mTitleLbl.text = title;
			
			// The localized message is a format string whose {0} slot receives the quest's own
			// text.
			string text = string.Format(SceneHome.GetLocalize("MODAL_MSG_0603"), quest.text);
			mTextLbl.text = text;

			
            fixer.Fix();

            // 表示させるアイテム情報の登録
            if (quest.item != null && quest.item.Length > 0)
			{
				SetGiveNumber(quest.item[0].item_id, quest.item[0].count);
				if (quest.item.Length > 1)
				{
					SetGiveNumer02(quest.item[1].item_id, quest.item[1].count);
				}
				else
				{
					SetGiveNumer02(0, 0);
				}
			}
			_initialized = true;
        }
		
		protected override System.Collections.IEnumerator _In ()
		{
			yield return new WaitWhile(() => !IsReady());
			SetActive(mRootPanel, true);
            SetButtonListener(mOkButton, OnClick_OkButton, false);	
            SetButtonListener(mFadeButton, OnClick_FadeButton, false);
            SetButtonSE(mFadeButton, 0);
			Sound.Manager.PlayModalSE();

			if ( mTweens != null )
			{
				yield return PlayTweensAndWait(mTweens, 1);
			}

        }

		protected override System.Collections.IEnumerator _Out ()
		{
			Sound.Manager.PlayModalSE();
			if (mTweens != null )
			{
				yield return PlayTweensAndWait(mTweens, 2);
			}
		}

		private void SetGiveNumber(int item_id, int num)
		{
			if(mGiveNumberLbl == null)
				return;


			// Only the key and diamond ids change the icon, and any other id leaves the sprite
			// name as it was. For example, a reward of 5 diamonds shows the diamond icon and "+5".
			if(item_id == (int)Network.ItemId.Key)
			{
				mGiveNumberIconSprite.spriteName = PATH_ICON_NAME;
			}
			else if(item_id == (int)Network.ItemId.Diamond)
			{
				mGiveNumberIconSprite.spriteName = DIAMOND_ICON_NAME;
			}

			mGiveNumberLbl.text = string.Format("+{0}", num);
		}

		private void SetGiveNumer02(int item_id, int num)
		{
			// A count of zero or less hides the bonus line and a positive count shows it. The
			// activeSelf checks mean SetActive is only called when the state actually changes.
			// Icon and text are still written either way.
			if(num <= 0)
			{
				if( mGiveNumberBonusLbl.gameObject.activeSelf == true)
					SetActive(mGiveNumberBonusLbl, false);
			}
			else if(mGiveNumberBonusLbl.gameObject.activeSelf == false)
				SetActive(mGiveNumberBonusLbl, true);

			if(item_id == (int)Network.ItemId.Key)
			{
				mGiveNumberBonusIconSprite.spriteName = PATH_ICON_NAME;
			}
			else if(item_id == (int)Network.ItemId.Diamond)
			{
				mGiveNumberBonusIconSprite.spriteName = DIAMOND_ICON_NAME;
			}
			

			mGiveNumberBonusLbl.text = string.Format("+{0}", num);
		}

		private void OnClick_OkButton ()
		{

			// The caller's callback runs before Out is started.
			if ( _onCilckOkButton != null )
			{
				_onCilckOkButton.Invoke();
			}

			StartCoroutine(Out());
		}

		private void OnClick_FadeButton ()
		{
			StartCoroutine(Out());
		}
		
		/// <summary>
		/// Closes the same way as the screen cover, without running the OK callback.
		/// </summary>
		private void BackButtonEvent ()
		{
			StartCoroutine(Out());
		}
	}
}
