/*
 * Writes the default name for a name id into book data while the command is read. Exec then opens
 * the name-setting screen for that id and waits for it to finish.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class SetName : Base
		{
			private string	id;
			private string	defaultName;

			public SetName()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				id = ArgNext(cmd, string.Empty);
				defaultName = ArgNext(cmd, string.Empty);

				Name.Data	nameData = main.bookDataManager.NameData.GetOrCreate(id);
				nameData.Name = defaultName;
			}

			public override IEnumerator		Exec()
			{
				yield return main.OpenNameSetting(id, defaultName);
			}
		}
	}
}
