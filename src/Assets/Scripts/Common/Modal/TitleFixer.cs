/*
 * Resizes a modal title's backing sprite to fit its label. Init must be called before Fix, and Fix
 * does nothing while either part is null. The coroutine waits two frames before reading the
 * label's size. A label taller than 1.5 times its font size gets the maximum size. Otherwise the
 * width grows once the label passes 340: a 400 wide label gives 408 + 400 - 340 = 468, and a 200
 * wide one gives 268, clamped up to 408.
 */
using UnityEngine;

namespace Common.Modal
{
	public class TitleFixer
	{
		UILabel label;
		UISprite baseSprite;

		const int minBaseWidth = 408;
		const int maxBaseWidth = 682;
		const int maxBaseHeight = 96;
		const int scaleStartLabelWidth = 340;


		public TitleFixer(){
		}

		public void Init(  UILabel _label , UISprite _sprite )
		{

			label = _label;
			baseSprite = _sprite;

		}


		public void Fix(){
		
			if( label == null || baseSprite == null ){
				return;
			}

			// Runs on the scene manager's instance, so the resize still happens after the modal's
			// own coroutines stop.
			SceneManager.StartCoroutineByInstance( _Fix() );

		}

		private System.Collections.IEnumerator _Fix(){


			yield return null;  yield return null;



			if( label.height > label.fontSize * 1.5f ){

				baseSprite.width  = maxBaseWidth;
				baseSprite.height = maxBaseHeight;

				yield break;

			}

			int w = minBaseWidth + label.width - scaleStartLabelWidth;

			w = Mathf.Clamp( w , minBaseWidth , maxBaseWidth );

			baseSprite.width = w;

			yield break;

		}


		public bool IsSpriteExtended(){

			return ( label.height > label.fontSize * 1.5f );

		}

		public static bool IsSpriteExtended( UILabel lbl ){

			return ( lbl.height > lbl.fontSize * 1.5f );

		}


		
	}
}
