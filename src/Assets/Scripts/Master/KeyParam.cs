/*
 * Holds free and purchased key counts in a singleton and sends the new total to listeners whenever
 * a setter or UseKey changes them. Spending takes free keys before purchased ones.
 */
using System;

public class KeyParam : Singleton<KeyParam>
{
	private long _freeKey;
	private long _purchaseKey;
	private event Action<long> _updateKeyCount;

	public static long FreeKey 
	{
		get { return Instance._freeKey; }
		set
		{
			Instance._freeKey = value;
			if (Instance._updateKeyCount != null) Instance._updateKeyCount(TotalKey);
		}
	}

	public static long PurchaseKey 
	{
		get { return Instance._purchaseKey; }
		set
		{
			Instance._purchaseKey = value;
			if (Instance._updateKeyCount != null) Instance._updateKeyCount(TotalKey);
		}
	}

	public static long TotalKey { get { return Instance._freeKey + Instance._purchaseKey; } }

	/// <summary>
	/// Listeners are called once by each setter, so the first call sees the new free count with the
	/// old purchased count.
	/// </summary>
	public static void SetKeyParameters(long free_cnt,long purchase_cnt)
	{
		FreeKey = free_cnt;
		PurchaseKey = purchase_cnt;
	}

	/// <summary>
	/// For example, with free 2 and purchased 4, using 3 leaves free at -1, so purchased becomes 3
	/// and free 0. Listeners get 3, and quest progress is reported three times. Zero or negative
	/// amounts do nothing.
	/// </summary>
	public static void UseKey(int use_key)
	{
		if (use_key <= 0) return;
		Instance._freeKey -= use_key;
		if (Instance._freeKey < 0)
		{
			Instance._purchaseKey += Instance._freeKey;
			Instance._freeKey = 0;
		}
		// Spending more than the total floors purchased at 0.
		if (Instance._purchaseKey < 0) Instance._purchaseKey = 0;
		if(Instance._updateKeyCount != null)Instance._updateKeyCount(TotalKey);

		for (int i = 0; i < use_key; ++i)
		{
			Network.QuestManager.UpdateItemQuestProgress((int)Network.ItemId.Key);
		}
	}
	
	public static void RegistUpdateKeyCount(Action<long> update_key)
	{
		Instance._updateKeyCount += update_key;
	}
	
	public static void UnregistUpdateKeyCount(Action<long> update_key)
	{
		Instance._updateKeyCount -= update_key;
	}
}
