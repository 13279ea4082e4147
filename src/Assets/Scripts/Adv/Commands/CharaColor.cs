/*
 * Tints a character. A color code longer than five characters is parsed by NGUI; anything shorter
 * keeps white. The color goes into chapter data when read and, on execution, onto the frame if one
 * exists.
 */
using System.Collections;

namespace Adv.Commands
{
	public class CharaColor : Base
	{
		private string charaId = null;
		private UnityEngine.Color color = UnityEngine.Color.white;

		public override void SetCommand(Command cmd)
		{
			charaId = ArgNext(cmd, string.Empty);
			string code = ArgNext(cmd, string.Empty);
			if (code.Length > 5) color = NGUIText.ParseColor(code, 0);

			var cd = main.chapterDataManager.CharacterData;
			Adv.Data.Chapter.Character.Data d = cd.Get(charaId);
			d.Color = color;
		}

		public override IEnumerator Exec()
		{
			CharaFrame f = null;
			if (main.charaFrames.TryGetValue(charaId, out f))
			{
				f.Chara.Color = color;
			}

			yield break;
		}
	}
}
