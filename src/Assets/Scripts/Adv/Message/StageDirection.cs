/*
 * A message window for stage direction that shows a title sprite only when a name is given and
 * adjusts the title around the base class's message setup.
 */
using UnityEngine;

namespace Adv.Message
{
	/// <summary>
	/// 演出で使うメッセージウィンドウ
	/// </summary>
	public class StageDirection : Message
	{
		/// <summary>
		/// タイトルのスプライト
		/// </summary>
		[SerializeField]
		[ObjectSet("Base_Title")]
		private UISprite spriteTitle = null;

		/// <summary>
		/// タイトル表示の調整
		/// </summary>
		Common.Modal.TitleFixer fixer = new Common.Modal.TitleFixer();

		public override void StartMessage( string name, string text, Adv.Character.DisplayPos pos, FrameType frameType = FrameType.Normal )
		{
			// 名前が無かったらタイトルも出さない
			if( string.IsNullOrEmpty( name ) )
			{
				SetActive( spriteTitle, false );
				if( labelMessage != null )
				{
					labelMessage.topAnchor.absolute = -67; // タイトル余白 
				}
				// ちょっと高めがよくないので変更
				WindowScaleThresholdHeight = 86;

			}
			else
			{
				SetActive( spriteTitle, true );
			}

			fixer.Init( labelName, spriteTitle );
			// Frame type is always passed as Normal; TitleFixer is set up before and applied
			// after, so it sees the name text the base call sets.
			base.StartMessage( name, text, pos, FrameType.Normal );
			fixer.Fix();
		}
	}
}
