/*
 * Holds the shop catalogue fetched from the server in one lazily created instance and sends
 * purchase requests built from it. RequestShopGetList empties and refills the shop type, item and
 * banner lists. The paid and free buy coroutines then look up items in the cached item list, so
 * the list must be loaded first. Every request coroutine ends at once without invoking its
 * callback when a request of the same API type is already queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network.Api;

namespace Shop
{
	public class Manager
	{
		/// <summary>
		/// Created on the first read of Instance, without any locking.
		/// </summary>
		private static Manager _instance = null;
		private List<ShopGetList.ShopType> _shopTypeList;
		private List<ShopGetList.Banner> _bannerList;
		/// <summary>
		/// Items of all shop types in one list, in the order the response lists the types and then
		/// their items.
		/// </summary>
		private List<ShopGetList.ShopItem> _shopItemList;



		private Manager()
		{
			_shopTypeList = new List<ShopGetList.ShopType>();
			_shopItemList = new List<ShopGetList.ShopItem>();
			_bannerList = new List<ShopGetList.Banner>();
		}

		public static Manager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Manager();
				}

				return _instance;
			}
		}

		public List<ShopGetList.ShopType> ShopTypeList
		{
			get { return _shopTypeList; }
		}

		public List<ShopGetList.Banner> BannerList
		{
			get { return _bannerList; }
		}

		public List<ShopGetList.ShopItem> ShopItemList
		{
			get { return _shopItemList; }
		}

		public ShopGetList.ShopType GetShopType(Network.ShopType type)
		{
			if (_shopTypeList == null) return null;

			// Compares the enum's integer value with the type id and returns null when no type
			// matches.
			return _shopTypeList.FirstOrDefault(a => { return a.id == (int)type; });
		}

		public IEnumerator RequestShopGetList(GetShopListFinished del)
		{
			if (Network.Manager.ExistQueue<ShopGetList>())
				yield break;

            // The lists are cleared before sending, so they stay empty while the request runs and
            // after it fails.
            _shopTypeList.Clear();
			_shopItemList.Clear();
			_bannerList.Clear();

			ShopGetList api = new ShopGetList();
			api.IsDisplayModalIfFailed = true;

			yield return api.Send();

			if (api.Error == Network.Api.Error.None)
			{
				foreach (ShopGetList.ShopType a in api.response_data.shop.shop_type){
                    if (a == null) continue;

					_shopTypeList.Add(a);

                    foreach (ShopGetList.ShopItem b in a.shop_item){
                        if(b == null)continue;
                        _shopItemList.Add(b);
                    }
				}

				if(api.response_data.shop.banner != null){
					// The banner list is replaced with a new list rather than refilled, so a list
					// taken earlier from BannerList keeps only its cleared contents.
					_bannerList = api.response_data.shop.banner.ToList();
				}
			}

			if (del != null)
				del(api.Error);
		}

		public IEnumerator RequestShopBuy(ProductInfo product, PurchaseInfo purchase, ShopBuyFinished del)
		{
			if (Network.Manager.ExistQueue<ShopBuy>())
				yield break;


			ShopBuy api = new ShopBuy();
			api.IsDisplayModalIfFailed = true;

			//商品IDから「shop_item_id」を求める
			ShopGetList.ShopItem shop_item = _shopItemList.FirstOrDefault( a => { return a.product_id == purchase.ProductId; } );

			//購入情報をセット
			api.post_data.shop_item_id = shop_item.id;
			// A currency code of "JPY" sends country 1, and any other code sends 2.
			api.post_data.country_id = (product.CurrencyCode == "JPY") ? 1 : 2;
			api.post_data.product_id = purchase.ProductId;
			api.post_data.receipt = purchase.Receipt;
            api.post_data.signature = purchase.Signature;
			api.post_data.signature_items = purchase.SignatureItems;

			api.post_data.purchase_items = CreatePurchaseItemJson(product);
			api.post_data.transaction_id = purchase.TransactionId;
            

			yield return api.Send();

			if (del != null)
				del(api.Error,api.response_data.api_status.api_status);
		}

		public IEnumerator RequestFreeShopBuy(int shop_item_id, ShopBuyFinished del)
		{
			if (Network.Manager.ExistQueue<ShopBuy>())
				yield break;
        
			// When no cached item has this id, nothing is sent and del is never called.
			ShopGetList.ShopItem shop_item = _shopItemList.FirstOrDefault(a => { return a.id == shop_item_id; });

            if(shop_item != null){
				ShopBuy api = new ShopBuy();
				api.IsDisplayModalIfFailed = true;


				api.post_data.shop_item_id = shop_item_id;
				// A free item has no store receipt, so country 0 and empty store fields are sent.
				api.post_data.country_id = 0;
				api.post_data.product_id = string.Empty;
				api.post_data.receipt = string.Empty;
				api.post_data.signature = string.Empty;
				api.post_data.signature_items = string.Empty;

				api.post_data.purchase_items = string.Empty;

				yield return api.Send();

				if (del != null)
					del(api.Error,api.response_data.api_status.api_status);
            }
        }

		private string CreatePurchaseItemJson(ProductInfo product_info)
		{
			string price = product_info.Price;
			// Only the currency unit is URL-escaped, so "$" becomes "%24", while the price goes in
			// as it is.
			string currency = WWW.EscapeURL(product_info.CurrencyUnit);
			int quantity = 1;
			// With price "120", this yields
			// {"currencyPrice":"120","currencyUnit":"%24","quantity":"1"}, and the quantity is
			// always sent as the string "1".
			string purchase_items = string.Format("{{\"currencyPrice\":\"{0}\",\"currencyUnit\":\"{1}\",\"quantity\":\"{2}\"}}", price, currency, quantity);
			return purchase_items;
		}
	}
}
