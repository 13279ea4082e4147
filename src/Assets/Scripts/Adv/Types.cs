namespace Adv
{
	// if の比較 (None は 0 以外で真)
	public enum IfCondition
	{
		None,
		Equal,
		Greater,
		Less,
		GEQ,
		LEQ,
	}

	// set_parameter の n / +n / -n
	public enum ParameterCalcType
	{
		Set,
		Add,
		Sub,
	}

	public enum SelectEmotion
	{
		Happy,
		Anger,
		Sad,
		Enjoy,
		Worry,
	}

	public enum TimeSelectBehaviour
	{
		Invalid,
		In,
		Out,
	}
}
