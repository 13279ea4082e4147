/*
 * Marks the end of a conditional block and does nothing in either phase.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>条件分岐の終了</summary>
	public class Endif : Base
	{
		public override void SetCommand(Command cmd)
		{
		}

		public override IEnumerator Exec()
		{
			yield break;
		}
	}
}
