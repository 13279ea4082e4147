/*
 * Reads a character id and an effect number cast to FeelingType, and passes both to the main
 * controller.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>キャラにエフェクトを表示する</summary>
	public class CharaEffect : Base
	{
		private string charaId = null;
		private Adv.Character.FeelingType effectId;

		public override void SetCommand(Command cmd)
		{
			charaId = ArgNext(cmd, string.Empty);
			effectId = (Adv.Character.FeelingType)ArgNextInt(cmd, 0);
		}

		public override IEnumerator Exec()
		{
			main.SetCharaEffect(charaId, effectId);
			yield break;
		}
	}
}
