/*
 * Exec pauses background music with the fade time from the first argument, which is 0 when that
 * argument is missing or is not a float.
 */
using UnityEngine;
using System.Collections;
using Adv.Data;

namespace Adv
{
	namespace Commands
	{
		public class PauseBgm : Base
		{
			private float	fadeTime;

			public PauseBgm()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				fadeTime = ArgNextFloat(cmd, 0.0f);
			}

			public override IEnumerator		Exec()
			{
				Sound.Manager.PauseBGM(fadeTime);
				yield break;
			}
		}
	}
}
