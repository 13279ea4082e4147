// UI の設定値
public static class uiConfigParam
{
	// ボタンの SE ID (Sound.ButtonInfo.seId)
	public static class SE_ButtonTable
	{
		/// <summary>
		/// This is the same id PlayDecideSE plays, so both sound alike.
		/// </summary>
		public const int SelectOK = (int)Sound.ButtonInfo.eType.decide;
	}
}
