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
			private string	baseId;
			private int		outfitId;
			private int		hairId;

			public SetCustomChara()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				customCharaId = ArgNext(cmd, string.Empty);
				baseId = ArgNext(cmd, string.Empty);
				outfitId = ArgNextInt(cmd, 0);
				hairId = ArgNextInt(cmd, 0);

				CustomCharacter.Data	charaData = main.bookDataManager.CustomCharaData.GetOrCreate(customCharaId);
				int		charaId = 0;
				int		biId = 0;
				if (Adv.Character.Utility.BaseImageIdToCharaIdAndBaseId(baseId, out charaId, out biId)) {
					charaData.CharaId = charaId;
					charaData.BaseId = biId;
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
