/*
 * Registers a condition for the current choice through main.AddSelectCondition while the command
 * is read. The value defaults to 0, and Exec does nothing.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Chapter;

namespace Adv
{
	namespace Commands
	{
		public class SelCondition : Base
		{
			private string	name;		// パラメータ名
			private int		value;		// パラメータが効果を発揮する値

			public SelCondition()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				value = ArgNextInt(cmd, 0);

				main.AddSelectCondition(name, value);
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
