/*
 * Sets a global parameter to 1 while the command is read, using the first argument minus its first
 * two characters ("Gxabc" gives "abc"). Exec does nothing.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Global;

namespace Adv
{
	namespace Commands
	{
		public class FlagOnGlobal : Base
		{
			private string	name;

			public FlagOnGlobal()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				string	code = name.Substring(2);
				main.globalDataManager.SetParameter(code, 1);
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
