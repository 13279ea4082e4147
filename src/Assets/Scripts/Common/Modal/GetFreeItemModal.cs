/*
 * Shows a modal confirming that a free item was received. Before opening, the caller sets Settings
 * and, optionally, an exit callback. _In waits for IsReady and reveals the panel. It fills the
 * message and icon by item type, sets the title and lets TitleFixer size its backing, hooks OK,
 * and plays the tweens with group 1. _Out plays group 2 and then runs the exit callback. The panel
 * is hidden in Awake so nothing shows before _In fills it.
 */
using System.Collections;
using UnityEngine;


namespace Common.Modal
{
	public class GetFreeItemModal : Home.Modal.ModalBase
	{

		/// <summary>
		/// item_id chooses the message and icon; get_count is formatted into the message and shown
		/// as the number.
		/// </summary>
		public struct Option
		{
			public Network.ItemId item_id;
			public long get_count;
			public Option(Network.ItemId item_id, long get_count)
			{
				this.item_id = item_id;
				this.get_count = get_count;
			}
		}

		protected override string	ViewName	{ get { return "無償アイテム取得確認モーダル"; } }


		[SerializeField][ObjectSet("set")]						private UIPanel mRootPanel;
		[SerializeField][ObjectSet("Modal")]					private GameObject mModalObj;
		[SerializeField][ObjectSet("Modal/Label_Title")]		private UILabel mTitleLbl;
		[SerializeField][ObjectSet("Modal/Label_Text")]			private UILabel mTextLbl;
		[SerializeField][ObjectSet("Modal/Image")]				private UITexture mTexture;
		[SerializeField][ObjectSet("Modal/Label_GiveNumber")]	private UILabel mGiveNumberLbl;
		[SerializeField][ObjectSet("Modal/Label_GiveNumber/Icon_Reward")]	private	UISprite	mIconSprite;
		[SerializeField][ObjectSet("Modal/Label_GiveNumber/Icon_Reward/Label_Free")]		private UILabel mFreeLbl;
		[SerializeField][ObjectSet("Base_Title")]				private UISprite spriteTitle;
		[SerializeField][ObjectSet("Modal/Button_OK")]			private UIButton mOkButton;
		[SerializeField][ObjectSet("Modal/Button_OK/base_on/Label_OK_on")]	private UILabel mOkButtonOnLbl;
		[SerializeField][ObjectSet("Modal/Button_OK/base_off/Label_OK_off")]private UILabel mOkButtonOffLbl;
		[SerializeField][ObjectSet("Screen_cover")]				private GameObject mFadeObj;

		private UITweener[] mTweens;

		private TitleFixer fixer = new TitleFixer( );

		private System.Action _onExitFinished;

		public Option Settings { get; set; }

		private void Awake()
		{

			fixer.Init(mTitleLbl, spriteTitle);
			// Awake clears isStarted and Start sets it.
			isStarted = false;
			mTweens = GetComponentsInChildren<UITweener>();

			SetActive(mRootPanel, false);

		}



		private void Start()
		{
			isStarted = true;
		}




		protected override void OnDestroy() { base.OnDestroy(); }


		public void SetOnExitFinished( System.Action cb ){
			_onExitFinished = cb;
		}


		protected override IEnumerator _In()
		{
			yield return new WaitWhile(() => !IsReady());

			SetActive(mRootPanel, true);

			// Only Key and Diamond set the message and icon. For other ids the text and icon stay
			// as in the prefab, while the count and title still update.
			if (Settings.item_id == Network.ItemId.Key)
			{
				string desc = LocalizeManager.GetUi("MODAL_MSG_0505_KEY");
				mTextLbl.text = string.Format(desc, Settings.get_count);
				mIconSprite.spriteName = "common_icon_paths";
			}
			else if (Settings.item_id == Network.ItemId.Diamond)
			{
				string desc = LocalizeManager.GetUi("MODAL_MSG_0505_DIAMOND");
				mTextLbl.text = string.Format(desc, Settings.get_count);
				mIconSprite.spriteName = "common_icon_diamond";
			}

			mGiveNumberLbl.text = Settings.get_count.ToString();

	
			mTitleLbl.text = LocalizeManager.GetUi("MODAL_TITLE_0505");
			fixer.Fix();

			// Not one shot, so the listener stays hooked for later clicks.
			SetButtonListener(mOkButton, OnClick_OkButton , false );

			Sound.Manager.PlayModalSE();

			if (mTweens != null){
				// Passes tween group 1 here and group 2 in _Out.
				yield return PlayTweensAndWait(mTweens, 1);
			}

		}

		protected override IEnumerator _Out()
		{

			Sound.Manager.PlayModalSE();

			if (mTweens != null){
				yield return PlayTweensAndWait(mTweens, 2);
			}

			// The callback runs only after the exit tweens finish.
			if( _onExitFinished != null ){
				_onExitFinished();
			}

		}



		private void OnClick_OkButton()
		{
			StartCoroutine(Out());
		}

		/// <summary>
		/// The fade cover and back button close the modal the same way as OK.
		/// </summary>
		private void OnClickFadeButton()
		{
			StartCoroutine(Out());
		}

		private void BackButtonEvent()
		{
			StartCoroutine(Out());
		}

	}
}
