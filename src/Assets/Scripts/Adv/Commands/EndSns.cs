/*
 * Ends the SNS view. Reading clears the SNS data, when present, and the header text; executing
 * waits on the main controller's end routine.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>SNS表示を終了する</summary>
	public class EndSns : Base
	{
		public override void SetCommand(Command cmd)
		{
			if (main != null && main.chapterDataManager != null && main.chapterDataManager.SnsData != null)
			{
				main.chapterDataManager.SnsData.SetDisable();
			}

			main.CurrentSnsHeaderText = string.Empty;
		}

		public override IEnumerator Exec()
		{
			yield return main.EndSns();
		}
	}
}
