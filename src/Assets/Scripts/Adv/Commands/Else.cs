/*
 * Jumps to the command's jumpId as soon as it is read, if a script is loaded; executing does
 * nothing.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>条件分岐のelse</summary>
	public class Else : Base
	{
		private int condId = 0;

		public override void SetCommand(Command cmd)
		{
			condId = cmd.jumpId;

			if (main.script != null) main.script.JumpById(condId);
		}

		public override IEnumerator Exec()
		{
			yield break;
		}
	}
}
