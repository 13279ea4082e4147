/*
 * Shows a tutorial panel that opens with tween group 1, waits for a click reported through
 * Main.IsClick, then closes with tween group 2 and destroys itself. Init must run before the Open
 * coroutine, because Open reads the Main that Init stores.
 */
using UnityEngine;
using System.Collections;
using Fabric.Crashlytics;

namespace Adv.Modal
{
	public class Tutorial : UIBase
	{
		[ObjectSet("Label_Title")]
		[SerializeField] private UILabel labelTitle;
		[ObjectSet("Label_Text")]
		[SerializeField] private UILabel labelText;
		[ObjectSet("Base_Title")]	[SerializeField] private UISprite spriteTitle;
		[ObjectSet("Label_Title")]			[SerializeField] private Message.GeneralImageManager mngTitle;
		[ObjectSet("Label_Text")]			[SerializeField] private Message.GeneralImageManager mngText;
		[ObjectSet("Screen_cover")]	[SerializeField] private BoxCollider2D colliderScreenCover;

		private Main main;
		private UITweener[] tweens;

		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		#region Lifecycle
		void Awake()
		{
			//基礎見た目関わる所を初期化
			fixer.Init(labelTitle, spriteTitle);
		}
		#endregion

		public void Init(Main _main, string title, string text)
		{
			main = _main;

			SetText(labelTitle, title);
			SetText(labelText, text);
			fixer.Fix();
		}

		public IEnumerator Open()
		{
			if (tweens == null)
			{
				// Tweeners are gathered once, inactive children included, and reused on later
				// calls.
				tweens = gameObject.GetComponentsInChildren<UITweener>(true);
			}
			if (mngTitle != null)
			{
				mngTitle.SetImagePos();
				// Image creation runs as its own coroutine and is not awaited, so the open tween
				// starts without waiting for the images.
				StartCoroutine(mngTitle.CreateGeneralImages(true));
			}
			if (mngText != null)
			{
				mngText.SetImagePos();
				StartCoroutine(mngText.CreateGeneralImages(true));
			}
			
			yield return PlayTweensAndWait(tweens, 1);

			BehaviourBase.SetEnable(colliderScreenCover, false);

			// クリック待ち
			main.IsClick = false;
			// IsClick was cleared just above so that a click made earlier does not end this wait
			// immediately.
			yield return new WaitWhile(() => !main.IsClick);
			
			yield return PlayTweensAndWait(tweens, 2);

			Destroy(gameObject);
		}
	}
}
