/*
 * Wraps a modal button prefab that has separate on and off labels. It forwards text, colour,
 * click, sound, enabled, toggle and collider settings to the NGUI parts found under it, and skips
 * any part that is missing. Awake records the labels' starting colours so RevertDefaultTextColor
 * can undo SetTextColor calls.
 */
using UnityEngine;



namespace Common.Modal
{
	public class Button : UIBase
	{
		[SerializeField][ObjectSet( "base_on/LabelText" )]	private UILabel labelOn = null;
		[SerializeField][ObjectSet( "base_off/LabelText" )]	private UILabel labelOff = null;
		[SerializeField][ObjectSet()] private UIButton button	= null;
		[SerializeField][ObjectSet()] private UIPlayTween playTween	= null;
		[SerializeField][ObjectSet()] private UIToggle toggle	= null;
		[SerializeField][ObjectSet()] private BoxCollider2D buttonCollider	= null;

		private Color	defaultLabelColorOn;
		private Color	defaultLabelColorOff;



		private void	Awake()
		{
			// White is stored when a label is absent, though reverting then has nothing to colour.
			defaultLabelColorOn	= labelOn != null ? labelOn.color : Color.white;
			defaultLabelColorOff = labelOff != null ? labelOff.color : Color.white;
		}

		public void		SetText( string text ) { SetText( labelOn, text ); SetText( labelOff, text ); }
		public void		SetTextColor( Color color ) { SetTextColor( labelOn, color ); SetTextColor( labelOff, color ); }
		public void		SetTextOnColor( Color color ) { SetTextColor( labelOn, color ); }
		public void		SetTextOffColor( Color color ) { SetTextColor( labelOff, color ); }
		public void		RevertDefaultTextColor() { SetTextColor( labelOn, defaultLabelColorOn ); SetTextColor( labelOff, defaultLabelColorOff ); }
		public void		SetButtonListener( EventDelegate.Callback callback, bool bOneShot = false ) { SetButtonListener( button, callback, bOneShot ); }
		/// <summary>
		/// EventDelegate.Set replaces earlier finished handlers, and oneShot removes this one after
		/// it fires once. Returns false when there is no play tween or nothing was added.
		/// </summary>
		public bool		SetPlayTweenFinished( EventDelegate.Callback onFinished ) { if( playTween != null ) { var ed = EventDelegate.Set( playTween.onFinished, onFinished ); if( ed != null ) { ed.oneShot = true; return true; } } return false; }
		public void		SetButtonSE( int seId ) { SetButtonSE( button, seId ); }
		public void		SetButtonEnabled( bool flag ) { if( button != null ) { button.isEnabled = flag; } }
		public void		SetToggle( bool flag ) { if( toggle != null ) { toggle.value = flag; } }
		public void		SetColliderEnabled( bool flag ) { SetEnable( buttonCollider, flag ); }
		/// <summary>
		/// Play(true) runs the tween forward.
		/// </summary>
		public void		PlayTween() { if( playTween != null ) { playTween.Play( true ); } }
	}
}
