/*
 * Caches the free-point balance, exchange cost and gain count from a shop list Point on a
 * singleton component. IsExchange compares the balance against the cost.
 */
using static Network.Api.ShopGetList;

/// <summary>
/// フリーポイント 交換アイテム管理
/// </summary>
public class FreePointParam : BehaviourSingleton<FreePointParam>
{

	private long _freePoint;
	private int _costPoint;
	private int _gainCount;

	public static long FreePoint
	{
		get { return Instance._freePoint; }
	}

	public static int CostPoint
	{
		get { return Instance._costPoint; }
	}

	public static int GainCount
	{
		get { return Instance._gainCount; }
	}
	
	private void Update()
	{
	}

	public static void SetFreePointParameter(Point point)
	{
		// A null point leaves every cached value unchanged.
		if (point == null) return;
		Instance._freePoint = point.point_count;
		Instance._costPoint = point.cost_point;
		Instance._gainCount = point.gain_count;
	}

	public static void SetFreePoint(int count)
	{
		Instance._freePoint = count;
	}


	/// <summary>
	/// フリーポイント残高が交換ポイント以上か？
	/// </summary>
	public static bool IsExchange()
	{
		// A zero balance is never exchangeable, even when the cost is 0. For example, balance 50
		// with cost 30 returns true.
		if (Instance._freePoint <= 0)	return false;
		return Instance._freePoint >= Instance._costPoint;
	}
}
