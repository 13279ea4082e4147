/*
 * Posts an image into the current SNS room. SetCommand appends the command id to the log of the
 * room keyed by main.CurrentSnsHeaderText. Exec, when an SNS view exists, waits for the view to
 * add the image.
 */
using UnityEngine;
using System.Collections;
using Adv.Sns;

namespace Adv
{
	namespace Commands
	{
		public class SnsImage : Base
		{
			private string				profileId;
			private string				name;
			private string				generalImageId;
			private Adv.Sns.ImageType	imageType;
			private bool				bReaded;

			public SnsImage()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				profileId = ArgNext(cmd, string.Empty);
				name = ArgNext(cmd, string.Empty);
				generalImageId = ArgNext(cmd, string.Empty);
				imageType = (Adv.Sns.ImageType)ArgNextInt(cmd, 0);
				// The read flag defaults to true when its slot is missing or is not a bool.
				bReaded = ArgNextBool(cmd, true);
				Data.Chapter.Sns.Data	snsRoom = main.chapterDataManager.SnsData.GetOrCreate(main.CurrentSnsHeaderText);
				snsRoom.Logs.Add(cmd.id);
			}

			public override IEnumerator		Exec()
			{
				if (main.SnsViewController == null) {
					yield break;
				}

				yield return main.SnsViewController.AddImage(profileId, name, generalImageId, imageType, bReaded);
			}
		}
	}
}
