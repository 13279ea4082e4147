/*
 * Plays one sound effect, looping when the second argument is true.
 */
using UnityEngine;
using System.Collections;
using Adv.Data;
using Adv.Data.Chapter;

namespace Adv
{
	namespace Commands
	{
		public class PlaySe : Base
		{
			private int		soundId;
			private bool	bLoop;

			public PlaySe()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				soundId = ArgNextInt(cmd, 0);
				bLoop = ArgNextBool(cmd, false);
				// A looping effect is added to seIds only once, however often the command repeats.
				if (bLoop) {
					Data.Chapter.Sound	soundData = main.chapterDataManager.SoundData;
					if (!soundData.seIds.Contains(soundId)) {
						soundData.seIds.Add(soundId);
					}
				}
			}

			public override IEnumerator		Exec()
			{
				// PlaySE is not awaited, so the script continues while the sound plays.
				main.StartCoroutine(main.PlaySE(soundId, bLoop));
				yield break;
			}
		}
	}
}
