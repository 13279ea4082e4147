/*
 * Begins an emotion choice. The two optional flags default to false, and SetCommand calls
 * main.SetCache. Exec resets the current select to Emotion with this choice number, empty text and
 * id, and both flags, without waiting on anything.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;
using Adv.Data.Chapter;
using System.Collections.Generic;

namespace Adv
{
	namespace Commands
	{
		public class StartSelEmotion : Base
		{
			private int		choiceNumber;
			private bool	bAll;
			private bool	bTutorialSkip;

			public StartSelEmotion()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				bAll = ArgNextBool(cmd);
				bTutorialSkip = ArgNextBool(cmd);
				choiceNumber = cmd.choiceNumber;

				main.SetCache();
			}

			public override IEnumerator		Exec()
			{
				main.ResetCurrentSelect(SelectInfo.SelectType.Emotion, choiceNumber, 0, string.Empty, string.Empty, bAll, bTutorialSkip);
				yield break;
			}
		}
	}
}
