/*
 * Closes a choice block. While not every choice in it has been selected, reading jumps back to
 * that choice number and steps Progress back by one.
 */
using System;
using System.Collections;

namespace Adv.Commands
{
	/// <summary>選択肢の終了</summary>
	public class EndSel : Base
	{
		public override void SetCommand(Command cmd)
		{
			var selectData = main.chapterDataManager.SelectData;

			Adv.Data.Chapter.Select.Data d = selectData.GetOrCreate(cmd.choiceNumber);
			if (!d.IsAllSelected)
			{
				main.script.JumpByChoiceNumber(cmd.choiceNumber);
				main.script.Progress--;
			}
		}

		public override IEnumerator Exec()
		{
			yield break;
		}
	}
}
