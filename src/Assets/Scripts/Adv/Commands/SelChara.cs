/*
 * One option of a character-customisation choice. SetCommand reads this option's base image, hair
 * and outfit ids according to main.CurrentSelectType and registers it through
 * main.AddCurrentSelect. Exec calls main.StartSelect only from the last option of a run, so
 * consecutive options are collected first and then shown together.
 */
using UnityEngine;
using System.Collections;

namespace Adv
{
	namespace Commands
	{
		public class SelChara : Base, ISelect
		{
			private int				cmdId;
			private string			charaBaseId;
			private int				hairId;
			private int				outfitId;
			private int				choiceNumber;
			private int				choiceWordNumber;
			private string			label;
			private string			text;

			public int CommandId
			{
				get { return cmdId; }
			}

			public string		CharaBaseImageId
			{
				get { return charaBaseId; }
			}

			public int	CharaHairId
			{
				get { return hairId; }
			}

			public int	CharaOutfitId
			{
				get { return outfitId; }
			}

			public string		Text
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

			public string Label
			{
				get { return label; }
			}

			/// <summary>
			/// These ISelect members are not used by this kind of option and return fixed values.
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

			public SelChara()
				:base()
			{
			}

			public override void	SetCommand(Command cmd)
			{
				cmdId = cmd.id;

				// The arguments follow the layout base, hair, outfit, label, text, and each type
				// reads only its own slots. For CharaHair, ["b","3","5","lbl","t"] gives hairId 3
				// and label "lbl". A select type not listed here consumes no slots, so label and
				// text come from the first two arguments.
				switch (main.CurrentSelectType)
				{
				case SelectInfo.SelectType.CharaBase:
					charaBaseId = ArgNext(cmd, string.Empty);
					// A missing or unparsable id becomes -1.
					hairId = ArgNextInt(cmd, -1);
					outfitId = ArgNextInt(cmd, -1);
					break;

				case SelectInfo.SelectType.CharaHair:
					// ベース
					++argIndex;
					hairId = ArgNextInt(cmd, -1);
					// アウトフィット
					++argIndex;
					break;

				case SelectInfo.SelectType.CharaOutfit:
					// ベース
					++argIndex;
					// 髪
					++argIndex;
					outfitId = ArgNextInt(cmd, -1);
					break;

				case SelectInfo.SelectType.CharaHairAndOutfit:
					// ベース
					++argIndex;
					hairId = ArgNextInt(cmd, -1);
					outfitId = ArgNextInt(cmd, -1);
					break;
				}

				label = ArgNext(cmd, string.Empty);
				text = ArgNext(cmd, string.Empty);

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

				Command	nextCommand = script.Get(script.Progress + 1);
				if (nextCommand == null) {
					yield break;
				}

				// When the next command is another option, a condition or an if/else/endif, this
				// command returns without showing the choice. In a run of three sel_chara
				// commands, only the third calls StartSelect.
				switch (nextCommand.commandName)
				{
				case "sel_condition":
				case "sel_chara":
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
