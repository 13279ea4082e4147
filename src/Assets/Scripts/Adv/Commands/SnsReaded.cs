/*
 * Calls SetReadedAll on main's SNS view when executed, and does nothing if there is no view.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public class SnsReaded : Base
		{
			public SnsReaded()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
			}

			public override IEnumerator		Exec()
			{
				if (main.SnsViewController != null) {
					main.SnsViewController.SetReadedAll();
				}
				yield break;
			}
		}
	}
}
