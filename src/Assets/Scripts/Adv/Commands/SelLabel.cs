using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class SelLabel : Base
		{
			private int		condId;

			public SelLabel()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				condId = cmd.jumpId;
				// After a successful jump, Progress is stepped back by one. condId comes from the
				// command, not from its args.
				if (main.script != null && main.script.JumpById(condId)) {
					--main.script.Progress;
				}
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
