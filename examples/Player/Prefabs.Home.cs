// The Home scene (Home.SceneHome) and the prefabs its classes hold. The scene file held, beside the
// SceneHome component, the objects its inspector fields point at (HomeMain, ShopMain, SettingMain,
// HelpMain), the key-recovery and drag-scroll components and the ModalManager, the footer tabs in one
// toggle group; the book and banner
// prefabs carried drag forwarders beside their controllers. The layouts below say so.
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Builder
	{
		static partial void AddHome()
		{
			Scenes["SceneHome"] = typeof(HomeLayout.SceneHome);
			Prefabs["SceneHome.screenHomePrefab"] = typeof(Home.Controller.HomeMain);
			Prefabs["SceneHome.viewShopPrefab"] = typeof(Shop.ShopMain);
			Prefabs["SceneHome.viewSettingPrefab"] = typeof(Home.Setting.SettingMain);
			Prefabs["SceneHome.viewHelpPrefab"] = typeof(Home.Help.HelpMain);
			Prefabs["BookViewController.genrePanelPrefab"] = typeof(Home.Controller.PanelController);
			Prefabs["BookViewController.noScrGenrePanelPrefab"] = typeof(Home.Controller.NoScrollPanelController);
			Prefabs["PanelController.mBookPrefab"] = typeof(HomeLayout.BookCell);
			Prefabs["NoScrollPanelController.bookPrefab"] = typeof(HomeLayout.BookCell);
			Prefabs["MyBookshelfViewController.mBookPrefab"] = typeof(HomeLayout.BookCell);
			Prefabs["BannerViewController.mBannerPrefab"] = typeof(HomeLayout.BannerCell);
			Prefabs["PageLightController.mLightPrefab"] = typeof(UISprite);
		}
	}
}

namespace Player.HomeLayout
{
	// the scene root: SceneHome with its inspector references filled before its Start
	public class SceneHome : MonoBehaviour
	{
		[ObjectSet("")] Home.SceneHome scene;
		[ObjectSet("")] Home.KeyRecoveryManager keyRecovery;
		[ObjectSet("")] Home.Controller.HomeDragScroll dragScroll;
		[ObjectSet("HomeMain")] Home.Controller.HomeMain homeMain;
		[ObjectSet("HomeMain/set/ScrollView_MyBookshelf/Table")] UITable myShelfTable;	// My shelf's table, holding its banners
		[ObjectSet("ShopMain")] Shop.ShopMain shopMain;
		[ObjectSet("SettingMain")] Home.Setting.SettingMain settingMain;
		[ObjectSet("HelpMain")] Home.Help.HelpMain helpMain;
		[ObjectSet("ModalManager")] Home.Modal.ModalManager modalManager;

		void Awake()
		{
			Set("homeMain", homeMain);
			Set("shopMain", shopMain);
			Set("settingMain", settingMain);
			Set("helpMain", helpMain);
			// the footer tabs are one toggle group in the scene
			foreach (var tab in homeMain.transform.Find("set/panel/Footer/Anchor").GetComponentsInChildren<UIToggle>(true)) tab.group = 1;
		}

		void Set(string field, object value)
		{
			typeof(Home.SceneHome).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scene, value);
		}
	}

	// a book cell: BookController, its button dragging the genre row and the page
	public class BookCell : MonoBehaviour
	{
		[ObjectSet("")] Home.Controller.BookController book;
		[ObjectSet("set/Button_Book")] CustomUIDragScrollView drag;

		// the Complete badge starts hidden in the prefab
		void Awake() { transform.Find("set/Button_Book/BookBatch_Complete").gameObject.SetActive(false); }
	}

	// a banner: the frame (dragging the page) holding the banner item (dragging the carousel)
	public class BannerCell : MonoBehaviour
	{
		[ObjectSet("")] UIDragScrollView pageDrag;
		[ObjectSet("Banner")] Home.Controller.BannerController controller;
		[ObjectSet("Banner")] Home.Controller.BannerItem item;
		[ObjectSet("Banner")] UIDragScrollView bannerDrag;
	}
}
