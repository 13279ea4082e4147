/// <summary>
/// 広告非表示パラメーター
/// </summary>
public class NoADParam : Singleton<NoADParam>
{
	int _noAD = 0;

	public static void SetNoAD(int cnt)
	{
		Instance._noAD = cnt;
	}

	public static bool HasNoAD()
	{
		// Any positive count counts as no-ad, while zero or negative does not.
		return Instance._noAD > 0;
	}
}
