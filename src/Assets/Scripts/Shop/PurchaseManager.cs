/*
 * Ties store payments to the game server's shop data, which Manager.Instance requests and then
 * exposes as ShopItemList. GetShopList refreshes that list, then records store prices per
 * product_id in _products; the item-list methods split the displayed items into store-priced and
 * free ones. A purchase runs PurchaseStart (pay at the store, record in _purchases), then
 * SendPurchase (send to the server through Manager.Instance), then PurchaseEnd (drop from
 * _purchases). Coroutines run on the private Runner singleton, and outcomes reach the caller
 * through the delegate passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network.Api;

namespace Shop
{
	public enum eResult
	{
		NONE,
		SUCCESS,
		FAILED,
		CANCEL,
	}

	public delegate void ReceivedGetProducts(eResult result, List<PurchaseInfo> purchases, Dictionary<string, ProductInfo> products);
	public delegate void ReceivedPurchaseFinished(eResult result, PurchaseInfo purchase);
	public delegate void GetShopListFinished(Network.Api.Error error);
	public delegate void ShopBuyFinished(Network.Api.Error error, int api_status);

	// ストアの購入情報
	public class PurchaseInfo
	{
		public string ProductId;
		public string Receipt;
		public string TransactionId;
		public string Signature;
		public string SignatureItems;
	}

	// ストアの商品情報
	public class ProductInfo
	{
		public string Name;
		public string Price;
		public string Description;
		public string PriceText;
		public string CurrencyCode;
		public string CurrencyUnit;
	}

	// ショップの商品とストアの商品情報
	public class ShopItemInfo
	{
		public ShopGetList.ShopItem ShopItem;
		public ProductInfo ProductInfo;
	}

	// ストア課金 (StandInStore) とサーバー (shop/getList, shop/buy) をつなぐ
	public static class PurchaseManager
	{
		/// <summary>
		/// Empty singleton that only hosts this class's coroutines; Instance creates it on first
		/// use.
		/// </summary>
		private class Runner : BehaviourSingleton<Runner> { }

		/// <summary>
		/// Store price info per product_id. Each successful GetShopList rebuilds it, and it stays
		/// empty when purchasing was unavailable at that time.
		/// </summary>
		private static readonly Dictionary<string, ProductInfo> _products = new Dictionary<string, ProductInfo>();
		// 支払い済みでまだ消費していない購入
		private static readonly List<PurchaseInfo> _purchases = new List<PurchaseInfo>();

		public static void Initialize()
		{
			Prime31.GoogleIAB.init(string.Empty);
		}

		/// <summary>
		/// The store calls below are gated on this. When it is false, GetShopList leaves _products
		/// empty and PurchaseStart fails at once.
		/// </summary>
		public static bool IsEnablePurchased
		{
			get { return Prime31.GoogleIAB.IsInitialized && StandInStore.IsAvailable; }
		}

		public static bool IsJPYStore
		{
			get { return IsEnablePurchased && StandInStore.CurrencyCode == "JPY"; }
		}

		public static string CurrencyUnit
		{
			get { return StandInStore.CurrencySymbol; }
		}

		public static void GetShopList(ReceivedGetProducts del)
		{
			Runner.StartCoroutineByInstance(GetShopListCoroutine(del));
		}

		private static IEnumerator GetShopListCoroutine(ReceivedGetProducts del)
		{
			// Starts as Canceled, so the result counts as failed unless the callback sets None.
			Network.Api.Error error = Network.Api.Error.Canceled;
			yield return Manager.Instance.RequestShopGetList((Network.Api.Error _error) => { error = _error; });

			if (error != Network.Api.Error.None)
			{
				if (del != null) { del(eResult.FAILED, null, null); }
				yield break;
			}

			_products.Clear();
			if (IsEnablePurchased)
			{
				foreach (ShopGetList.ShopItem item in Manager.Instance.ShopItemList)
				{
					// Items without a product_id are the free ones, and a product_id listed twice
					// keeps its first entry.
					if (string.IsNullOrEmpty(item.product_id) || _products.ContainsKey(item.product_id)) { continue; }
					_products[item.product_id] = new ProductInfo()
					{
						Name = item.product_id,
						Description = item.product_id,
						Price = StandInStore.GetPriceValue(item.product_id).ToString(),
						PriceText = StandInStore.GetPrice(item.product_id),
						CurrencyCode = StandInStore.CurrencyCode,
						CurrencyUnit = StandInStore.CurrencySymbol,
					};
				}
			}

			if (del != null) { del(eResult.SUCCESS, new List<PurchaseInfo>(_purchases), new Dictionary<string, ProductInfo>(_products)); }
		}

		// ストアで買う商品 (product_id あり)
		public static List<ShopItemInfo> GetShopItemInfoList(Network.ShopType type)
		{
			// ProductInfo is null for a product that GetShopList did not price, for example before
			// the first list or while purchasing was unavailable.
			return GetItems(type).Where(a => !string.IsNullOrEmpty(a.product_id)).Select(a => new ShopItemInfo()
			{
				ShopItem = a,
				ProductInfo = _products.ContainsKey(a.product_id) ? _products[a.product_id] : null,
			}).ToList();
		}

		// ゲーム内通貨で買う商品 (product_id なし)
		public static List<ShopItemInfo> GetFreeShopItemInfoList(Network.ShopType type)
		{
			return GetItems(type).Where(a => string.IsNullOrEmpty(a.product_id)).Select(a => new ShopItemInfo() { ShopItem = a }).ToList();
		}

		private static IEnumerable<ShopGetList.ShopItem> GetItems(Network.ShopType type)
		{
			ShopGetList.ShopType shop_type = Manager.Instance.GetShopType(type);
			// A missing shop type or item list gives no items; null items and items whose
			// is_display is 0 are left out.
			if (shop_type == null || shop_type.shop_item == null) { return new ShopGetList.ShopItem[0]; }
			return shop_type.shop_item.Where(a => a != null && a.is_display != 0);
		}

		// ストアで支払い、レシートを shop/buy へ送り、消費する
		public static void PurchaseStart(string product_id, ReceivedPurchaseFinished del)
		{
			if (!IsEnablePurchased)
			{
				if (del != null) { del(eResult.FAILED, null); }
				return;
			}
			StandInStore.Purchase(product_id, (bool paid, string receipt, string signature, string transaction_id) =>
			{
				if (!paid)
				{
					if (del != null) { del(eResult.CANCEL, null); }
					return;
				}
				PurchaseInfo purchase = new PurchaseInfo()
				{
					ProductId = product_id,
					Receipt = receipt,
					Signature = signature,
					TransactionId = transaction_id,
					SignatureItems = receipt,
				};
				// The purchase is recorded before the server call, so a paid purchase stays listed
				// until PurchaseEnd removes it.
				_purchases.Add(purchase);
				Runner.StartCoroutineByInstance(SendPurchase(purchase, del));
			});
		}

		private static IEnumerator SendPurchase(PurchaseInfo purchase, ReceivedPurchaseFinished del)
		{
			ProductInfo product;
			if (!_products.TryGetValue(purchase.ProductId, out product))
			{
				// Without a priced entry from GetShopList, the server still gets the store's price
				// and currency, but no name or description.
				product = new ProductInfo()
				{
					Price = StandInStore.GetPriceValue(purchase.ProductId).ToString(),
					CurrencyCode = StandInStore.CurrencyCode,
					CurrencyUnit = StandInStore.CurrencySymbol,
				};
			}

			Network.Api.Error error = Network.Api.Error.Canceled;
			// The server is asked only when the product is in the shop list. Otherwise error stays
			// Canceled, and the purchase is reported FAILED and kept in _purchases.
			if (Manager.Instance.ShopItemList.Any(a => a.product_id == purchase.ProductId))
			{
				yield return Manager.Instance.RequestShopBuy(product, purchase, (Network.Api.Error _error, int _api_status) => { error = _error; });
			}

			if (error != Network.Api.Error.None)
			{
				// サーバーが受け取らなかった購入は未消費のまま残す
				if (del != null) { del(eResult.FAILED, purchase); }
				yield break;
			}

			PurchaseEnd(purchase, del);
		}

		// 購入を消費する
		public static void PurchaseEnd(PurchaseInfo purchase, ReceivedPurchaseFinished del)
		{
			// SUCCESS only when the purchase was still in _purchases; a null purchase, or a second
			// call for the same one, gives FAILED.
			eResult result = (purchase != null && _purchases.Remove(purchase)) ? eResult.SUCCESS : eResult.FAILED;
			if (del != null) { del(result, purchase); }
		}
	}
}
