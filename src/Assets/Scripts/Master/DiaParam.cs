/*
 * Holds free and purchased diamond counts in a singleton and sends the new total to registered
 * listeners whenever a setter or UseDiamond changes them. Spending takes free diamonds first and
 * then purchased ones.
 */
using System;

public class DiaParam : Singleton<DiaParam>
{
	// ダイヤ値
	private long _freeDia;
	private long _purchaseDia;
	private event Action<long> _updateDiaCount;

	public static long FreeDia 
	{
		get { return Instance._freeDia; }
		set
		{
			Instance._freeDia = value;
			if (Instance._updateDiaCount != null) Instance._updateDiaCount(TotalDia);
		}
	}

	public static long PurchaseDia 
	{
		get { return Instance._purchaseDia; }
		set
		{
			Instance._purchaseDia = value;
			if (Instance._updateDiaCount != null) Instance._updateDiaCount(TotalDia);
		}
	}
	
	public static long TotalDia { get { return Instance._freeDia + Instance._purchaseDia; } }

	/// <summary>
	/// Each setter notifies separately, so listeners get two calls, and the first carries the new
	/// free count plus the old purchased count.
	/// </summary>
	public static void SetDiaParameters(long free_cnt,long purchase_cnt)
	{
		FreeDia = free_cnt;
		PurchaseDia = purchase_cnt;
	}

	/// <summary>
	/// For example, with free 3 and purchased 10, using 5 leaves free at -2, so purchased becomes 8
	/// and free 0. Listeners get 8, and quest progress is reported five times, once per diamond.
	/// Zero or negative amounts return with no change and no notification.
	/// </summary>
	public static void UseDiamond(int use_dia)
	{
		if (use_dia <= 0) return;
		Instance._freeDia -= use_dia;
		if (Instance._freeDia < 0)
		{
			Instance._purchaseDia += Instance._freeDia;
			Instance._freeDia = 0;
		}
		// When the amount exceeds the total, purchased is floored at 0 rather than going negative.
		if (Instance._purchaseDia < 0) Instance._purchaseDia = 0;
		if(Instance._updateDiaCount != null)Instance._updateDiaCount(TotalDia);

		for (int i = 0; i < use_dia; ++i)
		{
			Network.QuestManager.UpdateItemQuestProgress((int)Network.ItemId.Diamond);
		}
	}
	
	public static void RegistUpdateDiaCount(Action<long> update_dia)
	{
		Instance._updateDiaCount += update_dia;
	}
	
	public static void UnregistUpdateDiaCount(Action<long> update_dia)
	{
		Instance._updateDiaCount -= update_dia;
	}
}
