/*
 * Does no work in either SetCommand or Exec; the command only takes up a place in the script.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class Label : Base
		{
			public Label()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
