/*
 * Keeps the loading screens as children of one singleton object. On and Off create and destroy a
 * plain loading view. AdvOn creates a start-adv overlay once, then reuses it to show a new
 * thumbnail; AdvOff only hides it and DestroyAdv removes it. The end-adv view is loaded in Awake
 * and plays an animated transition over a captured texture. Static properties read the instance's
 * state, so callers never hold a reference. A caller sets AdvEndCaptureReq, and assigning
 * AdvEndTexture clears that flag to signal the capture is done; after that the manager owns the
 * texture and AdvEndOff destroys it.
 */
using UnityEngine;



namespace Common.Loading
{
	[RequireComponent( typeof( UI.Root ) )]
	public class Manager : BehaviourSingleton<Manager>
	{
		private View					view			= null;
		private ViewStartAdv			startAdv		= null;
		private Texture2D				advTexture		= null;
		private ViewEndAdv				endAdv			= null;
		private Texture					advEndTexture	= null;
		private bool					isAdvEndCaptureReq;



		/// <summary>
		/// Counts the start-adv overlay even while AdvOff has only hidden it, because the object is
		/// kept until DestroyAdv clears startAdv.
		/// </summary>
		public static bool IsVisible { get { return Instance.view != null || Instance.startAdv != null; } }
		public static ViewStartAdv StartAdv { get { return Instance.startAdv; } }
		public static Texture2D AdvTexture { get { return Instance.advTexture; } }
		public static ViewEndAdv EndAdv { get { return Instance.endAdv; } }
		public static Texture AdvEndTexture { get { return Instance.advEndTexture; } set { Instance.advEndTexture = value; Instance.isAdvEndCaptureReq = false; } }
		public static Progress Progress { get { return Instance.view != null ? Instance.view.progress : null; } }
		public static bool AdvEndCaptureReq { get { return Instance.isAdvEndCaptureReq; } set { Instance.isAdvEndCaptureReq = value; } }



		protected override void		Awake()			{ base.Awake(); if( endAdv == null ) { var res = Resources.Load<GameObject>( "Common/Screen_Loading_EndAdv" ); endAdv = Instantiate<ViewEndAdv>( res, transform ); } }
		protected override void		OnDestroy()		{ if( endAdv != null ) { Destroy( endAdv.gameObject ); endAdv = null; } advEndTexture = null; base.OnDestroy(); }




		/// <summary>
		/// Creates the view only when none exists, so a second call with a different bVisibleBg
		/// changes nothing until Off is called. True loads the prefab with a background and hooks
		/// its submit sound; false loads the black variant.
		/// </summary>
		public static void On( bool bVisibleBg = false )
		{
			var manager = Instance;
			if( !manager.view )
			{
				var res = Resources.Load<GameObject>( bVisibleBg ? "Common/Screen_Loading" : "Common/Screen_Loading_Black" );
				if( res != null )
				{
					manager.view = Instantiate<View>( res, manager.transform );
					if( manager.view != null && bVisibleBg ) { manager.view.SetEventListener(); }
				}
			}
		}

		public static void Off()
		{
			var manager = Instance;
			if( manager.view )
			{
				Destroy( manager.view.gameObject );
				manager.view = null;
			}
		}

		/// <summary>
		/// Each call replaces the stored texture and the thumbnail and shows the overlay again,
		/// even if it was already visible.
		/// </summary>
		public static void AdvOn( Texture2D texture )
		{
			var manager = Instance;
			if( manager.startAdv == null )
			{
				var res = Resources.Load<GameObject>( "Common/Screen_Loading_StartAdv" );
				manager.startAdv = Instantiate<ViewStartAdv>( res, manager.transform );
			}
			manager.advTexture = texture;
			manager.startAdv.Init( texture );
			SetActive( manager.startAdv, true );
		}

		public static void AdvOff()
		{
			var manager = Instance;
			if( manager.startAdv != null )
			{
				SetActive( manager.startAdv, false );
			}
		}

		public static void DestroyAdv()
		{
			var manager = Instance;
			if( manager.startAdv != null )
			{
				Destroy( manager.startAdv.gameObject );
				manager.startAdv = null;
			}
			manager.advTexture = null;
		}

		/// <summary>
		/// Runs In as a coroutine on the manager; In waits until IsEnablePlayNextAnimation is set
		/// before the clip plays.
		/// </summary>
		public static void AdvEndOn()
		{
			var manager = Instance;
			StartCoroutineByInstance( manager.endAdv.In( manager.advEndTexture ) );
		}

		/// <summary>
		/// Hides the end view first, then destroys the captured texture, which the manager owns
		/// once it is assigned through AdvEndTexture.
		/// </summary>
		public static void AdvEndOff()
		{
			var manager = Instance;
			if( manager.endAdv != null )
			{
				manager.endAdv.Out();
			}
			if( manager.advEndTexture != null )
			{
				Destroy( manager.advEndTexture );
			}
			manager.advEndTexture = null;
		}

		/// <summary>
		/// Returns false when the end view is missing; otherwise the view reports whether it is
		/// active and playing.
		/// </summary>
		public static bool IsAnimationAdvEnd()
		{
			var manager = Instance;
			if( manager.endAdv == null ) { return false; }
			return manager.endAdv.IsAnimation();
		}
	}
}
