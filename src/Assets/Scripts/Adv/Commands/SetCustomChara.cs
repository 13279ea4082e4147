/*
 * Stores a custom character's look in book data while the command is read. The arguments are
 * custom character id, base image id, outfit id and hair id, in that order. The entry is created
 * if it is absent, but its fields change only when the base image id converts to a chara id and
 * base id.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;

namespace Adv
{
	namespace Commands
	{
		public class SetCustomChara : Base
		{
			private string	customCharaId;
			private string	baseImageId;
			private int		outfitId;
			private int		hairId;

			public SetCustomChara()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				customCharaId = ArgNext(cmd, string.Empty);
				baseImageId = ArgNext(cmd, string.Empty);
				outfitId = ArgNextInt(cmd, 0);
				hairId = ArgNextInt(cmd, 0);

				CustomCharacter.Data	charaData = main.bookDataManager.CustomCharaData.GetOrCreate(customCharaId);
				int		charaId = 0;
				int		baseId = 0;
				if (Adv.Character.Utility.BaseImageIdToCharaIdAndBaseId(baseImageId, out charaId, out baseId)) {
					charaData.CharaId = charaId;
					charaData.BaseId = baseId;
					charaData.OutfitId = outfitId;
					charaData.HairId = hairId;
				}
			}

			public override IEnumerator		Exec()
			{
				yield break;
			}
		}
	}
}
