namespace Network
{
	// user_config id 1 の値。0 は未設定
	public enum LanguageId
	{
		/// <summary>
		/// No member uses 0, because the stored value 0 means the language is unset.
		/// </summary>
		Japanese = 1,
		English = 2,
	}

	// user_config[].id
	public enum ConfigTypeId
	{
		Language = 1,
		JpyMode = 2,
		PushFlag = 3,
		ExistingUserFlag = 4,
	}

	// takeover_type
	public enum TakeoverType
	{
		Sid = 1,
		Facebook = 2,
	}

	// tutorial.list[].type（値はサーバーが決める）
	public enum TutorialType
	{
		Select = 1,
	}

	// book_parameter[].type (info/getMetaData)。Gauge は max_varue で上限あり
	public enum ParameterType
	{
		Number = 1,
		Gauge = 2,
	}
}
