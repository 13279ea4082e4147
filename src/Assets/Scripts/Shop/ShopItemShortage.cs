/*
 * Runs a modal that tells the player they lack keys or diamonds and offers one store product to
 * cover the shortfall. Callers fill Settings before opening; _In then fetches the store list,
 * picks the product and fills in text and header. It waits for Start, then shows the root and
 * plays the tweens. _Out plays the tweens, invokes OnFinish and destroys the object, so each
 * instance opens once. Instance points at the most recently awakened copy, and the labels track
 * key and diamond counts through callbacks added in Awake and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Shop
{
	public class ShopItemShortage : MainBase
	{
		/// <summary>
		/// isAdv shows the key and diamond header; needCount is the amount the chosen product
		/// should cover and also appears in the warning text.
		/// </summary>
		public struct Option
		{
			public bool						isAdv;
			public Network.ShopType			shopType;
			public long						needCount;
		}

		private static ShopItemShortage _instance;

		public Action OnClickKeyPlus;
		public Action OnClickDiamondPlus;
		public Action OnFinish;
		public Action OnEnterFreeShop;

		[SerializeField]
		private GameObject								mRoot;

		[ObjectSet("set/Header")]
		[SerializeField]
		private GameObject								mHeaderObj;
		[ObjectSet("set/Header/Anchor_Have_Key&Diamond/Have_Key/Label_KeyNumber")]
		[SerializeField]
		private UILabel									mKeyCountLbl;
		[ObjectSet("set/Header/Anchor_Have_Key&Diamond/Have_Key/Button_BuyKey")]
		[SerializeField]
		private UIButton								mBuyKeyBtn;

		[ObjectSet("set/Header/Anchor_Have_Key&Diamond/Have_Diamond/Label_DiamondNumber")]
		[SerializeField]
		private UILabel									mDiamondCountLbl;
		[ObjectSet("set/Header/Anchor_Have_Key&Diamond/Have_Diamond/Button_BuyDiamond")]
		[SerializeField]
		private UIButton								mBuyDiamondBtn;

		[ObjectSet("set/anime_text")]
		[SerializeField]
		private GameObject								mAnimeTextObj;
		[ObjectSet("set/anime_text/Label_WarningWord")]
		[SerializeField]
		private UILabel									mWarningWordLbl;

		[ObjectSet("set/anime_text/anime_button_ShopItem/Button_ShopItem")]
		[SerializeField]
		private UIButton								mShopItemBtn;
		[ObjectSet("set/anime_text/anime_button_ShopItem/Button_ShopItem/Label_Price")]
		[SerializeField]
		private UILabel									mPriceLbl;
		[ObjectSet("set/anime_text/anime_button_ShopItem/Button_ShopItem/Texture_ShopItemImage")]
		[SerializeField]
		private UITexture								mShopItemTexture;

		[ObjectSet("set/Screen_cover_anime")]
		[SerializeField]
		private GameObject								mFadeObj;
		[ObjectSet("set/Screen_cover_anime/Screen_Cover")]
		[SerializeField]
		private UIButton								mFadeBtn;

		[ObjectSet("set/anime_button/Button_Free")]
		[SerializeField]
		private UIButton								mFreeBtn;
		[ObjectSet("set/anime_button/Button_Free/base_on")]
		[SerializeField]
		private GameObject								mFreeBtnOn;

		private UITweener[]								mTweens;

		private bool									_started;

		public Option									Settings
		{
			get;
			set;
		}

		public static ShopItemShortage Instance
		{
			get { return _instance; }
		}

		public bool Started { get { return this._started; } }

		public bool IsOpen { get; private set; }

		protected override string ViewName { get { return "アイテム購入催促画面"; } }

		/// <summary>
		/// These flags stop a second _In or _Out from starting while one is still yielding.
		/// </summary>
		private bool									mInRequest;
		private bool									mOutRequest;

		/// <summary>
		/// Product chosen by _In; the item button buys this one.
		/// </summary>
		private ShopItemInfo							PurchaseItem;

		// Use this for initialization
		private void Awake()
		{
			_instance = this;

			this._started = false;
			this.mInRequest = false;
			this.mOutRequest = false;
			this.PurchaseItem = null;

			DiaParam.RegistUpdateDiaCount(this.UpdateDiamond);
			KeyParam.RegistUpdateKeyCount(this.UpdateKey);
		}

		// Use this for initialization
		private void Start()
		{
			SetButtonListener(this.mShopItemBtn, OnClick_ShopItemButton);
			SetButtonListener(this.mFadeBtn, OnClick_FadeButton);
			SetButtonListener(this.mFreeBtn, OnClick_FreeButton);

			// Includes inactive children so tweens under the hidden root are found; the root stays
			// hidden until _In shows it.
			mTweens = this.GetComponentsInChildren<UITweener>(true);
			SetActive(this.mRoot, false);

			_started = true;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			DiaParam.UnregistUpdateDiaCount(this.UpdateDiamond);
			KeyParam.UnregistUpdateKeyCount(this.UpdateKey);

			_instance = null;
		}

		protected override IEnumerator _In()
		{
			if (this.IsOpen) { yield break; }
			if (this.mInRequest) { yield break; }

			this.mInRequest = true;

			Common.Loading.Manager.On(false);

			// The free shop entry is hidden for key shortages.
			if (Settings.shopType == Network.ShopType.Key)
			{
				SetActive(this.mFreeBtn, false);
			}
			else
			{
				SetActive(this.mFreeBtn, true);
			}
			eResult result = eResult.NONE;
			// The callback only records the result; the coroutine waits until it leaves NONE,
			// whatever that result is.
			PurchaseManager.GetShopList((eResult _result, List<PurchaseInfo> purchases, Dictionary<string, ProductInfo> products) => { result = _result; });

			yield return new WaitWhile(() => { return result == eResult.NONE; });

			this.PurchaseItem = null;
			List<ShopItemInfo> shop_items = PurchaseManager.GetShopItemInfoList(this.Settings.shopType);
			// Takes the first valid product whose total count covers needCount; if none does, the
			// last valid one stays selected. A need of 15 with products of 10, 20 and 50 picks 20,
			// and a need of 100 picks 50.
			foreach (var shop_item in shop_items)
			{
				if (shop_item == null) { continue; }
				if (shop_item.ShopItem == null) { continue; }
				if (shop_item.ProductInfo == null) { continue; }

				this.PurchaseItem = shop_item;

				if (this.Settings.needCount <= this.PurchaseItem.ShopItem.GetTotalItemCount(Settings.shopType))
				{
					break;
				}
			}

			// With no valid product, the image and price stay as they were and
			// OnClick_ShopItemButton does nothing.
			if (PurchaseItem != null)
			{
				LoadItemTexture(PurchaseItem.ShopItem.image);

				mPriceLbl.text = PurchaseItem.ProductInfo.PriceText;
			}

			Common.Loading.Manager.Off();

			if (this.Settings.isAdv)
			{
				SetActive(mHeaderObj, true);

				SetButtonListener(mBuyKeyBtn,
					() =>
					{
						// The buy buttons are ignored while purchasing is disabled.
						if (PurchaseManager.IsEnablePurchased == false) { return; }

						if (OnClickKeyPlus != null)
						{
							OnClickKeyPlus();
						}
					});

				SetButtonListener(mBuyDiamondBtn,
					() =>
					{
						if (PurchaseManager.IsEnablePurchased == false) { return; }

						if (OnClickDiamondPlus != null)
						{
							OnClickDiamondPlus();
						}
					});

				SetText(mKeyCountLbl, KeyParam.TotalKey.ToString());
				SetText(mDiamondCountLbl, DiaParam.TotalDia.ToString());
			}
			else
			{
				SetActive(mHeaderObj, false);

				SetButtonListener(mBuyKeyBtn, null);
				SetButtonListener(mBuyDiamondBtn, null);
			}

			if( Settings.shopType == Network.ShopType.Key)
			{
				// The localized text takes needCount as its argument; if the label has an image
				// manager, it builds the inline images before the modal appears.
				mWarningWordLbl.text = string.Format(LocalizeManager.GetUi("MODAL_MSG_NEED_KEY"), Settings.needCount);
				Adv.Message.GeneralImageManager imageManager = mWarningWordLbl.GetComponent<Adv.Message.GeneralImageManager>();
				if (imageManager != null)
				{
					imageManager.SetImagePos();
					yield return imageManager.CreateGeneralImages(false);
					imageManager.SetActiveAllObjects(true);
				}
			}
			else if (Settings.shopType == Network.ShopType.Diamond)
			{
				mWarningWordLbl.text = string.Format(LocalizeManager.GetUi("MODAL_MSG_NEED_DIAMOND"), Settings.needCount);
				Adv.Message.GeneralImageManager imageManager = mWarningWordLbl.GetComponent<Adv.Message.GeneralImageManager>();
				if (imageManager != null)
				{
					imageManager.SetImagePos();
					yield return imageManager.CreateGeneralImages(false);
					imageManager.SetActiveAllObjects(true);
				}
			}

			// _In may start before Start has hooked the buttons and found the tweens, so it waits
			// for that first.
			yield return new WaitWhile(() => { return this._started == false; });

			if (this.mRoot != null && this.mRoot.activeSelf == false)
			{
				SetActive(this.mRoot, true);
			}

			Sound.Manager.PlayModalSE();

			if (this.mTweens != null)
			{
				yield return PlayTweensAndWait(this.mTweens, 1);
			}

			// IsOpen turns true only after the opening tweens finish, so an _Out during opening
			// returns without closing.
			this.mInRequest = false;

			this.IsOpen = true;
		}

		protected override IEnumerator _Out()
		{
			if (this.IsOpen == false) { yield break; }
			if (this.mOutRequest) { yield break; }

			this.mOutRequest = true;

			Sound.Manager.PlayModalSE();

			if (this.mTweens != null)
			{
				yield return PlayTweensAndWait(this.mTweens, 2);
			}

			this.IsOpen = false;
			this.mOutRequest = false;

			// OnFinish runs before Destroy, while the object still exists.
			if (this.OnFinish != null)
			{
				this.OnFinish();
			}

			// ボタンが残ってしまうので消す
			Destroy(this.gameObject);
		}

		public bool IsReady()
		{
			return this._started;
		}

		private void LoadItemTexture(string image)
		{
			if (this.mShopItemTexture == null) { return; }

			GeneralImage.Manager.Load(image, (Texture2D tex) =>
			{
				if (tex != null)
				{
					this.mShopItemTexture.mainTexture = tex;
				}
			}, GeneralImage.Manager.LoadType.LoadOrDownload, string.Empty, false);
		}

		private void OnClick_ShopItemButton()
		{
			if (PurchaseManager.IsEnablePurchased == false) { return; }

			if (this.PurchaseItem == null) { return; }
			if (this.PurchaseItem.ShopItem == null) { return; }

			// アイテムの購入開始
			PurchaseManager.PurchaseStart(this.PurchaseItem.ShopItem.product_id,
				(eResult res, PurchaseInfo info) =>
				{
					StartCoroutine(Out());
				});
		}

		private void OnClick_FadeButton()
		{
			StartCoroutine(Out());
		}

		private void OnClick_FreeButton()
		{
			if (this.OnEnterFreeShop != null)
			{
				this.OnEnterFreeShop();
			}
		}

		/// <summary>
		/// Registered with DiaParam in Awake; keeps the label current while the modal is open.
		/// </summary>
		private void UpdateDiamond(long count)
		{
			SetText(mDiamondCountLbl, count.ToString());
		}

		private void UpdateKey(long count)
		{
			SetText(mKeyCountLbl, count.ToString());
		}

	}
}
