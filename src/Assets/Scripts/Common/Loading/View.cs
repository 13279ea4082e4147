using UnityEngine;



namespace Common.Loading
{
	public class View : BehaviourBase
	{
		public AudioClip				se				= null;
		[ObjectSet( "Bg" )]				public UISprite			spriteBg		= null;
		[ObjectSet( "set" )]			public UIEventListener	eventListener	= null;
		[ObjectSet( "Loading_Gauge" )]	public Progress			progress		= null;
		[SerializeField][ObjectSet( "Label_Copyright" )] private UILabel	labelCopyright	= null;


		private void		Awake()	{ UIBase.SetText( labelCopyright, LocalizeManager.GetUi( "LOGO_COPYRIGHT" ) ); }
		/// <summary>
		/// The submit sound is attached only when both the listener and the clip are set; otherwise
		/// submit plays nothing.
		/// </summary>
		public void			SetEventListener() { if( eventListener != null && se != null ) { eventListener.onSubmit = ( go ) => { Sound.Manager.PlaySE( 0, se ); }; } }
	}
}
