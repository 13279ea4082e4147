/*
 * Plays an end transition over a captured texture. In assigns the texture, shows the object, and
 * waits until something else sets IsEnablePlayNextAnimation before playing. A submit during that
 * wait stops the clip and records its time, which In restores so playback resumes from there. Out
 * stops and rewinds the clip, clears the texture and hides the object.
 */
using System.Collections;
using UnityEngine;



public class ViewEndAdv : UIBase
{
	[SerializeField][ObjectSet( "set" )]								private Animation		animation		= null;
	[SerializeField][ObjectSet( "set/Page1/Page1_RotationX_pos/Page1_RotationY_pos/Page1_Scale_pos/Texture_Page1" )]	private UITexture		texture			= null;
	[SerializeField][ObjectSet( "set/Page2/Page2_RotationX_pos/Page2_RotationY_pos/Page2_Scale_pos/Centering/Mask/Loading/Label_Copyright" )] private UILabel labelCopyright	= null;
	[SerializeField][ObjectSet( "set" )]								private UIEventListener	eventListener	= null;

	private float animationTime;



	public bool IsEnablePlayNextAnimation { get; set; }



	private void		Awake()
	{
		SetText( labelCopyright, LocalizeManager.GetUi( "LOGO_COPYRIGHT" ) );

		eventListener.onSubmit = delegate
		{
			// Only the first submit records a time, because a stored time above 0 blocks later
			// ones until Out resets it.
			if( animationTime <= 0 && !IsEnablePlayNextAnimation )
			{
				animationTime	= animation[animation.clip.name].time;
				animation.Stop();
			}
		};
		SetActive( gameObject, false );
	}

	/// <summary>
	/// Out runs on destroy too, so the texture reference is dropped with the view.
	/// </summary>
	protected override void		OnDestroy()		{ Out(); base.OnDestroy(); }



	public IEnumerator	In( Texture capture )
	{
		IsEnablePlayNextAnimation	= false;
		texture.mainTexture			= capture;
		if( !gameObject.activeSelf ) { SetActive( gameObject, true ); }

		yield return new WaitWhile( () => !IsEnablePlayNextAnimation );

		if( animationTime > 0 ) { animation[animation.clip.name].time = animationTime; }
		animation.Play();

	}
	public void					Out()
	{
		animation.Stop();
		animation[animation.clip.name].time	= 0;
		animationTime						= 0;

		if( texture != null ) { texture.mainTexture = null; }
		if( gameObject.activeSelf ) { SetActive( gameObject, false ); }
	}

	public bool					IsAnimation()
	{
		// A hidden view always reports that it is not animating.
		if( !gameObject.activeSelf ) { return false; }
		if( animation == null ) { return false; }
		return animation.isPlaying;
	}

}
