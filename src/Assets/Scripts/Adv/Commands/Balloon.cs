/*
 * Reads one balloon name, empty by default, and starts that balloon with value 0 when executed.
 */
using System.Collections;

namespace Adv.Commands
{
	/// <summary>吹き出し</summary>
	public class Balloon : Base
	{
		private string name = null;

		public override void SetCommand(Command cmd)
		{
			name = ArgNext(cmd, string.Empty);
		}

		public override IEnumerator Exec()
		{
			main.StartBalloon(name, 0);
			yield break;
		}
	}
}
