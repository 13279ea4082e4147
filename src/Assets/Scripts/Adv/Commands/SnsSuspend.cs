/*
 * Marks the current SNS room suspended while the command is read. Exec, if a view exists, waits on
 * WaitClick(-1) and then starts ReturnAdv without waiting for it.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public class SnsSuspend : Base
		{
			public SnsSuspend()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				Data.Chapter.Sns.Data	snsRoom = main.chapterDataManager.SnsData.GetOrCreate(main.CurrentSnsHeaderText);
				snsRoom.IsSuspend = true;
			}

			public override IEnumerator		Exec()
			{
				if (main.SnsViewController != null) {
					yield return main.SnsViewController.WaitClick(-1);
					main.StartCoroutine(main.SnsViewController.ReturnAdv());
				}
			}
		}
	}
}
