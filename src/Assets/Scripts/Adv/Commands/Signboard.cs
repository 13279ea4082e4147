/*
 * Exec calls main.OpenSignboard with the first argument and finishes in the same step.
 */
using UnityEngine;
using System.Collections;
using Adv.Data;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class Signboard : Base
		{
			private string	code;

			public Signboard()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				code = ArgNext(cmd, string.Empty);
			}

			public override IEnumerator		Exec()
			{
				main.OpenSignboard(code);
				yield break;
			}
		}
	}
}
