/*
 * Drives one modal dialog. Awake raises the panel depth by the number of modals already alive, so
 * later modals draw above earlier ones; the static count falls again in OnDestroy. Start disables
 * all button colliders and plays the modal sound. After one frame it waits for every tween in
 * group 1 to stop before enabling the colliders, so clicks can't land during the entry animation.
 * Each Set*Button method shows one button layout and hides the rest. A click plays the modal sound
 * and runs the caller's callback once, and when the button's play tween finishes, OnFinished
 * destroys the dialog.
 */
using Adv.Message;
using System.Collections;
using UnityEngine;



namespace Common.Modal
{
	public class Object : UIBase
	{
		[SerializeField][ObjectSet( "set" )]			private UIPanel panel					= null;
		[SerializeField][ObjectSet( "Label_Title" )]	private UILabel labelTitle				= null;
		[SerializeField][ObjectSet( "Label_Text" )]		private UILabel labelText				= null;
		[SerializeField][ObjectSet( "Base_Title" )]		private UISprite spriteTitle				= null;
		[SerializeField][ObjectSet( "Button_Check_R" )]	private Button buttonCheckR				= null;
		[SerializeField][ObjectSet( "Button_Cancel_L" )]private Button buttonCancelL			= null;
		[SerializeField][ObjectSet( "Button_Text_R" )]	private Button buttonTextR				= null;
		[SerializeField][ObjectSet( "Button_Text_L" )]	private Button buttonTextL				= null;
		[SerializeField][ObjectSet( "Button_Text_Center" )]	private Button buttonTextCenter		= null;

		private bool bDestroy;

		private TitleFixer fixer = new TitleFixer( );

		/// <summary>
		/// True from Awake until a button's tween finishes.
		/// </summary>
		public bool IsOpen { get; private set; }

		private static int count = 0;
		public static int ModalCount { get { return count; } }



		private void Awake()
		{
			IsOpen = true;
			if( panel != null )
				panel.depth += count;
			count++;
			fixer.Init(labelTitle, spriteTitle);
		}

		private IEnumerator Start()
		{
			Button[] buttons = { buttonCheckR, buttonCancelL, buttonTextR, buttonTextL, buttonTextCenter };
			foreach( var b in buttons ){ if( b != null ) { b.SetColliderEnabled( false ); } }
			Sound.Manager.PlayModalSE();
			yield return null;

			var tw = this.GetComponentsInChildren<UITweener>();
			foreach( var twn in tw )
			{
				// Waits on each group 1 tween in turn; tweens already disabled pass at once.
				if( twn != null && twn.tweenGroup == 1 ) { yield return new WaitWhile( () => twn.enabled ); }
			}

			foreach( var b in buttons ) { if( b != null ) { b.SetColliderEnabled( true ); } }

			yield break;
		}

		protected override void OnDestroy() { base.OnDestroy(); count--; }

		public Object SetTitleAndText( string title, string text )
		{
			SetText( labelTitle, title );
			SetText( labelText, text );
			fixer.Fix();
			return this;
		}

		public Object SetYesNoSprite( EventDelegate.Callback onClickCheck, EventDelegate.Callback onClickCancel )
		{
			// Listeners are one shot, and SetCallback adds the modal sound in front of the
			// caller's callback.
			buttonCheckR.SetButtonListener( SetCallback( onClickCheck ), true );
			buttonCancelL.SetButtonListener( SetCallback( onClickCancel ), true );
			// Only the right button gets the decide sound; the left keeps whatever the prefab
			// sets.
			buttonCheckR.SetButtonSE( (int)Sound.ButtonInfo.eType.decide );
			// Both tweens end in OnFinished, so the dialog closes whichever button is pressed.
			buttonCheckR.SetPlayTweenFinished( OnFinished );
			buttonCancelL.SetPlayTweenFinished( OnFinished );

			SetActive( buttonCheckR, true );
			SetActive( buttonCancelL, true );
			SetActive( buttonTextR, false );
			SetActive( buttonTextL, false );
			SetActive( buttonTextCenter, false );

			return this;
		}

		public Object SetYesNoText( string textR, EventDelegate.Callback onClickR, string textL, EventDelegate.Callback onClickL )
		{
			buttonTextR.SetText( textR );
			buttonTextL.SetText( textL );
			buttonTextR.SetButtonListener( SetCallback( onClickR ), true );
			buttonTextL.SetButtonListener( SetCallback( onClickL ), true );
			buttonTextR.SetButtonSE( (int)Sound.ButtonInfo.eType.decide );
			buttonTextR.SetPlayTweenFinished( OnFinished );
			buttonTextL.SetPlayTweenFinished( OnFinished );

			SetActive( buttonCheckR, false );
			SetActive( buttonCancelL, false );
			SetActive( buttonTextR, true );
			SetActive( buttonTextL, true );
			SetActive( buttonTextCenter, false );

			return this;
		}

		public Object SetOneButton( string text, EventDelegate.Callback onClick )
		{
			buttonTextCenter.SetText( text );
			buttonTextCenter.SetButtonListener( SetCallback( onClick ), true );
			buttonTextCenter.SetButtonSE( (int)Sound.ButtonInfo.eType.decide );
			buttonTextCenter.SetPlayTweenFinished( OnFinished );

			SetActive( buttonCheckR, false );
			SetActive( buttonCancelL, false );
			SetActive( buttonTextR, false );
			SetActive( buttonTextL, false );
			SetActive( buttonTextCenter, true );

			return this;
		}

		public Object SetNoButton()
		{
			SetActive( buttonCheckR, false );
			SetActive( buttonCancelL, false );
			SetActive( buttonTextR, false );
			SetActive( buttonTextL, false );
			SetActive( buttonTextCenter, false );

			return this;
		}

		public IEnumerator LoadTextIcon( string text )
		{
			labelText.text = text;
			// Needs a GeneralImageManager on the text label; the text is set first so the images
			// are placed for it.
			var imageManager = labelText.GetComponent<GeneralImageManager>();
			imageManager.SetImagePos();
			yield return imageManager.CreateGeneralImages( false );
			imageManager.SetActiveAllObjects( true );
		}

		private void OnFinished()
		{
			IsOpen = false;
			// bDestroy stops a second finished tween from calling Destroy again.
			if( !bDestroy )
			{
				bDestroy = true;
				Destroy( gameObject );
			}
		}

		private EventDelegate.Callback SetCallback( EventDelegate.Callback callback )
		{
			// A null callback is allowed; only the sound plays.
			return () => { Sound.Manager.PlayModalSE(); if( callback != null ) { callback(); } };
		}
	}
}
