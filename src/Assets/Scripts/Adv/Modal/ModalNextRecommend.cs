/*
 * Shows a localized prompt about moving on to the next chapter, with No and Next buttons. Awake
 * fills the fixed texts, and Init then adds the book line and wires the buttons. Either button
 * runs its public callback before the modal closes itself, and the crash-report view pushed in
 * Awake is popped just before the object is destroyed.
 */
using UnityEngine;
using Fabric.Crashlytics;
using Common;

namespace Adv.Modal
{
	public class NextRecommend : UIBase
	{
		[ObjectSet("Label_Title")]
		[SerializeField] private UILabel labelTitle;
		[ObjectSet("Label_Text")]
		[SerializeField] private UILabel labelText;
		[ObjectSet("Label_BookTitle")]
		[SerializeField] private UILabel labelBookTitle;
		[ObjectSet("Base_Title")]			[SerializeField] private UISprite spriteTitle;

		[ObjectSet("Button_NO")]			[SerializeField] private Common.Modal.Button buttonNo;
		[ObjectSet("Button_Next")]			[SerializeField] private Common.Modal.Button buttonNext;

		public System.Action OnClickNo;
		public System.Action OnClickNext;

		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		#region Lifecycle
		void Awake()
		{
            Crashlytics.PushView("次巻推奨警告モーダル");

			//基礎見た目関わる所を初期化
			fixer.Init(labelTitle, spriteTitle);
			SetText(labelTitle, SceneAdv.GetLocalize("MODAL_TITLE_0313"));
			SetText(labelText, SceneAdv.GetLocalize("MODAL_MSG_0313"));
			SetText(labelBookTitle, string.Empty);
			buttonNo.SetText(SceneAdv.GetLocalize("BUT_NO_0313"));
			buttonNext.SetText(SceneAdv.GetLocalize("BUT_CHAPTER_NEXT"));
			fixer.Fix();
		}
		#endregion

		/// <summary>
		/// Call after Awake; bookName and chapterNo go to the localized format string as its first
		/// and second arguments.
		/// </summary>
		public void Init(string bookName, int chapterNo)
		{
			SetText(labelBookTitle, string.Format(SceneAdv.GetLocalize("MODAL_MSG_0313_2"), bookName, chapterNo));
			buttonNo.SetButtonListener(() =>
			{
				if (OnClickNo != null) OnClickNo();
				SetOut(buttonNo);
			}, true);
			buttonNext.SetButtonListener(() =>
			{
				if (OnClickNext != null) OnClickNext();
				SetOut(buttonNext);
			}, true);
		}

		private void SetOut(Common.Modal.Button button)
		{
			// When the button has a close tween, teardown waits for it to finish; a false return
			// means it has none, so teardown runs at once below.
			bool hasTween = button.SetPlayTweenFinished(() =>
			{
                Crashlytics.PopView();
                Destroy(gameObject);
			});

			if (!hasTween)
			{
				Crashlytics.PopView();
                Destroy(gameObject);
			}
		}
	}
}
