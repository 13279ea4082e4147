/*
 * Reads no arguments and does nothing in either SetCommand or Exec.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Chapter;

namespace Adv
{
	namespace Commands
	{
		public class StartBgAnim : Base
		{
			public StartBgAnim()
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
