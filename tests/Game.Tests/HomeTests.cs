/*
 * Checks the Home scene end to end against the test server's state. EnterHome repeats start-up's
 * steps by hand: it logs in, caches home data and metadata, loads the ui texts, loads SceneHome
 * and then closes the quest list if it opened. It stores the scene root, the user id and whether
 * the quest list appeared in fields that the path helpers and the assertions read, so EnterHome
 * must run first in every test. Objects are reached by hierarchy paths built from the Main,
 * Header, Footer, Shelf and Banner prefixes. Wait fails the test when Engine.Run reports its
 * condition unmet within the 60 limit.
 */
using System;
using System.Linq;
using Home.Controller;
using UnityEngine;
using Xunit;

// The Home scene (Home.SceneHome) built by the Player after start-up's login and caches, against the stand-in server
public class HomeTests : ServerTest
{
	const string Main = "HomeMain/set/";
	const string Header = Main + "panel/Header/";
	const string Footer = Main + "panel/Footer/Anchor/";
	const string Shelf = Main + "ScrollView_Home/Table_Listitem_Genre/";
	const string Banner = Shelf + "00_Banner/";
	/// <summary>
	/// Set at the end of EnterHome and searched by At, Of, Tap, Label, Active and Dot; until then
	/// it is null, and those helpers throw.
	/// </summary>
	GameObject scene;
	/// <summary>
	/// The logged-in player's id, used to read that user's record on the server side.
	/// </summary>
	int userId;
	/// <summary>
	/// Whether an active quest list was found two seconds after the scene became ready; the quest
	/// test asserts it.
	/// </summary>
	bool quests;

