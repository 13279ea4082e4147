/*
 * Plays background music. The arguments are sound id, loop (default true), fade type (default 2)
 * and fade time (default 0), and Exec waits until main.PlayBGM completes.
 */
using UnityEngine;
using System.Collections;
using Adv.Data;

namespace Adv
{
	namespace Commands
	{
		public class PlayBgm : Base
		{
			private int					soundId;
			private bool				bLoop;
			private Sound.BgmFadeType	fadeType;
			private float				fadeTime;

			public PlayBgm()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				soundId = ArgNextInt(cmd, 0);
				bLoop = ArgNextBool(cmd, true);
				fadeType = (Sound.BgmFadeType)ArgNextInt(cmd, 2);
				fadeTime = ArgNextFloat(cmd, 0.0f);
				// Only a looping track is recorded as the chapter's BGM; a non-looping one stores
				// -1.
				if (bLoop) {
					main.chapterDataManager.SoundData.bgmId = soundId;
				} else {
					main.chapterDataManager.SoundData.bgmId = -1;
				}
			}

			public override IEnumerator		Exec()
			{
				yield return main.PlayBGM(soundId, fadeType, fadeTime, bLoop);
			}
		}
	}
}
