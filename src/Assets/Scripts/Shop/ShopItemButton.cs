/*
 * Fills in one shop item button: Initialize wires the button to a private event, writes the price
 * and starts loading the item image. Owners subscribe through RegistOnClickButtonEvent, and
 * LoadedTexture reports when the image request has completed.
 */
using System;

using UnityEngine;

namespace Shop
{
	public class ShopItemButton : UIBase
	{
		[ObjectSet("Button_ShopItem")]
		[SerializeField]
		private UIButton mButton;
		[ObjectSet("Button_ShopItem/Label_Price")]
		[SerializeField]
		private UILabel mPriceLbl;
		[ObjectSet("Button_ShopItem/Texture_ShopItemImage")]
		[SerializeField]
		private UITexture mTexture;

		[ObjectSet("Button_ShopItem")]
		[SerializeField]
		private UIDragScrollView mDragScroll;

		private event Action _onClick;

		/// <summary>
		/// Set in the load callback whether or not a texture arrived, so it means the request
		/// finished, not that an image is shown.
		/// </summary>
		private bool _loadedTexture = false;

		public bool LoadedTexture
		{
			get { return _loadedTexture; }
		}

		// Use this for initialization
		private void Start()
		{
		}

		public void Initialize(ShopItemInfo shop_item_info)
		{
			SetButtonListener(mButton, OnCilckButton, false);

			if (shop_item_info != null)
			{
				if (shop_item_info.ProductInfo != null)
				{
					mPriceLbl.text = shop_item_info.ProductInfo.PriceText;
				}
				else
				{

					// Without store product info the label shows the currency unit followed by 0.
					mPriceLbl.text = string.Format("{0}{1}", PurchaseManager.CurrencyUnit, 0);
				}

				LoadItemTexture(shop_item_info.ShopItem.image);
			}
		}

		private void LoadItemTexture(string image)
		{
			if (mTexture == null) { return; }

			// Cleared first so an earlier image is not shown while the new one loads.
			mTexture.mainTexture = null;
			GeneralImage.Manager.Load(image, (Texture2D tex) =>
			{
				if (tex != null)
				{
					this.mTexture.mainTexture = tex;
				}
				// テクスチャーロード成功
				_loadedTexture = true;
			}, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, true);
		}

		public void RegistOnClickButtonEvent(System.Action on_click)
		{
			// This is a multicast event, so registering the same handler twice makes it run twice
			// per click.
			this._onClick += on_click;
		}

		public void UnregistOnClickButtonEvent(System.Action on_click)
		{
			this._onClick -= on_click;
		}

		public void SetParentScrollView(UIScrollView scroll_view)
		{
			if (this.mDragScroll != null)
			{
				this.mDragScroll.scrollView = scroll_view;
			}
		}

		private void OnCilckButton()
		{
			if (this._onClick != null)
			{
				this._onClick();
			}
		}
	}
}
