/*
 * Declares the read-only properties one choice of a selection command exposes, from its id and
 * text to timing, emotion and character image parts.
 */
namespace Adv
{
	namespace Commands
	{
		// sel_* コマンド (選択肢一つ分)
		public interface ISelect
		{
			int CommandId { get; }
			string Label { get; }
			string Text { get; }
			int ChoiceNumber { get; }
			int ChoiceWordNumber { get; }
			string GeneralImageId { get; }
			int Time { get; }
			TimeSelectBehaviour Behaviour { get; }
			SelectEmotion Emotion { get; }
			string CharaBaseImageId { get; }
			int CharaHairId { get; }
			int CharaOutfitId { get; }
		}
	}
}
