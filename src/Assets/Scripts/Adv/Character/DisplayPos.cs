namespace Adv.Character
{
	// 立ち位置
	public enum DisplayPos
	{
		Invalid,
		Left,
		Right,
		Center,
		CenterLeft,
		CenterRight,
		Togaki,
		All,
	}

	// 感情エフェクト (FeelingEffect の子の並び)
	public enum FeelingType
	{
		None,
		Romance,
		Surprise,
		Angry,
		Sad,
		Happy,
		Fun,
		Gloomy,
	}

	// 立ち絵のパーツ (Utility の Z / Depth の表の並び)
	public enum CharaPartType
	{
		/// <summary>
		/// Values index Utility's Z and depth tables; 0 and 6 name no part type.
		/// </summary>
		HairBack = 1,
		Base = 2,
		Outfit = 3,
		Blush = 4,
		Face = 5,
		HairFront = 7,
	}

	public enum PartRequestType
	{
		Load,
		Change,
		Remove,
	}
}
