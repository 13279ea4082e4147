/*
 * Sets where a character stands by writing the position to both Pos and CurrentPos of its chapter
 * record while reading; executing does nothing.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>キャラのいる場所を設定する</summary>
	public class CharaPos : Base
	{
		private string id = null;
		private Adv.Character.DisplayPos pos;

		public override void SetCommand(Command cmd)
		{
			id = ArgNext(cmd, string.Empty);
			pos = (Adv.Character.DisplayPos)ArgNextInt(cmd, 0);

			Adv.Data.Chapter.Character.Data d = main.chapterDataManager.CharacterData.Get(id);
			d.Pos = pos;
			d.CurrentPos = pos;
		}

		public override IEnumerator Exec()
		{
			yield break;
		}
	}
}
