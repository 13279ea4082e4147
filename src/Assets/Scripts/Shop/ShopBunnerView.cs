/*
 * Shows shop banners as a wrapping carousel that snaps each banner to the centre, moves on by
 * itself every few seconds and drives a row of page lights. Initialize starts a coroutine that
 * builds one banner object per entry, waits until every banner reports ready, then sets the
 * spacing and jumps to page 0. Update does nothing until both Start and that coroutine have run.
 * Update, drag centring and ResetScrollView all go through SetPage, which wraps out-of-range
 * indexes and resets the timer. In the alternate ad layout, SetPage also rescales the centred
 * banner and its neighbours.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Shop
{
	public class ShopBunnerView : UIBase
	{
		[SerializeField]
		private GameObject shopBunnerPrefab;

		private UIScrollView mScrollView;

		[ObjectSet("PageLight")]
		public Home.Controller.PageLightController mPageLightCtrl;

		[SerializeField,ObjectSet("Grid_ShopBanner")]
		private UIWrapContent mWrapContent;

		[SerializeField,ObjectSet("Grid_ShopBanner")]
		private UICenterOnChild mCenterOnChild;

		private List<ShopBunner> mBunnerList;

		/// <summary>
		/// Seconds a banner stays centred before Update moves to the next one; every SetPage call
		/// and each banner's InitTimer callback restart this countdown.
		/// </summary>
		private const float CHANGE_BUNNER_TIME = 5.0f;		// 変更までの時間

		private bool _started;
		/// <summary>
		/// Set at the end of ProcessSetup and cleared by Clear; Update and IsReady require it
		/// together with _started.
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// Banner count captured after setup; SetPage wraps indexes with it and ChangeBannerScaling
		/// finds neighbour indexes with it.
		/// </summary>
		private int _bunnerCnt = 0;

		private int mNowBunner;							// 現在表示中のバナー番号
		private float mNowChangeBunnerTime;				// バナー表示開始からの経過時間

		public bool Started
		{
			get { return _started; }
		}

		public bool Initialied
		{
			get { return _initialized; }
		}

		public int BunnerCnt
		{
			get { return _bunnerCnt; }
		}

		private void Awake()
		{
			mScrollView = this.GetComponent<UIScrollView>();

			mNowBunner = 0;
			mNowChangeBunnerTime = 0.0f;

			_initialized = false;
			_started = false;

			mBunnerList = new List<ShopBunner>();
		}

		private void Start()
		{
			// Height divided by width, so a screen 1080 wide and 1920 high gives about 1.78, falls
			// through every branch below and leaves the wrap content where it is; the offset only
			// changes in the alternate ad layout.
			float aspect_ratio = (float)Screen.height / (float)Screen.width;

			float pos_Y = mWrapContent.transform.localPosition.y;

			if (1.5f < aspect_ratio && aspect_ratio <= 1.6f)
			{
				if (SystemConfigs.IsChangedAdDesign)
				{
					pos_Y = 0;
				}
				else
				{
					pos_Y = mWrapContent.transform.localPosition.y;
				}
			}
			else if (1.35f < aspect_ratio && aspect_ratio <= 1.5f)
			{
				if (SystemConfigs.IsChangedAdDesign)
				{
					pos_Y = -10;
				}
				else
				{
					pos_Y = mWrapContent.transform.localPosition.y;
				}
			}
			else if (aspect_ratio <= 1.35f)
			{
				if (SystemConfigs.IsChangedAdDesign)
				{
					pos_Y = -10;
				}
				else
				{
					pos_Y = mWrapContent.transform.localPosition.y;
				}
			}

			Vector3 changePos = new Vector3(mWrapContent.transform.localPosition.x, pos_Y , mWrapContent.transform.localPosition.z);
			mWrapContent.transform.localPosition = changePos;
			mCenterOnChild.nextPageThreshold = 1f;

			_started = true;
		}

		private void Update()
		{
			if (_started == false) { return; }
			if (_initialized == false) { return; }

			if (mBunnerList.Count <= 1) { return; }		// 1以下ならページ送り不要

			// 一定時間で自動的にページを送る
			this.mNowChangeBunnerTime += Time.deltaTime;

			// Example: with three banners showing index 2, passing five seconds makes mNowBunner
			// 3, which SetPage wraps back to 0 through StartPage.
			if (this.mNowChangeBunnerTime > CHANGE_BUNNER_TIME)
			{
				this.mNowBunner++;

				// Caps the centring spring so the automatic page turn animates slowly even after
				// ResetScrollView raised it to 5000.
				if (mCenterOnChild.springStrength > 20f) { mCenterOnChild.springStrength = 20f; }

				this.SetPage(this.mNowBunner);
			}

			//ページIDのライト変更
			mPageLightCtrl.SetPage(this.mNowBunner);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void Initialize(Network.Api.ShopGetList.Banner[] banners, Action<Network.Api.ShopGetList.Banner> on_click)
		{
			// Setup runs as a coroutine because it waits for banner content; IsReady stays false
			// until it finishes.
			StartCoroutine(ProcessSetup(banners, on_click));
		}

		private IEnumerator ProcessSetup(Network.Api.ShopGetList.Banner[] banners, Action<Network.Api.ShopGetList.Banner> on_click)
		{
			if (banners != null)
			{
				// Each banner is named by its index, so SortAlphabetically keeps list order and a
				// child's name matches its position in mBunnerList, which DragBunner relies on.
				for (int no = 0; no < banners.Length; no++)
				{
					var bunner = CreateShopBunner(no, banners[no]);
					bunner.OnClickEvent = on_click;
					this.mBunnerList.Add(bunner);
				}

				this._bunnerCnt = this.mBunnerList.Count;

				mWrapContent.SortAlphabetically();

				//全てのバナーが情報を読み終わるまで待つ
				yield return new WaitWhile(() => { return false == IsReadyShopBanners(); });

				//ライト生成
				mPageLightCtrl.CreateLights(_bunnerCnt,11);

				//広告文言調整用
				if (SystemConfigs.IsChangedAdDesign)
				{
					// In the alternate ad layout, item spacing and the height of the page lights
					// depend on aspect ratio. A ratio of 1.4 gives spacing 630 and lights at 230;
					// ratios above 1.6 keep the current spacing and put the lights at 240.
					if (this.mBunnerList != null && this.mBunnerList.Count > 0)
					{
						float aspect_ratio = (float)Screen.height / (float)Screen.width;
						var itemSize = mWrapContent.itemSize;
						float lightPos = 240f;

						if (1.5f < aspect_ratio && aspect_ratio <= 1.6f)
						{
							itemSize = 590;
							lightPos = 240f;
						}
						else if (1.35f < aspect_ratio && aspect_ratio <= 1.5f)
						{
							itemSize = 630;
							lightPos = 230f;
						}
						else if (aspect_ratio <= 1.35f)
						{
							itemSize = 680;
							lightPos = mPageLightCtrl.gameObject.transform.localPosition.y;
						}

						if (this.mBunnerList != null && this.mBunnerList.Count > 0)
						{
							mWrapContent.itemSize = itemSize;
						}
						mWrapContent.SortAlphabetically();
						// Sorting again and calling WrapContent after itemSize changes lays the
						// children out at the new spacing.
						mWrapContent.WrapContent();

						mPageLightCtrl.gameObject.transform.localPosition = new Vector3(mPageLightCtrl.gameObject.transform.localPosition.x, lightPos, mPageLightCtrl.gameObject.transform.localPosition.z);
					}
				}
				else
				{
					if (this.mBunnerList != null && this.mBunnerList.Count > 0)
					{
						// The normal layout spaces items by the width of the first banner.
						mWrapContent.itemSize = mBunnerList[0].Width;
						mWrapContent.SortAlphabetically();
						mWrapContent.WrapContent();
					}
				}
			}

			// Hooked up after the list is built; with null banners the list stays empty,
			// SetPage(0) returns at once, and the view is still marked initialized.
			mCenterOnChild.onCenter = DragBunner;

			this.SetPage(0);

			this._initialized = true;
		}

		private bool IsReadyShopBanners()
		{
			// Null entries are skipped, so an empty list counts as ready.
			foreach (var item in mBunnerList)
			{
				if (item == null) { continue; }

				if (item.IsReady() == false) { return false; }
			}

			return true;
		}

		public bool IsReady()
		{
			if (IsReadyShopBanners() == false) { return false; }
			return _started && this._initialized;
		}

		public void Clear()
		{
			// Detaching before Destroy takes the object out of the wrap content's children at
			// once, since Destroy only takes effect at the end of the frame; resetting index,
			// timer and the initialized flag lets Initialize build again.
			if (this.mBunnerList == null) { return; }

			foreach (var item in this.mBunnerList)
			{
				item.transform.gameObject.SetActive(false);
				item.transform.parent = null;
				UnityEngine.Object.Destroy(item.transform.gameObject);
			}

			mBunnerList.Clear();
			mPageLightCtrl.ClearAllPageLights();
			this.mNowBunner = 0;
			this.mNowChangeBunnerTime = 0.0f;
			this._initialized = false;
		}

		public void ResetScrollView()
		{
			if (this.mScrollView == null) { return; }

			// DraggablePanel対応
			Vector3 move = Vector3.zero;
			// Moves the scroll view by the negative of its world x position, and a spring of 5000
			// then makes the snap to page 0 almost immediate.
			move.x = this.mScrollView.transform.position.x;
			mScrollView.MoveAbsolute(move * -1f);

			mCenterOnChild.springStrength = 5000;

			this.SetPage(0);
		}

		private ShopBunner CreateShopBunner(int no, Network.Api.ShopGetList.Banner banner_info)
		{
			// Added under the wrap content so UIWrapContent lays it out; the ShopBunner component
			// is added here, not taken from the prefab.
			var objBunner = NGUITools.AddChild(this.mWrapContent.gameObject, this.shopBunnerPrefab);

			objBunner.SetActive(true);
			objBunner.AddComponent<ShopBunner>();
			objBunner.transform.localScale = Vector3.one;

			objBunner.transform.name = no.ToString("D2");	// SortAlphabetically で並ぶので桁を揃える

			ShopBunner bunner = objBunner.GetComponent<ShopBunner>();
			// Handing over InitializeTimer lets the banner restart the auto-advance countdown.
			bunner.InitTimer = InitializeTimer;
			bunner.Initialize(banner_info);

			return bunner;
		}

		// バナードラッグ時の処理
		private void DragBunner(GameObject centeredObj)
		{
			if (centeredObj == null) { return; }

			int no = 0;
			// Child names are two-digit indexes such as 03, which parse to 3; any Banner text is
			// removed first, and a name that fails to parse leaves 0.
			int.TryParse(centeredObj.name.Replace("Banner", string.Empty), out no);
			if (no == this.mNowBunner) { return; }	// ページ送り処理と同じタイミングなので無視する

			// Same cap as in Update, so drag-driven centring also stays slow after a reset.
			if (mCenterOnChild.springStrength > 20f) { mCenterOnChild.springStrength = 20f; }

			this.SetPage(no);
		}

		// 指定された番号のバナーにスクロール
		private void SetPage(int no)
		{
			if (mBunnerList == null) { return; }
			if (this.mBunnerList.Count <= 0) { return; }

			// Out-of-range indexes wrap: with 4 banners, 4 becomes 0 and -1 becomes 3.
			if (no >= this._bunnerCnt)
			{
				this.StartPage();
			}
			else if (no < 0)
			{
				this.EndPage();
			}
			else
			{
				this.mNowBunner = no;
			}

			this.mNowChangeBunnerTime = 0.0f;

			if (SystemConfigs.IsChangedAdDesign)
			{
				ChangeBannerScaling();
			}

			// 現在表示している番号にドラッグさせる
			GameObject bunnerObj = this.mBunnerList[this.mNowBunner].transform.gameObject;
			// If the centring callback fires for this banner, DragBunner finds that the index
			// already matches and returns.
			mCenterOnChild.CenterOn(bunnerObj.transform);
		}

		private void ChangeBannerScaling()
		{
			float aspect_ratio = (float)Screen.height / (float)Screen.width;
			float scale = 0.7695f;
			float subScale = 0.672f;

			// The centred banner gets scale and its neighbours subScale, both larger on squarer
			// screens; ratios above 1.6 keep 0.7695 and 0.672.
			if (1.5f < aspect_ratio && aspect_ratio <= 1.6f)
			{
				scale = 0.80f;
				subScale = 0.70f;
			}
			else if (1.35f < aspect_ratio && aspect_ratio <= 1.5f)
			{
				scale = 0.85f;
				subScale = 0.75f;
			}
			else if (aspect_ratio <= 1.35f)
			{
				scale = 0.9f;
				subScale = 0.8f;
			}

			if (this._bunnerCnt == 1)
			{
				this.mBunnerList[this.mNowBunner].transform.localScale = new Vector3(scale, scale);
			}
			else if (this._bunnerCnt == 2)
			{
				// With two banners the other index is 1 minus the current one, so current 0 gives
				// 1.
				int nextNo = this._bunnerCnt - this.mNowBunner - 1;

				this.mBunnerList[this.mNowBunner].transform.localScale = new Vector3(scale, scale);
				this.mBunnerList[nextNo].transform.localScale = new Vector3(subScale, subScale);
			}
			else
			{
				this.mBunnerList[this.mNowBunner].transform.localScale = new Vector3(scale, scale);

				// With three or more banners the neighbours wrap: at index 0 the last banner and
				// index 1 shrink, and at the last index the one before it and index 0 shrink.
				// Banners further away keep whatever scale they had.
				if (this.mNowBunner == 0)
				{
					this.mBunnerList[this._bunnerCnt - 1].transform.localScale = new Vector3(subScale, subScale);
					this.mBunnerList[this.mNowBunner + 1].transform.localScale = new Vector3(subScale, subScale);
				}
				else if (this.mNowBunner == this._bunnerCnt - 1)
				{
					this.mBunnerList[this.mNowBunner - 1].transform.localScale = new Vector3(subScale, subScale);
					this.mBunnerList[0].transform.localScale = new Vector3(subScale, subScale);
				}
				else
				{
					int nextNo = this.mNowBunner + 1;
					int beforeNo = this.mNowBunner - 1;
					this.mBunnerList[nextNo].transform.localScale = new Vector3(subScale, subScale);
					this.mBunnerList[beforeNo].transform.localScale = new Vector3(subScale, subScale);
				}
			}
		}

		// タイマー初期化
		private void InitializeTimer()
		{
			this.mNowChangeBunnerTime = 0.0f;
		}

		private void StartPage()
		{
			// Used when SetPage is given an index past the end.
			this.mNowBunner = 0;
			this.mNowChangeBunnerTime = 0.0f;
		}

		private void EndPage()
		{
			// Used when SetPage is given a negative index.
			this.mNowBunner = this._bunnerCnt - 1;
			this.mNowChangeBunnerTime = 0.0f;
		}
	}
}