	static void Wait(Func<bool> until) { Assert.True(Engine.Run(until, 60f)); }
	/// <summary>
	/// First T among all loaded objects whose GameObject is active in the hierarchy, or null if
	/// there is none; the Wait conditions rely on that null.
	/// </summary>
	static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy); }
	/// <summary>
	/// Unlike Find, this includes inactive children of the scene, so closed views can still be
	/// asked IsOpen.
	/// </summary>
	T Of<T>() where T : Component { return scene.GetComponentInChildren<T>(true); }
	Transform At(string path) { return scene.transform.Find(path); }
	/// <summary>
	/// Sends OnClick straight to the object, with no hit test, then runs one update so the
	/// handler's immediate effects can be checked. A path that At cannot resolve throws here.
	/// </summary>
	void Tap(string path) { UICamera.Notify(At(path).gameObject, "OnClick", null); Engine.Update(); }
	string Label(string path) { return At(path).GetComponent<UILabel>().text; }
	bool Active(string path) { return At(path).gameObject.activeInHierarchy; }
	/// <summary>
	/// Reads the sprite name of a page dot in the banner; for example, Dot(0) reads .../page_00.
	/// The carousel test watches page 0's sprite change.
	/// </summary>
	string Dot(int page) { return At(Banner + "01_Grid_Page_Dot/01_Grid_Page_Dot/page_0" + page).GetComponent<UISprite>().spriteName; }

	// as SceneRoot leaves things: logged in, texts loaded, home data and metadata cached, then SceneHome; the quest list it may open is closed
	void EnterHome(Action afterLogin = null, int openBook = -1)
	{
		userId = Login().response_data.player.id;
		// Runs after login but before home data is fetched, so any server or client change it
		// makes is already in the cached data the scene is built from.
		if (afterLogin != null) afterLogin();
		Run(Network.InGamePollingManager.RequestInfoGetHomeData(true));
		Run(Network.InGamePollingManager.RequestInfoGetMetaData(true));
		// The ui texts load asynchronously; the callback sets the flag, and Wait polls it so the
		// scene starts with its texts in place.
		bool texts = false;
		LocalizeManager.Load("ui", () => texts = true);
		Wait(() => texts);
		// Replaces the static option every time; openBook defaults to -1, and the last test passes
		// a book id here and expects that book's chapter start modal to open.
		Home.SceneHome.Option = new Home.SceneHome.SceneOption() { OpenStartChapterModalBookId = openBook };
		// Stores an empty last-open time for the quest list before the scene loads; the quest test
		// then expects the list to open on entry.
		Home.SaveData.Home.Manager.SetOpenQuestModalLastTime("");
		Player.Builder.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("SceneHome");
		// The scene counts as ready once an active BookViewController reports IsReady. The two
		// seconds after that give an opening quest list time to appear before quests is sampled.
		Wait(() => Find<BookViewController>() != null && Find<BookViewController>().IsReady());
		Engine.RunSeconds(2f);
		quests = Find<Home.Modal.QuestModal>() != null;
		// Closes the quest list by clicking its screen cover. The following wait covers the case
		// where no list opened too, so every test starts with Home uncovered.
		if (quests) UICamera.Notify(Find<Home.Modal.QuestModal>().transform.Find("set/Screen_cover_anime/Screen_cover").gameObject, "OnClick", null);
		Wait(() => Find<Home.Modal.QuestModal>() == null);
		scene = Find<Home.SceneHome>().gameObject;
	}

	[Fact]
	public void EnteringHomeShowsGenresBooksBadgesKeysAndQuests()
	{
		EnterHome();
		Assert.Equal("Home", Label(Header + "Anchor/Label_HeaderTitle"));
		Assert.Equal("Romance", Label(Shelf + "GenreItem_1/Label_Genre"));
		Assert.Equal("The Sample Book", Label(Shelf + "GenreItem_1/TableListItem_Book/BookItem_1/set/Button_Book/Label_BookTitle"));
		Assert.Equal("Mystery Manor", Label(Shelf + "GenreItem_2/TableListItem_Book/BookItem_1/set/Button_Book/Label_BookTitle"));
		Assert.True(Active(Shelf + "GenreItem_1/TableListItem_Book/BookItem_1/set/Button_Book/BookBatch_New"));
		Assert.False(Active(Shelf + "GenreItem_1/TableListItem_Book/BookItem_2/set/Button_Book/BookBatch_New"));
		Assert.False(Active(Shelf + "GenreItem_2/TableListItem_Book/BookItem_1/set/Button_Book/BookBatch_Complete"));
		Assert.Equal(KeyParam.TotalKey.ToString(), Label(Header + "Anchor_Have_Key&Diamond/Have_Key/Label_KeyNumber"));
		// Passes only when the current scene is SceneHome; any other scene's name is compared with
		// Home and shows up in the failure.
		Assert.Equal("Home", Engine.CurrentScene == "SceneHome" ? "Home" : Engine.CurrentScene);
		// Either the loading manager no longer exists, or no active loading view is left.
		Assert.False(Common.Loading.Manager.IsExist && Find<Common.Loading.View>() != null);
	}

	[Fact]
	public void TheQuestListOpensOnEntryThenNotAgainWithinTheRepopTime()
	{
		EnterHome();
		Assert.True(quests);
		// Going to My shelf and back re-enters the Home view; the quest list must not reopen
		// within two seconds of that.
		Tap(Footer + "Button_MyBookshelf");
		Wait(() => Label(Header + "Anchor/Label_HeaderTitle") == "My shelf");
		Tap(Footer + "Button_Home");
		Engine.RunSeconds(2f);
		Assert.Null(Find<Home.Modal.QuestModal>());
	}

	[Fact]
	public void TheOtherShelfHoldsSurveysNoticesAndApps()
	{
		EnterHome();
		var other = Find<OtherGenreItem>();
		Assert.Equal("Other", other.transform.Find("Label_Genre").GetComponent<UILabel>().text);
		var titles = other.GetComponentsInChildren<UILabel>().Where(l => l.name == "Label_BookTitle").Select(l => l.text).ToList();
		Assert.Contains("Reader survey", titles);
		Assert.Contains("Another Stand-in App", titles);
	}

	[Fact]
	public void WithoutAnOtherShelfTheGenresAreStillLaidOutForTheScreen()
	{
		// The catalogue is changed under the server's lock and before EnterHome, so the home data
		// fetched on entry has no other, survey or sns entries.
		lock (Server.State.Sync)
		{
			Server.State.Catalogue.home.other.Clear();
			Server.State.Catalogue.home.enquete.Clear();
			Server.State.Catalogue.home.sns.Clear();
			Server.State.Catalogue.server_status.Add(new GameServer.IdValue { id = (int)Network.ServerStatusType.ScrollType, value = 0 });   // rows of books, placed by the screen's width
		}
		try
		{
			EnterHome();
			Assert.Null(Find<OtherGenreItem>());
			var x = At(Shelf + "GenreItem_1/set/Anchor/Table/Grid_ListItem_Book").localPosition.x;
			// Any position other than these two values fails, and the message reports the value.
			Assert.True(x == 95f || x == -26f, "the genre's row was left at " + x);
		}
		finally
		{
			// This runs even when EnterHome or an assertion fails, so later tests see scroll type
			// 1 in the client's configs.
			SystemConfigs.Setup(new Network.Api.SystemGetServerStatus.ResponseData { status = { list = new[] { new Network.Api.SystemGetServerStatus.List { id = (int)Network.ServerStatusType.ScrollType, value = 1 } } } });   // the setting outlives the test
		}
	}

	[Fact]
	public void TheBannerCarouselTurnsEveryFiveSeconds()
	{
		EnterHome();
		// Timed from the moment page 0's dot changes to the moment it shows its first sprite
		// again; the test expects that to take 4.9 to 5.2 of Time.time.
		var page = Dot(0);
		Wait(() => Dot(0) != page);
		var turned = Time.time;
		Wait(() => Dot(0) == page);
		Assert.InRange(Time.time - turned, 4.9f, 5.2f);
	}

	[Fact]
	public void TappingABannerOpensItsBook()
	{
		EnterHome();
		Tap(Banner + "Grid_ListItem_HomeBanner/00/Banner/Button_Banner");
		Wait(() => Find<Home.Modal.ChapterStartModal>() != null && Find<Home.Modal.ChapterStartModal>().IsOpen);
	}

	[Fact]
	public void FooterTabsSwitchViews()
	{
		EnterHome();
		Tap(Footer + "Button_MyBookshelf");
		Wait(() => Label(Header + "Anchor/Label_HeaderTitle") == "My shelf");
		Assert.False(Active(Main + "ScrollView_Home"));
		Assert.True(Active(Main + "ScrollView_MyBookshelf"));
		// its banners are set up as Home's: as wide as the screen
		Wait(() => At(Main + "ScrollView_MyBookshelf/Table/00_Banner/Grid_ListItem_HomeBanner/00/Banner/Button_Banner").GetComponent<UITexture>().width == (int)UI.Root.Current.GetActualScreenSize().x);
		Tap(Footer + "Button_Setting");
		// Setting and help open from the footer; opening help is expected to close setting, and
		// the Home tab closes help.
		Wait(() => Of<Home.Setting.SettingMain>().IsOpen);
		Tap(Footer + "Button_Help");
		Wait(() => Of<Home.Help.HelpMain>().IsOpen && !Of<Home.Setting.SettingMain>().IsOpen);
		Tap(Footer + "Button_Home");
		Wait(() => Active(Main + "ScrollView_Home") && !Of<Home.Help.HelpMain>().IsOpen);
	}

	[Fact]
	public void FavouritesAddedAndRemovedReachTheServerAndTheBookshelf()
	{
		EnterHome();
		Tap(Footer + "Button_MyBookshelf");
		Wait(() => Label(Header + "Anchor/Label_HeaderTitle") == "My shelf" && Find<MyBookshelfViewController>().IsReady());
		// Mystery Manor's title in a grid of My shelf: the favourites or the recommended books
		Func<string, UILabel> title = area => At(Main + "ScrollView_MyBookshelf/ScrollView_MyBookshelf/Table/02_Table/" + area + "/Grid_ListItem_Book")
			.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.text == "Mystery Manor");
		// Before any tap, Mystery Manor is listed among the recommendations and missing from the
		// favourites.
		Wait(() => title("01_RecommendArea") != null);
		Assert.Null(title("00_Favorite/00_ANCHOR"));
		// Clicking the title label's parent opens that book's chapter start modal.
		UICamera.Notify(title("01_RecommendArea").transform.parent.gameObject, "OnClick", null);
		Wait(() => Find<Home.Modal.ChapterStartModal>() != null && Find<Home.Modal.ChapterStartModal>().IsOpen);
		var button = Find<Home.Modal.ChapterStartModal>().transform.Find("Modal/Button_Favorite").gameObject;
		UICamera.Notify(button, "OnClick", null);
		// The wait ends only when the server's bookshelf for this user holds book 3 and the
		// favourites grid shows the title. The second click must undo both.
		Wait(() => ServerUser(userId).Bookshelf.Contains(3) && title("00_Favorite/00_ANCHOR") != null);
		UICamera.Notify(button, "OnClick", null);
		Wait(() => !ServerUser(userId).Bookshelf.Contains(3) && title("00_Favorite/00_ANCHOR") == null);
	}

	[Fact]
	public void HomeDataWithoutAShelfListStillShowsMyShelfsRecommendations()
	{
		EnterHome();
		// Cleared after entry and before My shelf opens, so the view is built from cached data
		// that lacks the list.
		Network.InGamePollingManager.HomeDataChache.book_list.my_bookshelf = null;   // as home data that came without the list
		Tap(Footer + "Button_MyBookshelf");
		Wait(() => Label(Header + "Anchor/Label_HeaderTitle") == "My shelf" && Find<MyBookshelfViewController>().IsReady());
		Wait(() => At(Main + "ScrollView_MyBookshelf/ScrollView_MyBookshelf/Table/02_Table/01_RecommendArea/Grid_ListItem_Book")
			.GetComponentsInChildren<UILabel>().Any(l => l.text == "Mystery Manor"));
	}

	[Fact]
	public void KeysRecoverFromServerTimeAndTheHeaderCountsDown()
	{
		// two keys spent: the server's status on entry says when they are full again
		EnterHome(() => { lock (Server.State.Sync) ServerUser(userId).Item((int)Network.ItemId.Key).free_count = 2; KeyParam.FreeKey = 2; });
		var keys = KeyParam.FreeKey;
		var left = Home.KeyRecoveryManager.RecoveryTime;
		Assert.True(left > 0 && Active(Header + "Anchor_Have_Key&Diamond/Have_Key/RecoveryTime_Key"));
		Assert.StartsWith("00:29:", Label(Header + "Anchor_Have_Key&Diamond/Have_Key/RecoveryTime_Key/Label_RecoveryTimeKey"));   // the server's 30 minutes a key
		var start = Time.time;
		// The 1900 limit is just over 30 minutes in seconds. The count must rise by exactly one,
		// within 0.2 of the recovery time read on entry.
		Assert.True(Engine.Run(() => KeyParam.FreeKey != keys, 1900f));
		Assert.Equal(keys + 1, KeyParam.FreeKey);
		Assert.InRange(Time.time - start, left - 0.2, left + 0.2);
		Assert.Equal(KeyParam.TotalKey.ToString(), Label(Header + "Anchor_Have_Key&Diamond/Have_Key/Label_KeyNumber"));
	}

	[Fact]
	public void HeaderBuyButtonsOpenTheShopOnlyWhenPurchasingIsEnabled()
	{
		EnterHome();
		// Before PurchaseManager.Initialize, the buy button leaves the shop closed for two
		// seconds; after it, the same tap opens the shop.
		Tap(Header + "Anchor_Have_Key&Diamond/Have_Key/Button_BuyKey");
		Engine.RunSeconds(2f);
		Assert.False(Of<Shop.ShopMain>().IsOpen);
		Shop.PurchaseManager.Initialize();
		Tap(Header + "Anchor_Have_Key&Diamond/Have_Key/Button_BuyKey");
		Wait(() => Of<Shop.ShopMain>().IsOpen);
	}

	[Fact]
	public void SettingsSoundAndPushReachUserDataAndTheServer()
	{
		EnterHome();
		// Removing the push flag from the server's configs means the later ContainsKey wait passes
		// only once the client sends the flag again.
		lock (Server.State.Sync) ServerUser(userId).Configs.Remove((int)Network.ConfigTypeId.PushFlag);
		Tap(Footer + "Button_Setting");
		Wait(() => Of<Home.Setting.SettingMain>().IsOpen);
		var sound = UserData.IsSoundOn;
		Tap("SettingMain/set/anime/Button_Audio");
		// The sound switch takes effect within the tap's single update, and UserData and the sound
		// manager's mute flag must agree.
		Assert.Equal(!sound, UserData.IsSoundOn);
		Assert.Equal(!sound, !Sound.Manager.IsMute);
		Tap("SettingMain/set/anime/Button_Notification");
		Wait(() => ServerUser(userId).Configs.ContainsKey((int)Network.ConfigTypeId.PushFlag));
		// The server must hold 1 when the client's notification flag is on and 0 when it is off.
		Assert.Equal(UserData.IsNotification ? 1 : 0, ServerUser(userId).Configs[(int)Network.ConfigTypeId.PushFlag]);
	}

	[Fact]
	public void ChangingTheLanguageTellsTheServerAndReboots()
	{
		EnterHome();
		Tap(Footer + "Button_Setting");
		Wait(() => Of<Home.Setting.SettingMain>().IsOpen);
		// The language is compared before and after the tap, so the test holds whichever language
		// the device starts in; the server's config must then carry the new language id.
		var english = UserData.Language == Network.LanguageId.English;
		Tap("SettingMain/set/anime/Button_Language");
		Wait(() => Find<Common.Modal.Object>() != null);
		Assert.Equal((int)UserData.Language, ServerUser(userId).Configs[(int)Network.ConfigTypeId.Language]);
		Assert.NotEqual(english, UserData.Language == Network.LanguageId.English);
		// The first button of the modal that appeared is expected to start a reboot, which ends in
		// SceneReboot or SceneRoot.
		UICamera.Notify(Find<Common.Modal.Object>().GetComponentsInChildren<UIButton>().First().gameObject, "OnClick", null);
		Wait(() => Engine.CurrentScene == "SceneReboot" || Engine.CurrentScene == "SceneRoot");
	}

	[Fact]
	public void HelpPagesOpenServerUrls()
	{
		EnterHome();
		Tap(Footer + "Button_Help");
		Wait(() => Of<Home.Help.HelpMain>().IsOpen);
		Tap("HelpMain/set/anime/Button_TermsOfService");
		Engine.RunSeconds(1f);
		// Only checks that some URL was opened, not which one.
		Assert.False(string.IsNullOrEmpty(Engine.LastOpenedUrl));
	}

	[Fact]
	public void CleaningTheCacheDeletesTheTextBundleAndTheImages()
	{
		EnterHome(() =>
		{
			// Switches to the asset CDN, drops the ui texts and clears all cached images before
			// home data is fetched, so the thumbnail and the text bundle seen on disk below come
			// from this entry.
			UseAssetCdn();
			LocalizeManager.Unload("ui");
			Run(GeneralImage.Manager.ClearCacheAll());
		});
		Wait(() => GeneralImage.Manager.IsExistFile("book_thumbnail_1"));
		Assert.True(AssetBundles.Manager.IsExistFile("localize/ui_english"));
		Tap(Footer + "Button_Setting");
		Wait(() => Of<Home.Setting.SettingMain>().IsOpen);
		Tap("SettingMain/set/anime/Button_Storage");
		Wait(() => Find<Common.Modal.Object>() != null);
		Engine.RunSeconds(1f);
		// Button_Text_R is the modal button this test expects to delete both the image and the
		// text bundle from the cache.
		UICamera.Notify(Find<Common.Modal.Object>().transform.Find("Button_Text_R").gameObject, "OnClick", null);
		Wait(() => !GeneralImage.Manager.IsExistFile("book_thumbnail_1") && !AssetBundles.Manager.IsExistFile("localize/ui_english"));
	}

	[Fact]
	public void ASceneOptionOpensTheChapterStartModalOfItsBook()
	{
		// Book 2 goes into the scene option; a chapter start modal showing The Sample Book II must
		// then appear without any tap.
		EnterHome(openBook: 2);
		Wait(() => Find<Home.Modal.ChapterStartModal>() != null
			&& Find<Home.Modal.ChapterStartModal>().GetComponentsInChildren<UILabel>().Any(l => l.text == "The Sample Book II"));
	}
}
