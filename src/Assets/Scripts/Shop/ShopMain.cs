/*
 * Drives a tabbed in-game shop screen with special, diamond, path and free-point tabs plus a
 * banner strip. OpenShop activates the root and runs Enter, which fetches the product list through
 * PurchaseManager and, on success, runs In. The _In override clears and rebuilds the item grids
 * and banners, selects the requested tab and plays the open tweens; _Out clears the grids, plays
 * the close tweens and unbinds the tab handlers. The _isOpen flag is shared by the tab handlers,
 * which ignore toggles until an opening finishes, except the free tab. Store purchases and free
 * buys end by refetching the list and rebuilding the current tab through ProcessPurchaseCompleted,
 * while the free tab refreshes its point labels separately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shop
{
	/// <summary>
	/// Overrides _In, _Out, ViewName and OnDestroy of MainBase; In and Out, used by Enter and
	/// CloseShop, are inherited.
	/// </summary>
	public class ShopMain : MainBase
	{
		/// <summary>
		/// Tab selected on the screen, held in _itemType and passed to OpenShop; FREE has no item
		/// grid, only the point area mFreeAreaObj.
		/// </summary>
		public enum eTabType
		{
			SPECIAL = 0,
			DIA = 1,
			PATH = 2,
			FREE = 3,
		}

		/// <summary>
		/// Current tab. OpenShop sets it before entering, and ForceChangeShopState and each tab
		/// handler also set it. _In and ProcessPurchaseCompleted read it to pick which grid to show
		/// or rebuild.
		/// </summary>
		private eTabType _itemType;
		/// <summary>
		/// The GameObject this component sits on, cached in Awake; Initialize hides it and OpenShop
		/// reactivates it.
		/// </summary>
		private GameObject mRoot;

		[SerializeField]
		private GameObject getFreePrefab;

		[SerializeField]
		[ObjectSet("set/anime")]
		private GameObject mViewAnimeObj;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab")]
		private UIGrid mTabGrid;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Paths")]
		private UIToggle mTabPathsToggle;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Paths/tab_on/Label_Paths_on")]
		private UILabel mTabPathToggleOnLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Paths/tab_off/Label_Paths_off")]
		private UILabel mTabPathToggleOffLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Diamond")]
		private UIToggle mTabDiamondToggle;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Diamond/tab_on/Label_Diamond_on")]
		private UILabel mTabDiamondToggleOnLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Diamond/tab_off/Label_Diamond_off")]
		private UILabel mTabDiamondToggleOffLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Special")]
		private UIToggle mTabSpecialToggle;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Special/tab_on/Label_Special_on")]
		private UILabel mTabSpecialToggleOnLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Special/tab_off/Label_Special_off")]
		private UILabel mTabSpecialToggleOffLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Free")]
		private UIToggle mTabFreeToggle;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Free/tab_on/Label_Free_on")]
		private UILabel mTabFreeToggleOnLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Tab/Tab_Free/tab_off/Label_Free_off")]
		private UILabel mTabFreeToggleOffLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/drug")]
		private GameObject mDragObj;

		[SerializeField]
		[ObjectSet("set/WarningWord")]
		private GameObject mWarningWordObj;

		[SerializeField]
		[ObjectSet("set/WarningWord/Label_WarningWord")]
		private UILabel mWarningWordLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area")]
		private GameObject mFreeAreaObj;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Label_Text_1")]
		private UILabel mLaPointExplainLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Label_Text_2")]
		private UILabel mLaPointStatusTitleLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Label_PointNumber")]
		private UILabel mLaPointLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Update")]
		private UIButton mUpdateButton;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Update/base_on")]
		private GameObject mUpdateButtonOn;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Update/Label_Update")]
		private UILabel mUpdateButtonLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_ConvertInfo")]
		private UIButton mConvertInfoButton;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_ConvertInfo/base_on")]
		private GameObject mConvertInfoButtonOn;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_ConvertInfo/base_on/Label_ConvertInfo_on")]
		private UILabel mConvertInfoButtonOnLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_ConvertInfo/base_off/Label_ConvertInfo_off")]
		private UILabel mConvertInfoButtonOffLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Earn")]
		private UIButton mEarnButton;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Earn/base_on")]
		private GameObject mEarnButtonOn;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Earn/base_on/Label_Earn_on")]
		private UILabel mEarnButtonOnLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Button_Earn/base_off/Label_Earn_off")]
		private UILabel mEarnButtonOffLbl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Free_Area/Label_ConversionRate")]
		private UILabel mConversionRateLbl;

		[SerializeField]
		[ObjectSet("set/WarningWord/Screnn_Cover")]
		private GameObject mFadeObj;

		[SerializeField]
		[ObjectSet("set/anime/Banner_Area/ScrollView_ShopBanner")]
		private ShopBunnerView mBannerViewCtrl;

		[SerializeField]
		[ObjectSet("set/anime/Banner_Area/ScrollView_ShopBanner_Pattern_B")]
		private ShopBunnerView mBannerViewCtrlTypeB;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Anchor/Paths_Area")]
		private ShopItemsView mPathsViewCtrl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Anchor/Diamond_Area")]
		private ShopItemsView mDiamondViewCtrl;

		[SerializeField]
		[ObjectSet("set/anime/Tab_Area/Anchor/Special_Area")]
		private ShopItemsView mSpecialsViewCtrl;

		[SerializeField]
		[ObjectSet("Banner_Area")]
		private GameObject goBannerArea;

		[SerializeField]
		[ObjectSet("Screen_cover_anime")]
		private GameObject goScreenCoverAnime;

		[SerializeField]
		[ObjectSet("Screen_cover_anime/Screen_cover")]
		private UIButton buttonCloseForAdv;

		/// <summary>
		/// Set in Start after the grids have their column limits; exposed through Started.
		/// </summary>
		private bool _started;
		/// <summary>
		/// True from the end of a full _In until the end of _Out. It gates CloseShop, the early
		/// return in _In and three of the four tab handlers.
		/// </summary>
		private bool _isOpen;
		private Action _onEnterFinished;
		private Action _onExitFinished;
		/// <summary>
		/// Invoked at the start of _Out, and only when the shop is actually open.
		/// </summary>
		public Action OnBeforeExit;
		private UITweener[] mMainTweens;
		/// <summary>
		/// Null unless SetStoryMode ran; _In and _Out then play only mMainTweens.
		/// </summary>
		private UITweener[] coverTweens;

		public eTabType ItemType
		{
			get { return _itemType; }
		}

		public bool Started
		{
			get { return _started; }
		}

		public bool IsOpen
		{
			get { return _isOpen; }
		}

		/// <summary>
		/// True while _In runs; Enter also clears it when the list fetch fails.
		/// </summary>
		public bool IsInRequest { get; private set; }

		public bool IsOutRequest { get; private set; }

		/// <summary>
		/// Write-only. Each assignment replaces the previous callback, so only one listener is
		/// kept; it is called near the end of _In after the tab areas are set.
		/// </summary>
		public Action OnEnterFinished
		{
			set { _onEnterFinished = value; }
		}

		public Action OnExitFinished
		{
			set { _onExitFinished = value; }
		}

		protected override string ViewName
		{
			get { return "ショップ画面"; }
		}

		/// <summary>
		/// Caches components, picks the banner variant, hides the free area and the warning, binds
		/// the three free-area buttons and writes localized labels once. The on and off labels of
		/// each toggle share one text.
		/// </summary>
		private void Awake()
		{
			mRoot = gameObject;
			mMainTweens = mViewAnimeObj.GetComponents<UITweener>();

			if (SystemConfigs.IsChangedAdDesign)
			{
				BehaviourBase.SetActive(mBannerViewCtrl, false);
				BehaviourBase.SetActive(mBannerViewCtrlTypeB, true);
			}
			else
			{
				BehaviourBase.SetActive(mBannerViewCtrlTypeB, false);
				BehaviourBase.SetActive(mBannerViewCtrl, true);
			}

			BehaviourBase.SetActive(mFreeAreaObj, false);
			BehaviourBase.SetActive(mWarningWordObj, false);

			UIBase.SetButtonListener(mUpdateButton, OnClick_UpdateButton, false);
			UIBase.SetButtonListener(mConvertInfoButton, OnClick_ConvertInfoButton, false);
			UIBase.SetButtonListener(mEarnButton, OnClick_EarnButton, false);

			mTabPathToggleOnLbl.text = mTabPathToggleOffLbl.text = LocalizeManager.GetUi("BUT_ITEM_KEY");
			mTabDiamondToggleOnLbl.text = mTabDiamondToggleOffLbl.text = LocalizeManager.GetUi("BUT_ITEM_DIAMOND");
			mTabSpecialToggleOnLbl.text = mTabSpecialToggleOffLbl.text = LocalizeManager.GetUi("BUT_ITEM_SPECIAL");
			mTabFreeToggleOnLbl.text = mTabFreeToggleOffLbl.text = LocalizeManager.GetUi("BUT_ITEM_FREE");
			mUpdateButtonLbl.text = LocalizeManager.GetUi("BUT_FREE_UPDATE");
			mConvertInfoButtonOnLbl.text = mConvertInfoButtonOffLbl.text = LocalizeManager.GetUi("BUT_FREE_CONVERTINTO");
			mEarnButtonOnLbl.text = mEarnButtonOffLbl.text = LocalizeManager.GetUi("BUT_FREE_EARN");
			mLaPointStatusTitleLbl.text = LocalizeManager.GetUi("MODAL_TITLE_FREE");

			_started = false;
			_isOpen = false;
			IsInRequest = false;
			IsOutRequest = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private void Start()
		{
			// Uses the UI root's actual width when a root exists and falls back to Screen.width,
			// so each grid's column count follows the scaled UI size rather than raw pixels.
			int screenWidth = Screen.width;
			if (UI.Root.Current != null)
			{
				screenWidth = Mathf.RoundToInt(UI.Root.Current.GetActualScreenSize().x);
			}

			if (mPathsViewCtrl != null)
			{
				mPathsViewCtrl.CalculateGridMaxLine(screenWidth);
			}
			if (mDiamondViewCtrl != null)
			{
				mDiamondViewCtrl.CalculateGridMaxLine(screenWidth);
			}
			if (mSpecialsViewCtrl != null)
			{
				mSpecialsViewCtrl.CalculateGridMaxLine(screenWidth);
			}

			_started = true;
		}

		public void Initialize()
		{
			// Hides the root until OpenShop turns it back on.
			BehaviourBase.SetActive(mRoot, false);
		}

		/// <summary>
		/// Stores the requested tab before starting Enter, so _In reads it. A call made while
		/// already open reaches the early path in _In, which only switches tabs.
		/// </summary>
		public void OpenShop(eTabType type = eTabType.SPECIAL)
		{
			if (mRoot != null && !mRoot.activeSelf)
			{
				BehaviourBase.SetActive(mRoot, true);
			}
			_itemType = type;
			StartCoroutine(Enter());
		}

		public void CloseShop()
		{
			// Ignored unless a previous opening has finished.
			if (!_isOpen)
			{
				return;
			}
			StartCoroutine(Out());
		}

		/// <summary>
		/// Must run before opening for the cover tweens to play, since coverTweens is only filled
		/// here. Passing true to GetComponentsInChildren also collects tweens on inactive children.
		/// </summary>
		public void SetStoryMode()
		{
			BehaviourBase.SetActive(goBannerArea, false);
			BehaviourBase.SetActive(goScreenCoverAnime, true);
			UIBase.SetButtonListener(buttonCloseForAdv, () =>
			{
				CloseShop();
			}, true);

			if (goScreenCoverAnime != null)
			{
				coverTweens = goScreenCoverAnime.GetComponentsInChildren<UITweener>(true);
			}
		}

		/// <summary>
		/// The callback only stores the result, and WaitWhile polls each frame until
		/// PurchaseManager reports something other than NONE. On FAILED the loading indicator is
		/// removed and the screen is not animated in, though the root stays active.
		/// </summary>
		private IEnumerator Enter()
		{
			Common.Loading.Manager.On(false);

			eResult result = eResult.NONE;
			PurchaseManager.GetShopList(new ReceivedGetProducts((eResult _result, List<PurchaseInfo> _purchases, Dictionary<string, ProductInfo> _products) =>
			{
				result = _result;
			}));
			yield return new WaitWhile(() => result == eResult.NONE);

			if (result == eResult.FAILED)
			{
				IsInRequest = false;
				Common.Loading.Manager.Off();
				yield break;
			}

			yield return In();
			Common.Loading.Manager.Off();
		}

		protected override IEnumerator _In()
		{
			BehaviourBase.SetActive(mFreeAreaObj, false);
			IsInRequest = true;

			// Handlers are bound before ForceChangeShopState so the toggle changes it makes reach
			// them. On the first open _isOpen is still false, so the path, diamond and special
			// handlers return at once and only the free handler reacts.
			EventDelegate.Set(mTabPathsToggle.onChange, OnChanged_PathToggle);
			EventDelegate.Set(mTabDiamondToggle.onChange, OnChanged_DiamondToggle);
			EventDelegate.Set(mTabSpecialToggle.onChange, OnChanged_SpecialToggle);
			EventDelegate.Set(mTabFreeToggle.onChange, OnChanged_FreeToggle);

			// Already open: only switch tabs. With _isOpen true the bound handlers now run and
			// reload the chosen grid.
			if (_isOpen)
			{
				ForceChangeShopState(_itemType);
				IsInRequest = false;
				Common.Loading.Manager.Off();
				yield break;
			}

			// Grids and the active banner view are cleared before the tweens so no stale items
			// appear during the opening.
			if (mSpecialsViewCtrl != null)
			{
				mSpecialsViewCtrl.Clear();
			}
			if (mPathsViewCtrl != null)
			{
				mPathsViewCtrl.Clear();
			}
			if (mDiamondViewCtrl != null)
			{
				mDiamondViewCtrl.Clear();
			}

			if (SystemConfigs.IsChangedAdDesign)
			{
				if (mBannerViewCtrlTypeB != null)
				{
					BehaviourBase.SetActive(mBannerViewCtrlTypeB, false);
					mBannerViewCtrlTypeB.Clear();
					mBannerViewCtrlTypeB.ResetScrollView();
				}
			}
			else if (mBannerViewCtrl != null)
			{
				BehaviourBase.SetActive(mBannerViewCtrl, false);
				mBannerViewCtrl.Clear();
				mBannerViewCtrl.ResetScrollView();
			}

			if (SystemConfigs.IsChangedAdDesign)
			{
				StartCoroutine(UpdateBannerView(mBannerViewCtrlTypeB));
			}
			else
			{
				StartCoroutine(UpdateBannerView(mBannerViewCtrl));
			}

			// Free-area text and image setup runs alongside the opening and is not awaited.
			StartCoroutine(SetttingFreeView());
			Common.Loading.Manager.Off();
			ForceChangeShopState(_itemType);
			Sound.Manager.PlayModalSE();

			// Both tween sets start together and are then awaited in turn; when a coroutine is
			// null, yield return just waits one frame.
			Coroutine coMain = null;
			Coroutine coCover = null;
			if (mMainTweens != null)
			{
				coMain = StartCoroutine(PlayTweensAndWait(mMainTweens, 1));
			}
			if (coverTweens != null)
			{
				coCover = StartCoroutine(PlayTweensAndWait(coverTweens, 1));
			}
			yield return coMain;
			yield return coCover;

			// Each grid fills in its own coroutine, so they may finish in any order.
			StartCoroutine(UpdateItemView(Network.ShopType.Key));
			StartCoroutine(UpdateItemView(Network.ShopType.Diamond));
			StartCoroutine(UpdateItemView(Network.ShopType.Special));

			// UpdateItemView activates each grid it fills before its first yield, so all three
			// grids become active at the calls above. This block must follow those calls so that
			// it can hide the grids of the other tabs.
			if (_itemType == eTabType.SPECIAL)
			{
				BehaviourBase.SetActive(mSpecialsViewCtrl, true);
				BehaviourBase.SetActive(mPathsViewCtrl, false);
				BehaviourBase.SetActive(mDiamondViewCtrl, false);
				BehaviourBase.SetActive(mFreeAreaObj, false);
			}
			else if (_itemType == eTabType.PATH)
			{
				BehaviourBase.SetActive(mPathsViewCtrl, true);
				BehaviourBase.SetActive(mSpecialsViewCtrl, false);
				BehaviourBase.SetActive(mDiamondViewCtrl, false);
				BehaviourBase.SetActive(mFreeAreaObj, false);
			}
			else if (_itemType == eTabType.DIA)
			{
				BehaviourBase.SetActive(mDiamondViewCtrl, true);
				BehaviourBase.SetActive(mSpecialsViewCtrl, false);
				BehaviourBase.SetActive(mPathsViewCtrl, false);
				BehaviourBase.SetActive(mFreeAreaObj, false);
			}
			else if (_itemType == eTabType.FREE)
			{
				BehaviourBase.SetActive(mFreeAreaObj, true);
				BehaviourBase.SetActive(mPathsViewCtrl, false);
				BehaviourBase.SetActive(mDiamondViewCtrl, false);
				BehaviourBase.SetActive(mSpecialsViewCtrl, false);
			}

			if (_onEnterFinished != null)
			{
				_onEnterFinished();
			}

			// Runs once per save data, because the flag is set and saved here and later opens then
			// skip the block. It switches the client and server config to JPY mode and opens the
			// payment-law page through Application.OpenURL.
			if (PurchaseManager.IsJPYStore && !Home.SaveData.Home.Manager.GetFundSettleUrlOpen())
			{
				UserConfigs.SetJPYMode(true);

				Network.Api.UserSetConfig configApi = new Network.Api.UserSetConfig();
				// The config entry sets JpyMode to 1, and the request is sent without waiting for
				// its result.
				configApi.post_data.user_config = new Network.Api.UserSetConfig.UserConfig[]
				{
					new Network.Api.UserSetConfig.UserConfig() { id = (int)Network.ConfigTypeId.JpyMode, value = 1 }
				};
				configApi.Send();

				Home.SaveData.Home.Manager.SetFundSettleUrlOpen();
				Home.SaveData.Home.Manager.Save();
				Application.OpenURL(UrlConfigs.GetServerUrl(Network.ServerUrlType.PaymentLaw));
			}

			// Set last, so the tab handlers stay inert for the whole opening.
			_isOpen = true;
			IsInRequest = false;
		}

		protected override IEnumerator _Out()
		{
			// Returns at once when the shop is not open; OnBeforeExit runs before anything is
			// cleared.
			IsOutRequest = true;
			if (!_isOpen)
			{
				IsOutRequest = false;
				yield break;
			}

			if (OnBeforeExit != null)
			{
				OnBeforeExit();
			}

			if (mSpecialsViewCtrl != null)
			{
				mSpecialsViewCtrl.Clear();
			}
			if (mPathsViewCtrl != null)
			{
				mPathsViewCtrl.Clear();
			}
			if (mDiamondViewCtrl != null)
			{
				mDiamondViewCtrl.Clear();
			}

			Sound.Manager.PlayModalSE();

			Coroutine coMain = null;
			Coroutine coCover = null;
			if (mMainTweens != null)
			{
				coMain = StartCoroutine(PlayTweensAndWait(mMainTweens, 2));
			}
			if (coverTweens != null)
			{
				coCover = StartCoroutine(PlayTweensAndWait(coverTweens, 2));
			}
			yield return coMain;
			yield return coCover;

			if (_onExitFinished != null)
			{
				_onExitFinished();
			}

			_isOpen = false;
			IsOutRequest = false;

			// Handlers are replaced with empty ones after closing, so toggle changes do nothing
			// until _In binds them again.
			EventDelegate.Set(mTabPathsToggle.onChange, () => { });
			EventDelegate.Set(mTabDiamondToggle.onChange, () => { });
			EventDelegate.Set(mTabSpecialToggle.onChange, () => { });
			EventDelegate.Set(mTabFreeToggle.onChange, () => { });
		}

		/// <summary>
		/// Each label that has a GeneralImageManager gets its images built, each awaited before the
		/// next, while labels without one keep plain text. The point and rate labels are filled
		/// last from FreePointParam.
		/// </summary>
		private IEnumerator SetttingFreeView()
		{
			mLaPointExplainLbl.text = LocalizeManager.GetUi("MODAL_MSG_FREE_DIAMOND");
			Adv.Message.GeneralImageManager imageManager = mLaPointExplainLbl.GetComponent<Adv.Message.GeneralImageManager>();
			if (imageManager != null)
			{
				imageManager.SetImagePos();
				yield return imageManager.CreateGeneralImages(false);
				imageManager.SetActiveAllObjects(true);
			}

			mConvertInfoButtonOnLbl.text = mConvertInfoButtonOffLbl.text = LocalizeManager.GetUi("BUT_FREE_CONVERTINTO");

			Adv.Message.GeneralImageManager cnv_on_imageManager = mConvertInfoButtonOnLbl.GetComponent<Adv.Message.GeneralImageManager>();
			if (cnv_on_imageManager != null)
			{
				cnv_on_imageManager.SetImagePos();
				yield return cnv_on_imageManager.CreateGeneralImages(false);
				cnv_on_imageManager.SetActiveAllObjects(true);
			}

			Adv.Message.GeneralImageManager cnv_off_imageManager = mConvertInfoButtonOffLbl.GetComponent<Adv.Message.GeneralImageManager>();
			if (cnv_off_imageManager != null)
			{
				cnv_off_imageManager.SetImagePos();
				yield return cnv_off_imageManager.CreateGeneralImages(false);
				cnv_off_imageManager.SetActiveAllObjects(true);
			}

			SetPossesionLAPoint(FreePointParam.FreePoint);
			SetLAPointRate(FreePointParam.CostPoint, FreePointParam.GainCount);
		}

		/// <summary>
		/// For the given shop type, clears the grid, merges paid and free items, sorts them by
		/// asc_order and feeds the grid, waiting frame by frame until it is ready before adding
		/// items. For example, paid orders 3 and 1 with a free item at order 2 give 1, 2, 3.
		/// OrderBy is stable, so equal orders keep paid items before free ones. When the paid list
		/// is null nothing is shown, even if free items exist.
		/// </summary>
		private IEnumerator UpdateItemView(Network.ShopType type)
		{
			if (type == Network.ShopType.Key)
			{
				mPathsViewCtrl.Clear();

				List<ShopItemInfo> paths = PurchaseManager.GetShopItemInfoList(Network.ShopType.Key);
				List<ShopItemInfo> free_paths = PurchaseManager.GetFreeShopItemInfoList(Network.ShopType.Key);
				if (paths != null)
				{
					if (free_paths != null)
					{
						paths.AddRange(free_paths);
					}
					paths = paths.OrderBy(path => path.ShopItem.asc_order).ToList();

					BehaviourBase.SetActive(mPathsViewCtrl, true);
					mPathsViewCtrl.Initialize(paths.ToArray(), new Action<Network.Api.ShopGetList.ShopItem>(OnPurchase));
					while (!mPathsViewCtrl.IsReady())
					{
						yield return null;
					}
					mPathsViewCtrl.AddItems();
					mPathsViewCtrl.AdjustPositionFromRawLimit();
				}
			}
			else if (type == Network.ShopType.Diamond)
			{
				mDiamondViewCtrl.Clear();

				List<ShopItemInfo> diaes = PurchaseManager.GetShopItemInfoList(Network.ShopType.Diamond);
				List<ShopItemInfo> free_diaes = PurchaseManager.GetFreeShopItemInfoList(Network.ShopType.Diamond);
				if (diaes != null)
				{
					if (free_diaes != null)
					{
						diaes.AddRange(free_diaes);
					}
					diaes = diaes.OrderBy(dia => dia.ShopItem.asc_order).ToList();

					BehaviourBase.SetActive(mDiamondViewCtrl, true);
					mDiamondViewCtrl.Initialize(diaes.ToArray(), new Action<Network.Api.ShopGetList.ShopItem>(OnPurchase));
					while (!mDiamondViewCtrl.IsReady())
					{
						yield return null;
					}
					mDiamondViewCtrl.AddItems();
					mDiamondViewCtrl.AdjustPositionFromRawLimit();
				}
			}
			else if (type == Network.ShopType.Special)
			{
				mSpecialsViewCtrl.Clear();

				List<ShopItemInfo> specials = PurchaseManager.GetShopItemInfoList(Network.ShopType.Special);
				List<ShopItemInfo> free_specials = PurchaseManager.GetFreeShopItemInfoList(Network.ShopType.Special);
				if (specials != null)
				{
					if (free_specials != null)
					{
						specials.AddRange(free_specials);
					}
					specials = specials.OrderBy(special => special.ShopItem.asc_order).ToList();

					// The special tab is only visible while it has items, and the tab grid is
					// repositioned after each visibility change so the remaining tabs close the
					// gap.
					if (specials != null && specials.Count() > 0)
					{
						if (!mTabSpecialToggle.gameObject.activeSelf)
						{
							BehaviourBase.SetActive(mTabSpecialToggle, true);
							mTabGrid.Reposition();
						}

						BehaviourBase.SetActive(mSpecialsViewCtrl, true);
						mSpecialsViewCtrl.Initialize(specials.ToArray(), new Action<Network.Api.ShopGetList.ShopItem>(OnPurchase));
						while (!mSpecialsViewCtrl.IsReady())
						{
							yield return null;
						}
						mSpecialsViewCtrl.AddItems();
						mSpecialsViewCtrl.AdjustPositionFromRawLimit();
					}
					else if (mTabSpecialToggle.gameObject.activeSelf)
					{
						BehaviourBase.SetActive(mTabSpecialToggle, false);
						mTabGrid.Reposition();
					}
				}
			}
		}

		/// <summary>
		/// Refetches the shop list, then refreshes the explanation, the owned points and the
		/// conversion rate; on any error the labels stay as they were. The button press animation
		/// is reversed on both paths.
		/// </summary>
		private IEnumerator UpdateFreeView()
		{
			PushedBtnAnimation(mUpdateButtonOn);
			Common.Loading.Manager.On(false);

			Network.Api.Error result = Network.Api.Error.None;
			yield return Manager.Instance.RequestShopGetList(new GetShopListFinished((Network.Api.Error error) =>
			{
				result = error;
			}));

			if (result != Network.Api.Error.None)
			{
				PushedBtnReverseAnimation(mUpdateButtonOn);
				Common.Loading.Manager.Off();
				yield break;
			}

			mLaPointExplainLbl.text = LocalizeManager.GetUi("MODAL_MSG_FREE_DIAMOND");
			SetPossesionLAPoint(FreePointParam.FreePoint);
			SetLAPointRate(FreePointParam.CostPoint, FreePointParam.GainCount);

			PushedBtnReverseAnimation(mUpdateButtonOn);
			Common.Loading.Manager.Off();
		}

		private IEnumerator UpdateBannerView(ShopBunnerView bunner_view)
		{
			// Story mode hides the banner area, and then no banners are loaded.
			if (goBannerArea != null && !goBannerArea.activeSelf)
			{
				yield break;
			}
			if (bunner_view == null)
			{
				yield break;
			}

			// Toggles the view off and on around Clear and ResetScrollView, then binds banners
			// sorted by asc_order to OnClick_Banner. The final WaitWhile keeps the coroutine alive
			// until the view reports ready.
			BehaviourBase.SetActive(bunner_view, false);
			bunner_view.Clear();
			bunner_view.ResetScrollView();
			BehaviourBase.SetActive(bunner_view, true);

			if (bunner_view.gameObject.activeSelf)
			{
				Network.Api.ShopGetList.Banner[] banners = Manager.Instance.BannerList.OrderBy(banner => banner.asc_order).ToArray();
				bunner_view.Initialize(banners, OnClick_Banner);
			}

			yield return new WaitWhile(() => !bunner_view.IsReady());
		}

		/// <summary>
		/// Refetches the product list and, only on SUCCESS, rebuilds the grid of the current tab
		/// and the banners. The FREE tab has no grid, so only banners are rebuilt for it. The
		/// loading indicator is removed on every result.
		/// </summary>
		private IEnumerator ProcessPurchaseCompleted()
		{
			Common.Loading.Manager.On(false);

			eResult result = eResult.NONE;
			PurchaseManager.GetShopList(new ReceivedGetProducts((eResult _result, List<PurchaseInfo> _purchases, Dictionary<string, ProductInfo> _products) =>
			{
				result = _result;
			}));
			yield return new WaitWhile(() => result == eResult.NONE);

			if (result == eResult.SUCCESS)
			{
				switch (_itemType)
				{
				case eTabType.PATH:
					StartCoroutine(UpdateItemView(Network.ShopType.Key));
					break;
				case eTabType.DIA:
					StartCoroutine(UpdateItemView(Network.ShopType.Diamond));
					break;
				case eTabType.SPECIAL:
					StartCoroutine(UpdateItemView(Network.ShopType.Special));
					break;
				}

				if (SystemConfigs.IsChangedAdDesign)
				{
					StartCoroutine(UpdateBannerView(mBannerViewCtrlTypeB));
				}
				else
				{
					StartCoroutine(UpdateBannerView(mBannerViewCtrl));
				}
			}

			Common.Loading.Manager.Off();
		}

		/// <summary>
		/// Each toggle is set with notify true, so its onChange handler fires if bound. _itemType
		/// is written at the end, and the handlers also write it when they run.
		/// </summary>
		private void ForceChangeShopState(eTabType type)
		{
			switch (type)
			{
			case eTabType.SPECIAL:
				mTabSpecialToggle.Set(true, true);
				mTabDiamondToggle.Set(false, true);
				mTabPathsToggle.Set(false, true);
				mTabFreeToggle.Set(false, true);
				break;
			case eTabType.DIA:
				mTabDiamondToggle.Set(true, true);
				mTabSpecialToggle.Set(false, true);
				mTabPathsToggle.Set(false, true);
				mTabFreeToggle.Set(false, true);
				break;
			case eTabType.PATH:
				mTabPathsToggle.Set(true, true);
				mTabSpecialToggle.Set(false, true);
				mTabDiamondToggle.Set(false, true);
				mTabFreeToggle.Set(false, true);
				break;
			case eTabType.FREE:
				mTabFreeToggle.Set(true, true);
				mTabSpecialToggle.Set(false, true);
				mTabDiamondToggle.Set(false, true);
				mTabPathsToggle.Set(false, true);
				break;
			}
			_itemType = type;
		}

		/// <summary>
		/// The point count is passed as format argument 0 of the localized status text.
		/// </summary>
		private void SetPossesionLAPoint(long point)
		{
			if (mLaPointLbl == null)
			{
				return;
			}
			mLaPointLbl.text = string.Format(LocalizeManager.GetUi("MODAL_STATUS_FREE"), point);
		}

		/// <summary>
		/// pay_point fills format argument 0 and get_dia fills argument 1; callers pass CostPoint,
		/// then GainCount.
		/// </summary>
		private void SetLAPointRate(long pay_point, long get_dia)
		{
			if (mConversionRateLbl == null)
			{
				return;
			}
			mConversionRateLbl.text = string.Format(LocalizeManager.GetUi("MODAL_LABEL_CONVERSIONRATE"), pay_point, get_dia);
		}

		/// <summary>
		/// Selecting the path tab sets the header title, records the tab and reloads the grid,
		/// while deselecting only hides the grid. Ignored while not open.
		/// </summary>
		private void OnChanged_PathToggle()
		{
			if (!IsOpen)
			{
				return;
			}

			if (mTabPathsToggle.value)
			{
				if (Home.Controller.HomeHeaderController.Instance != null)
				{
					Home.Controller.HomeHeaderController.SetTitle(Home.Controller.HomeHeaderController.eTitle.KEY);
				}
				_itemType = eTabType.PATH;
				BehaviourBase.SetActive(mPathsViewCtrl, true);
				StartCoroutine(UpdateItemView(Network.ShopType.Key));
			}
			else
			{
				BehaviourBase.SetActive(mPathsViewCtrl, false);
			}
		}

		private void OnChanged_DiamondToggle()
		{
			if (!IsOpen)
			{
				return;
			}

			if (mTabDiamondToggle.value)
			{
				if (Home.Controller.HomeHeaderController.Instance != null)
				{
					Home.Controller.HomeHeaderController.SetTitle(Home.Controller.HomeHeaderController.eTitle.DIAMOND);
				}
				_itemType = eTabType.DIA;
				BehaviourBase.SetActive(mDiamondViewCtrl, true);
				StartCoroutine(UpdateItemView(Network.ShopType.Diamond));
			}
			else
			{
				BehaviourBase.SetActive(mDiamondViewCtrl, false);
			}
		}

		private void OnChanged_SpecialToggle()
		{
			if (!IsOpen)
			{
				return;
			}

			if (mTabSpecialToggle.value)
			{
				if (Home.Controller.HomeHeaderController.Instance != null)
				{
					Home.Controller.HomeHeaderController.SetTitle(Home.Controller.HomeHeaderController.eTitle.SPECIAL);
				}
				_itemType = eTabType.SPECIAL;
				BehaviourBase.SetActive(mSpecialsViewCtrl, true);
				StartCoroutine(UpdateItemView(Network.ShopType.Special));
			}
			else
			{
				BehaviourBase.SetActive(mSpecialsViewCtrl, false);
			}
		}

		/// <summary>
		/// This handler has no IsOpen check, so it also reacts to the toggle changes
		/// ForceChangeShopState makes during the first _In and starts UpdateFreeView then.
		/// </summary>
		private void OnChanged_FreeToggle()
		{
			if (mTabFreeToggle.value)
			{
				if (Home.Controller.HomeHeaderController.Instance != null)
				{
					Home.Controller.HomeHeaderController.SetTitle(Home.Controller.HomeHeaderController.eTitle.FREE);
				}
				_itemType = eTabType.FREE;
				BehaviourBase.SetActive(mFreeAreaObj, true);
				StartCoroutine(UpdateFreeView());
			}
			else
			{
				BehaviourBase.SetActive(mFreeAreaObj, false);
			}
		}

		/// <summary>
		/// Manual refresh of the free-point figures.
		/// </summary>
		private void OnClick_UpdateButton()
		{
			StartCoroutine(UpdateFreeView());
		}

		/// <summary>
		/// FreePointParam.IsExchange decides between the trade confirmation and the shortage
		/// notice.
		/// </summary>
		private void OnClick_ConvertInfoButton()
		{
			if (FreePointParam.IsExchange())
			{
				StartCoroutine(ProcessEnterItemExchange());
			}
			else
			{
				StartCoroutine(ProcessEnterPointShortage());
			}
		}

		/// <summary>
		/// Asks for confirmation, trades points on the server and shows what was gained in a
		/// GetFreeItemModal. The key and diamond totals are read before the trade so that the gain
		/// can be derived from the new totals.
		/// </summary>
		private IEnumerator ProcessEnterItemExchange()
		{
			PushedBtnAnimation(mConvertInfoButtonOn);

			bool is_cancel = false;
			string title = LocalizeManager.GetUi("MODAL_TITLE_0504");
			string txt = LocalizeManager.GetUi("MODAL_MSG_0504_DIAMOND");
			// GainCount fills argument 0 and CostPoint fills argument 1 of the message.
			txt = string.Format(txt, FreePointParam.GainCount, FreePointParam.CostPoint);

			Common.Modal.Object modal = Common.Modal.Manager.OpenYesNoText(title, txt,
				LocalizeManager.GetUi("OK"), () => { },
				LocalizeManager.GetUi("CANCEL"), () =>
				{
					is_cancel = true;
				});
			yield return modal.LoadTextIcon(txt);
			yield return new WaitWhile(() => modal.IsOpen);

			if (is_cancel)
			{
				PushedBtnReverseAnimation(mConvertInfoButtonOn);
				yield break;
			}

			long old_key_cnt = KeyParam.TotalKey;
			long old_dia_cnt = DiaParam.TotalDia;

			Network.Api.ShopPointTrade api = new Network.Api.ShopPointTrade();
			api.IsDisplayModalIfFailed = true;
			yield return api.Send();

			if (api.Error == Network.Api.Error.None)
			{
				if (api.response_data.point != null)
				{
					FreePointParam.SetFreePoint(api.response_data.point.point_count);
					SetPossesionLAPoint(FreePointParam.FreePoint);
				}

				// Instantiated under this shop's transform and awaited until ready before its
				// settings are applied.
				Common.Modal.GetFreeItemModal get_modal = BehaviourBase.Instantiate<Common.Modal.GetFreeItemModal>(getFreePrefab, transform);
				yield return new WaitWhile(() => !get_modal.IsReady());

				// The button is restored only when the result modal finishes leaving.
				get_modal.SetOnExitFinished(() =>
				{
					PushedBtnReverseAnimation(mConvertInfoButtonOn);
				});

				// Defaults to diamonds with a count of 0 when the response has no item list. For
				// each key or diamond entry the gain is new free plus paid minus the old total.
				// For example, 10 keys before and 8 free plus 5 paid after gives 3. When several
				// entries match, the last one wins.
				Network.ItemId get_item_id = Network.ItemId.Diamond;
				long get_count = 0L;
				if (api.response_data.item != null)
				{
					foreach (Network.Api.ShopPointTrade.List item in api.response_data.item.list)
					{
						if (item.id == (int)Network.ItemId.Key)
						{
							get_count = item.free_count + item.paid_count - old_key_cnt;
							get_item_id = Network.ItemId.Key;
						}
						else if (item.id == (int)Network.ItemId.Diamond)
						{
							get_count = item.free_count + item.paid_count - old_dia_cnt;
							get_item_id = Network.ItemId.Diamond;
						}
					}
				}

				get_modal.Settings = new Common.Modal.GetFreeItemModal.Option(get_item_id, get_count);
				yield return get_modal.In();
			}
			else
			{
				PushedBtnReverseAnimation(mConvertInfoButtonOn);
			}
		}

		/// <summary>
		/// Shows a single-button notice and restores the button once the notice closes.
		/// </summary>
		private IEnumerator ProcessEnterPointShortage()
		{
			PushedBtnAnimation(mConvertInfoButtonOn);

			Common.Modal.Object modal = Common.Modal.Manager.OpenOneButton(
				LocalizeManager.GetUi("MODAL_TITLE_0504"),
				LocalizeManager.GetUi("MODAL_MSG_0504_SHORTAGE"),
				LocalizeManager.GetUi("OK"), () => { });
			yield return new WaitWhile(() => modal.IsOpen);

			PushedBtnReverseAnimation(mConvertInfoButtonOn);
		}

		private void OnClick_EarnButton()
		{
			StartCoroutine(ProcessEnterOfferWall());
		}

		/// <summary>
		/// Awaits the Tapjoy offerwall placement, then waits one more second before removing the
		/// loading indicator and restoring the button.
		/// </summary>
		private IEnumerator ProcessEnterOfferWall()
		{
			PushedBtnAnimation(mEarnButtonOn);
			Common.Loading.Manager.On(false);

			yield return Ad.Placement.TapjoyManager.Show(Ad.Placement.Kind.Offerwall);
			yield return new WaitForSeconds(1f);

			Common.Loading.Manager.Off();
			PushedBtnReverseAnimation(mEarnButtonOn);
		}

		private void OnPurchase(Network.Api.ShopGetList.ShopItem shop_item)
		{
			if (shop_item == null)
			{
				return;
			}

			// An empty product_id marks an item bought through the server's free-shop call rather
			// than a store purchase.
			if (string.IsNullOrEmpty(shop_item.product_id))
			{
				StartCoroutine(ProcessBuyFreeProduct(shop_item));
			}
			else
			{
				PurchaseManager.PurchaseStart(shop_item.product_id, new ReceivedPurchaseFinished(OnPurchaseStartFinished));
			}
		}

		/// <summary>
		/// Only a YES answer proceeds. After a successful buy the server status is fetched, then
		/// the list and the current tab are rebuilt; a failed status call does not stop the
		/// rebuild.
		/// </summary>
		private IEnumerator ProcessBuyFreeProduct(Network.Api.ShopGetList.ShopItem shop_item)
		{
			bool is_ok = false;
			Common.Modal.Object modal = Common.Modal.Manager.OpenYesNoText(
				LocalizeManager.GetUi("MODAL_TITLE_0506"),
				LocalizeManager.GetUi("MODAL_MSG_0506"),
				LocalizeManager.GetUi("YES"), new EventDelegate.Callback(() =>
				{
					is_ok = true;
				}),
				LocalizeManager.GetUi("NO"), new EventDelegate.Callback(() =>
				{
					is_ok = false;
				}));
			yield return new WaitWhile(() => modal.IsOpen);

			if (!is_ok)
			{
				yield break;
			}

			Network.Api.Error result = Network.Api.Error.None;
			yield return Manager.Instance.RequestFreeShopBuy(shop_item.id, new ShopBuyFinished((Network.Api.Error _error, int _api_status) =>
			{
				result = _error;
			}));

			if (result != Network.Api.Error.None)
			{
				yield break;
			}

			Network.Api.SystemGetServerStatus api = new Network.Api.SystemGetServerStatus();
			api.IsDisplayModalIfFailed = true;
			yield return api.Send();

			yield return ProcessPurchaseCompleted();
		}

		/// <summary>
		/// Banners of type 2 only switch to the FREE tab. Other banners are matched to a shop item
		/// by id and bought through OnPurchase, and nothing happens when no item matches.
		/// </summary>
		private void OnClick_Banner(Network.Api.ShopGetList.Banner banner)
		{
			if (banner.type == 2)
			{
				ForceChangeShopState(eTabType.FREE);
			}
			else
			{
				if (Manager.Instance.ShopItemList == null)
				{
					return;
				}

				Network.Api.ShopGetList.ShopItem shop_item = Manager.Instance.ShopItemList.Where(item => item.id == banner.id).FirstOrDefault();
				if (shop_item == null)
				{
					return;
				}
				OnPurchase(shop_item);
			}
		}

		/// <summary>
		/// The purchase result is not inspected; the list is refetched in every case.
		/// </summary>
		private void OnPurchaseStartFinished(eResult result, PurchaseInfo purchase)
		{
			StartCoroutine(ProcessPurchaseCompleted());
		}
	}
}
