/*
 * Begins a combined hair and outfit choice. SetCommand keeps the id, text and choice number and
 * calls main.SetCache. Exec waits for main.RemoveChara, then resets the select as
 * CharaHairAndOutfit, for which SelChara reads both the hair and outfit slots.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Chapter;

namespace Adv
{
	namespace Commands
	{
		public class StartCharaselHairAndOutfit : Base
		{
			private string	customCharId;
			private string	text;
			private int		choiceNumber;

			public StartCharaselHairAndOutfit()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				customCharId = ArgNext(cmd, string.Empty);
				text = ArgNext(cmd, string.Empty);
				choiceNumber = cmd.choiceNumber;

				main.SetCache();
			}

			public override IEnumerator		Exec()
			{
				yield return main.RemoveChara(customCharId);
				main.ResetCurrentSelect(SelectInfo.SelectType.CharaHairAndOutfit, choiceNumber, 0, text, customCharId);
			}
		}
	}
}
