/*
 * Represents one purchasable shop entry. It holds the ShopItemInfo, passes it during Initialize to
 * the ShopItemButton on the same object, and forwards button clicks to the owner's callback with
 * the entry's ShopItem. It counts as ready only once Start has run, Initialize has finished and
 * the button's texture load has completed.
 */
using System;

using UnityEngine;

namespace Shop
{
	public class ShopItem : BehaviourBase
	{
		private ShopItemButton mShopItemCtrl;

		private ShopItemInfo _shopItemInfo;

		private bool _started = false;
		private bool _initialized = false;

		public ShopItemInfo ShopItemInfo
		{
			get { return _shopItemInfo; }
			set { _shopItemInfo = value; }
		}

		public bool Started
		{
			get { return _started; }
		}

		public bool Initialized
		{
			get { return _initialized; }
		}

		private Action<Network.Api.ShopGetList.ShopItem> onClickEvent;

		/// <summary>
		/// Write-only; ShopItemsView sets it before calling Initialize.
		/// </summary>
		public Action<Network.Api.ShopGetList.ShopItem> OnClickEvent { set	{ onClickEvent = value; }}

		// Use this for initialization
		private void Awake()
		{
			_started = false;
			_initialized = false;
		}

		// Use this for initialization
		private void Start()
		{
			_started = true;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void Initialize()
		{
			// Repeat calls do nothing, so the click handler is registered with the button only
			// once.
			if (_initialized) { return; }

			if (this.mShopItemCtrl == null)
			{
				this.mShopItemCtrl = this.GetComponent<ShopItemButton>();
			}

			this.mShopItemCtrl.Initialize(this._shopItemInfo);
			this.mShopItemCtrl.RegistOnClickButtonEvent(this.OnClickButton);

			_initialized = true;
		}

		public bool IsReady()
		{
			if (_started == false) { return false; }
			if (_initialized == false) { return false; }
			// Covers the case where Initialize has not run or found no ShopItemButton.
			if (null == this.mShopItemCtrl) { return false; }
			if (this.mShopItemCtrl.LoadedTexture == false) { return false; }

			return true;
		}

		public void SetParentScrollView(UIScrollView scroll_view)
		{
			if (this.mShopItemCtrl != null)
			{
				this.mShopItemCtrl.SetParentScrollView(scroll_view);
			}
		}

		private void OnClickButton()
		{
			if (this.onClickEvent != null)
			{
				this.onClickEvent(this._shopItemInfo.ShopItem);
			}
		}
	}
}
