/*
 * One text option of a choice. SetCommand reads label and text, skips one slot, copies the choice
 * numbers and registers the option through main.AddCurrentSelect. Exec returns early while the
 * next command is a sel_text, sel_condition, if, else or endif; otherwise it waits on
 * main.StartSelect.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public class SelText : Base, ISelect
		{
			private int		cmdId;
			private string	label;
			private string	text;
			private int		choiceNumber;
			private int		choiceWordNumber;

			public int CommandId
			{
				get { return cmdId; }
			}

			public string Label
			{
				get { return label; }
			}

			public string Text
			{
				get { return text; }
			}

			public int ChoiceNumber
			{
				get { return choiceNumber; }
			}

			public int ChoiceWordNumber
			{
				get { return choiceWordNumber; }
			}

			/// <summary>
			/// The image, time, emotion and character members return fixed values for text options.
			/// </summary>
			public string		GeneralImageId
			{
				get { return string.Empty; }
			}

			public int Time
			{
				get { return 0; }
			}

			public TimeSelectBehaviour Behaviour
			{
				get { return TimeSelectBehaviour.Invalid; }
			}

			public SelectEmotion Emotion
			{
				get { return SelectEmotion.Happy; }
			}

			public string CharaBaseImageId
			{
				get { return string.Empty; }
			}

			public int CharaHairId
			{
				get { return 0; }
			}

			public int CharaOutfitId
			{
				get { return 0; }
			}

			public SelText()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				cmdId = cmd.id;
				label = ArgNext(cmd, string.Empty);
				// The two characters backslash and n in script text become a real line break, so
				// "A\nB" shows on two lines.
				text = ArgNext(cmd, string.Empty).Replace("\\n", "\n");
				++argIndex;	// アイコンがあるが廃止したので飛ばしておく.
				choiceNumber = cmd.choiceNumber;
				choiceWordNumber = cmd.choiceWordNumber;

				main.AddCurrentSelect(this);
			}

			public override IEnumerator		Exec()
			{
				ScriptData		script = main.script;
				if (script == null) {
					yield break;
				}

				// If Get returns null for the command after this one, no select is started.
				Command	nextCommand = script.Get(script.Progress + 1);
				if (nextCommand == null) {
					yield break;
				}

				switch (nextCommand.commandName)
				{
				case "sel_condition":
				case "sel_text":
				case "if":
				case "else":
				case "endif":
					yield break;
				}

				yield return main.StartSelect();
			}
		}
	}
}
