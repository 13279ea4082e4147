/*
 * Plays the sound effect seId when the button is clicked; an id of zero or below plays nothing.
 */
using UnityEngine;

namespace Sound
{
	/// <summary>
	/// ボタンを押した時に鳴らす SE
	/// </summary>
	public class ButtonInfo : MonoBehaviour
	{
		public enum eType
		{
			tap = 1,
			decide = 2,
			favorite = 4,
			close = 5,
		}

		public int seId;

		void OnClick()
		{
			if( seId > 0 ) { Manager.PlaySE( seId ); }
		}
	}
}
