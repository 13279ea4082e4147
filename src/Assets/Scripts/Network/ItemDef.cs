/*
 * Ids the server uses for items in item lists and costs, and for shop types.
 */
namespace Network
{
	// item.list[].id / cost[].item_id
	public enum ItemId
	{
		Key = 1,
		Diamond = 2,
		NoAd = 3,
		KeyRecoveryCount = 4,
	}

	// shop.shop_type[].id
	public enum ShopType
	{
		Key = 1,
		Diamond = 2,
		Special = 3,
	}
}
