/*
 * Sets a book parameter to 1 while the command is read, using the first argument minus its first
 * character ("Fabc" gives "abc"). Exec does nothing.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class FlagOn : Base
		{
			private string	name;

			public FlagOn()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				string	code = name.Substring(1);
				main.bookDataManager.SetParameter(code, 1);
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
