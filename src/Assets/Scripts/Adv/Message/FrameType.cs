/*
 * Lists the two message frame kinds, Normal and Psychological.
 */
namespace Adv.Message
{
	// メッセージ枠
	public enum FrameType
	{
		Normal,
		Psychological,
	}
}
