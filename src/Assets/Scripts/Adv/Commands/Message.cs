/*
 * Shows one line of dialogue. SetCommand stores speaker and text; Exec clears any open message,
 * scrolls the background, opens a new message box and waits until it ends, then clears it.
 */
using UnityEngine;
using System.Collections;
using Adv.Data.Book;
using Adv.Data.Chapter;
using Adv.Message;

namespace Adv
{
	namespace Commands
	{
		public class Message : Base
		{
			private string	name;
			private string	text;

			public Message()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				name = ArgNext(cmd, string.Empty);
				// A speaker of "0" is shown with no name.
				if (name == "0") {
					name = string.Empty;
				}

				text = ArgNext(cmd, string.Empty);
			}

			public override IEnumerator		Exec()
			{
				main.DeleteMessage();

				// セリフ表示中はTogakiの位置にいるキャラクタを喋らせている状態と見なす.
				Data.Chapter.Bg.CharaPos	pos = main.chapterDataManager.BgData.GetCharaPos(Character.DisplayPos.Togaki);
				if (pos != null) {
					main.bg.Scroll(pos.Pos, pos.Speed);
				}

				main.SetCache();
				Adv.Message.Message	msg = main.CreateMessage();
				msg.StartMessage(name, text, Character.DisplayPos.Togaki, FrameType.Normal);
				yield return msg.WaitMessage();
				main.DeleteMessage();
			}
		}
	}
}
