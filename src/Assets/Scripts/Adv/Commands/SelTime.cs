/*
 * One option of a timed choice. SetCommand reads label, text, a time value and a behaviour, copies
 * the choice numbers and registers the option with main. Exec opens the choice from the last
 * option of a run, returning early while the next command is a sel_time, sel_condition, if, else
 * or endif.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public class SelTime : Base, ISelect
		{
			private int							cmdId;
			private string						label;
			private string						text;
			private int							time;
			private TimeSelectBehaviour			behaviour;
			private int							choiceNumber;
			private int							choiceWordNumber;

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

			public int Time
			{
				get { return time; }
			}

			public TimeSelectBehaviour Behaviour
			{
				get { return behaviour; }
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
			/// The image, emotion and character members are not used by timed options and return
			/// fixed values.
			/// </summary>
			public string		GeneralImageId
			{
				get { return string.Empty; }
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

			public SelTime()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				cmdId = cmd.id;
				label = ArgNext(cmd, string.Empty);
				text = ArgNext(cmd, string.Empty);
				// A text of "0" becomes empty text.
				if (text == "0") {
					text = string.Empty;
				}
				// time defaults to 0 and behaviour to TimeSelectBehaviour.Out when their slots are
				// missing or do not parse.
				time = ArgNextInt(cmd, 0);
				behaviour = (TimeSelectBehaviour)ArgNextInt(cmd, (int)TimeSelectBehaviour.Out);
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

				// No select is started when Get returns null for the following command.
				Command	nextCommand = script.Get(script.Progress + 1);
				if (nextCommand == null) {
					yield break;
				}

				switch (nextCommand.commandName)
				{
				case "sel_condition":
				case "sel_time":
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
