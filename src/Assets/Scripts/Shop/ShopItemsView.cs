/*
 * Builds a grid of ShopItem entries inside a scroll view. Initialize creates one entry per
 * non-null info, parks it far off the visible area under this object and initializes it. AddItems
 * later moves every entry into the grid and repositions the grid and the table.
 * CalculateGridMaxLine and AdjustPositionFromRawLimit fit the column count and horizontal offset
 * to the screen width, and IsReady waits for every entry's image.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Shop
{
	public class ShopItemsView : UIBase
	{
		[SerializeField]
		private GameObject shopItemPrefab;

		[SerializeField, ObjectSet("ScrollView")]
		private UIScrollView mScrollView;

		[SerializeField, ObjectSet("ScrollView/Table")]
		private UITable mTable;
		[SerializeField, ObjectSet("ScrollView/Table/Grid")]
		private UIGrid mGrid;

		private bool mInitialized = false;
		private bool mStarted = false;

		private List<ShopItem> mItemList;

		private void Awake()
		{
			this.mStarted = false;
			this.mInitialized = false;
			this.mItemList = new List<ShopItem>();
		}

		private void Start()
		{
			mStarted = true;
		}

		private void Update()
		{
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void Initialize(ShopItemInfo[] shop_items, Action<Network.Api.ShopGetList.ShopItem> on_click)
		{
			if (shop_items != null)
			{
				for (int no = 0; no < shop_items.Length; no++)
				{
					if (shop_items[no] == null) { continue; }

					ShopItem item = CreateItemObject(shop_items[no], no);
					item.OnClickEvent = on_click;
					this.mItemList.Add(item);
				}
			}

			// Walks the whole list, so entries from an earlier call are initialized again, which
			// ShopItem ignores, and are pointed at this scroll view.
			foreach (var item in this.mItemList)
			{
				item.Initialize();
				item.SetParentScrollView(this.mScrollView);
			}

			this.mInitialized = true;
		}

		public void AddItems()
		{
			foreach (var item in this.mItemList)
			{
				AddItemObject(item);
			}

			this.mTable.Reposition();
		}

		public void Clear()
		{
			foreach (var item in this.mItemList)
			{
				if (item == null) { continue; }

				item.transform.parent = null;
				UnityEngine.Object.Destroy(item.transform.gameObject);
			}

			mItemList.Clear();

			if (this.mTable != null)
			{
				this.mTable.Reposition();
			}
		}

		public bool IsReady()
		{
			foreach (var item in this.mItemList)
			{
				if (item == null) { continue; }

				if (item.IsReady() == false) { return false; }
			}

			return this.mStarted && this.mInitialized;
		}

		public void CalculateGridMaxLine(float screen_width)
		{
			// Adds columns while one more cell still fits: width 1000 with cellWidth 200, starting
			// at 3, gives 4 and then 5, and stops because 6 cells need 1200.
			while (screen_width >= (this.mGrid.maxPerLine + 1) * this.mGrid.cellWidth)
			{
				this.mGrid.maxPerLine += 1;
			}
		}

		public void AdjustPositionFromRawLimit()
		{
			// Three or fewer columns move the grid to x 110; four or more move it to x -12.
			if (this.mGrid.maxPerLine <= 3)
			{
				this.mGrid.transform.localPosition = new Vector3(110, this.mGrid.transform.localPosition.y, this.mGrid.transform.localPosition.z);
			}
			else if (this.mGrid.maxPerLine >= 4)
			{
				this.mGrid.transform.localPosition = new Vector3(-12, this.mGrid.transform.localPosition.y, this.mGrid.transform.localPosition.z);
			}
		}

		private ShopItem CreateItemObject(ShopItemInfo info, int no)
		{
			var item_object = Instantiate(this.shopItemPrefab, this.transform);

			item_object.transform.name = "ShopItem_" + no;
			ShopItem shop_item = item_object.AddComponent<ShopItem>();
			shop_item.ShopItemInfo = info;

			Transform item_trans = shop_item.transform;
			// Placed at y 10000, well outside the visible area, until AddItems moves it into the
			// grid.
			item_trans.localPosition = new Vector3(item_trans.localPosition.x, 10000, item_trans.localPosition.z);
			return shop_item;
		}

		private void AddItemObject(ShopItem item)
		{
			Transform item_trans = item.transform;
			// Keeps local coordinates when changing parent, and MarkParentAsChanged lets the NGUI
			// widgets pick up their new panel.
			item_trans.SetParent(this.mGrid.transform, false);
			NGUITools.MarkParentAsChanged(item_trans.gameObject);
			this.mGrid.Reposition();
		}
	}
}
