/*
 * Moves the script to the label named by the first argument while the command is read. Nothing
 * happens if main or its script is null, and Exec is empty.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class Jump : Base
		{
			private string	label;

			public Jump()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				label = ArgNext(cmd, string.Empty);
				if (main != null && main.script != null) {
					main.script.JumpByLabel(label, "label");
				}
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
