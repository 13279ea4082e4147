// The shop's prefabs: the shop item button, the banner (a texture; ShopBunner is added at runtime), the
// free-diamond modal the point trade opens, and the item-shortage prompt (ShopMain itself sits in SceneHome).
// The shop's tabs are one toggle group.
using UnityEngine;

namespace Player
{
	public static partial class Builder
	{
		static partial void AddShop()
		{
			Prefabs["ShopMain.getFreePrefab"] = typeof(Common.Modal.GetFreeItemModal);
			Prefabs["ShopItemsView.shopItemPrefab"] = typeof(Shop.ShopItemButton);
			Prefabs["ShopBunnerView.shopBunnerPrefab"] = typeof(UITexture);
			Prefabs["ModalManager.itemShortagePrefab"] = typeof(Shop.ShopItemShortage);
			Prefabs["EndChapter.modalItemShortagePrefab"] = typeof(Shop.ShopItemShortage);
			Also["SceneHome:ShopMain"] = new[] { typeof(ShopLayout.TabGroup) };
			Also["ShopMain"] = new[] { typeof(ShopLayout.TabGroup) };
		}
	}
}

namespace Player.ShopLayout
{
	// the shop's tabs, one toggle group
	public class TabGroup : MonoBehaviour
	{
		void Awake() { foreach (var tab in transform.Find("set/anime/Tab_Area/Tab").GetComponentsInChildren<UIToggle>(true)) tab.group = 2; }
	}
}
