/*
 * Sets the localized loading label and shows the given thumbnail; a null texture keeps the
 * previous one.
 */
using UnityEngine;



public class ViewStartAdv : UIBase
{
	[SerializeField][ObjectSet( "Label_Loading" )]			private UILabel	labelLoading	= null;
	[SerializeField][ObjectSet( "Texture_BookThumbnail" )]	private UITexture	textureThumbnail	= null;


	public void		Init( Texture2D texture )
	{
		SetText( labelLoading, LocalizeManager.GetUi( "NOW_LOADING" ) );

		if( textureThumbnail != null && texture != null )
		{
			textureThumbnail.mainTexture = texture;
		}
	}
}
