/*
 * Clears the suspended flag of the current SNS room while the command is read. Exec starts the
 * view's ReturnSns(false) as a separate coroutine, so the script does not wait for it.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public class SnsResume : Base
		{
			public SnsResume()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				Data.Chapter.Sns.Data	snsRoom = main.chapterDataManager.SnsData.GetOrCreate(main.CurrentSnsHeaderText);
				snsRoom.IsSuspend = false;
			}

			public override IEnumerator		Exec()
			{
				if (main.SnsViewController != null) {
					main.StartCoroutine(main.SnsViewController.ReturnSns(false));
				}
				yield break;
			}
		}
	}
}
