/*
 * Ends directions. Id 0 clears all stored direction data and ends every running direction; any
 * other id removes and ends only that one.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>演出の終了</summary>
	public class EndDirection : Base
	{
		private int id = 0;

		public override void SetCommand(Command cmd)
		{
			id = ArgNextInt(cmd, 0);

			if (id == 0)
			{
				main.chapterDataManager.DirectionData.RemoveAll();
			}
			else
			{
				main.chapterDataManager.DirectionData.Remove(id);
			}
		}

		public override IEnumerator Exec()
		{
			if (id == 0)
			{
				main.directionManager.EndAll();
			}
			else
			{
				main.directionManager.End(id);
			}
			yield break;
		}
	}
}
