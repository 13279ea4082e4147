namespace Sound
{
	public enum SoundType
	{
		BGM,
		SE,
	}

	public enum BgmFadeType
	{
		CutInOut,	// 前の BGM を止めてすぐ鳴らす
		FadeInOut,	// 前の BGM をフェードアウトしてからフェードイン
		CutIn,		// 前の BGM のフェードアウトと同時にフェードイン
		/// <summary>
		/// CrossFade shares CutIn's value, so every switch handles it as CutIn.
		/// </summary>
		CrossFade = CutIn,
	}
}
