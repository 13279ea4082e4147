/*
 * Drives the shop screens in SceneHome by tapping paths under the scene's hierarchy, and checks
 * both the label text and the balances kept in the server state. Each test enters home through
 * EnterHome, which logs in, loads home and meta data, initialises the purchase manager, sets a
 * store price and loads the scene; most then open the shop with OpenShop. Tap sends OnClick and
 * runs one frame, and Wait fails the test if its condition is still false after 60 seconds. The
 * tests expect a store purchase to come back unpaid unless StandInStore.AnswerPaidOnce is called
 * first.
 */
using System;
using System.Linq;
using Network.Api;
using UnityEngine;
using Xunit;

// The shop (Shop.ShopMain in SceneHome, opened from the header) and the item-shortage prompt, against the
// stand-in server and the billing stand-in
public class ShopTests : ServerTest
{
	const string Header = "HomeMain/set/panel/Header/Anchor_Have_Key&Diamond/";
	const string Tabs = "ShopMain/set/anime/Tab_Area/";

	GameObject scene;
	int playerId;

	/// <summary>
	/// Engine.Run's result is asserted, so a timeout fails the test here instead of letting later
	/// assertions fail for an unclear reason.
	/// </summary>
	static void Wait(Func<bool> until) { Assert.True(Engine.Run(until, 60f)); }
	Transform At(string path) { return scene.transform.Find(path); }
	/// <summary>
	/// One Engine.Update after the notify lets the click handler's first frame of work run before
	/// the caller checks anything.
	/// </summary>
	static void Tap(Transform t) { UICamera.Notify(t.gameObject, "OnClick", null); Engine.Update(); }
	/// <summary>
	/// Returns null when no modal is open, which is what the waits below poll for.
	/// </summary>
	static Common.Modal.Object OpenModal() { return UnityEngine.Object.FindObjectsOfType<Common.Modal.Object>().FirstOrDefault(m => m.IsOpen); }
	// the yes/no dialog's "yes", once it has opened
	static void TapYes()
	{
		Wait(() => OpenModal() != null);
		// A second of frames runs between the modal opening and the tap on its button.
		Engine.RunSeconds(1f);
		Tap(OpenModal().transform.Find("Button_Text_R"));
	}

	/// <summary>
	/// Each read looks the player up again in the server state, so it reflects changes made by
	/// requests since the last read.
	/// </summary>
	GameServer.User User { get { return ServerUser(playerId); } }

	// as start-up leaves things: logged in, caches, the store initialised, then SceneHome
	void EnterHome()
	{
		playerId = Login().response_data.player.id;
		Run(Network.InGamePollingManager.RequestInfoGetHomeData(true));
		Run(Network.InGamePollingManager.RequestInfoGetMetaData(true));
		// The purchase manager is initialised before the scene loads, and the price is set before
		// any shop or shortage prompt is opened. The catalogue test expects ¥480 as the second
		// diamond price.
		Shop.PurchaseManager.Initialize();
		StandInStore.Prices["com.bok.standin.dia50"] = 480;
		Player.Builder.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("SceneHome");
		// Home counts as ready once any BookViewController reports IsReady.
		Wait(() => UnityEngine.Object.FindObjectsOfType<Home.Controller.BookViewController>().Any(b => b.IsReady()));
		scene = GameObject.Find("SceneHome");
	}

	// the header's "+" (Have_Key/Button_BuyKey or Have_Diamond/ButtonBuyDiamond) opens the shop on its tab
	Shop.ShopMain OpenShop(string headerButton)
	{
		EnterHome();
		Tap(At(Header + headerButton));
		var shop = At("ShopMain").GetComponent<Shop.ShopMain>();
		// After the shop reports open, two more seconds of frames run before its labels are read.
		Wait(() => shop.IsOpen);
		Engine.RunSeconds(2f);
		return shop;
	}

	/// <summary>
	/// `no` is the zero-based index in the ShopItem_ name, so Item("Paths_Area", 1) is the second
	/// entry in that grid.
	/// </summary>
	Transform Item(string area, int no) { return At(Tabs + "Anchor/" + area + "/ScrollView/Table/Grid/ShopItem_" + no); }

	string[] Prices(string area)
	{
		return At(Tabs + "Anchor/" + area + "/ScrollView/Table/Grid").GetComponentsInChildren<UILabel>()
			.Where(l => l.name == "Label_Price").Select(l => l.text).ToArray();
	}

	/// <summary>
	/// Free and paid counts are added together, because the header shows a single diamond number.
	/// </summary>
	int Diamonds { get { lock (Server.State.Sync) return User.Item((int)Network.ItemId.Diamond).free_count + User.Item((int)Network.ItemId.Diamond).paid_count; } }
	int Keys { get { lock (Server.State.Sync) return User.Item((int)Network.ItemId.Key).free_count + User.Item((int)Network.ItemId.Key).paid_count; } }
	string HeaderDiamonds { get { return At(Header + "Have_Diamond/Label_DiamondNumber").GetComponent<UILabel>().text; } }

	[Fact]
	public void ShopOpensOnEachTabWithTheCatalogue()
	{
		OpenShop("Have_Diamond/ButtonBuyDiamond");
		Assert.Equal(new[] { "¥120", "¥480" }, Prices("Diamond_Area"));

		Tap(At(Tabs + "Tab/Tab_Paths"));
		Engine.RunSeconds(1f);
		Assert.Equal(new[] { "¥120", "¥0" }, Prices("Paths_Area"));
		Assert.False(At(Tabs + "Anchor/Diamond_Area").gameObject.activeInHierarchy);

		Tap(At(Tabs + "Tab/Tab_Special"));
		Engine.RunSeconds(1f);
		Assert.Equal(new[] { "¥120" }, Prices("Special_Area"));

		// The points are set on the server before the Free tab is tapped, and the test then
		// expects the label to contain 40.
		lock (Server.State.Sync) User.Points = 40;
		Tap(At(Tabs + "Tab/Tab_Free"));
		Engine.RunSeconds(1f);
		Assert.True(At(Tabs + "Free_Area").gameObject.activeInHierarchy);
		Assert.Contains("40", At(Tabs + "Free_Area/Label_PointNumber").GetComponent<UILabel>().text);
		// The conversion-rate text is formatted with 100 and 10, which matches the trade in
		// FreePointsAreTradedForDiamonds: 150 points become 50, plus 10 diamonds.
		Assert.Equal(string.Format(LocalizeManager.GetUi("MODAL_LABEL_CONVERSIONRATE"), 100, 10), At(Tabs + "Free_Area/Label_ConversionRate").GetComponent<UILabel>().text);
	}

	[Fact]
	public void StoreItemAnsweredUnpaidGrantsNothing()
	{
		OpenShop("Have_Diamond/ButtonBuyDiamond");
		int before = Diamonds;
		string shown = HeaderDiamonds;

		Tap(Item("Diamond_Area", 0).Find("Button_ShopItem"));
		// Three seconds of frames give the unpaid answer time to be handled. Neither the server
		// count nor the header label may change.
		Engine.RunSeconds(3f);

		Assert.Equal(before, Diamonds);
		Assert.Equal(shown, HeaderDiamonds);
	}

	[Fact]
	public void StoreItemAnsweredPaidIsSentToShopBuyAndGranted()
	{
		OpenShop("Have_Diamond/ButtonBuyDiamond");
		int before = Diamonds;

		StandInStore.AnswerPaidOnce();
		Tap(Item("Diamond_Area", 0).Find("Button_ShopItem"));
		// The first diamond item is expected to add 10 diamonds on the server. The header is
		// checked one second later, after it has had time to refresh.
		Wait(() => Diamonds == before + 10);
		Engine.RunSeconds(1f);

		Assert.Equal((before + 10).ToString(), HeaderDiamonds);
	}

	[Fact]
	public void ReceiptTheStoreDidNotIssueAsPaidIsRefused()
	{
		playerId = Login().response_data.player.id;
		// This test never opens the shop UI. Loading the shop list directly stands in for that
		// step before calling RequestShopBuy.
		Run(Shop.Manager.Instance.RequestShopGetList(null));
		int before = Diamonds;
		string receipt = "{\"product_id\":\"com.bok.standin.dia10\",\"transaction_id\":\"t-1\",\"paid\":false}";
		// The receipt says "paid":false, yet it is signed over its exact text with
		// StandInStore.Sign. The test expects the server to refuse it anyway.
		var purchase = new Shop.PurchaseInfo { ProductId = "com.bok.standin.dia10", Receipt = receipt, Signature = StandInStore.Sign(receipt), TransactionId = "t-1" };
		var product = new Shop.ProductInfo { Price = "120", CurrencyCode = "JPY", CurrencyUnit = "¥" };

		Error? error = null;
		// The Player's scenes and prefabs are registered before the buy starts, so the refusal
		// modal can be shown.
		Player.Builder.RegisterAll();
		Network.Manager.StartCoroutineByInstance(Shop.Manager.Instance.RequestShopBuy(product, purchase, (e, status) => error = e));
		Wait(() => OpenModal() != null);
		Engine.RunSeconds(1f);
		Assert.Equal(LocalizeManager.GetUi("NETWORK_REFUSED_TEXT"), OpenModal().transform.Find("Label_Text").GetComponent<UILabel>().text);
		Tap(OpenModal().transform.Find("Button_Text_Center"));
		// The error callback runs only after the modal's centre button is tapped, so the wait
		// comes after that tap.
		Wait(() => error != null);

		Assert.Equal(Error.Refused, error);
		Assert.Equal(before, Diamonds);
	}

	[Fact]
	public void GameCurrencyItemChangesTheBalancesOnTheServerAndInTheHeader()
	{
		OpenShop("Have_Key/Button_BuyKey");
		int keys = Keys, diamonds = Diamonds;

		Tap(Item("Paths_Area", 1).Find("Button_ShopItem"));
		TapYes();
		Wait(() => Keys == keys + 3);
		Engine.RunSeconds(1f);

		// The second Paths item costs 3 diamonds and gives 3 keys. Both the server balance and
		// both header labels are checked.
		Assert.Equal(diamonds - 3, Diamonds);
		Assert.Equal((diamonds - 3).ToString(), HeaderDiamonds);
		Assert.Equal((keys + 3).ToString(), At(Header + "Have_Key/Label_KeyNumber").GetComponent<UILabel>().text);
	}

	[Fact]
	public void FreePointsAreTradedForDiamonds()
	{
		OpenShop("Have_Diamond/ButtonBuyDiamond");
		lock (Server.State.Sync) User.Points = 150;
		Tap(At(Tabs + "Tab/Tab_Free"));
		Engine.RunSeconds(1f);
		int diamonds = Diamonds;

		Tap(At(Tabs + "Free_Area/Button_ConvertInfo"));
		TapYes();
		// The trade counts as finished when a GetFreeItemModal exists.
		Wait(() => UnityEngine.Object.FindObjectsOfType<Common.Modal.GetFreeItemModal>().Any());
		Engine.RunSeconds(1f);

		Assert.Equal(diamonds + 10, Diamonds);
		lock (Server.State.Sync) Assert.Equal(50, User.Points);
		Assert.Equal((diamonds + 10).ToString(), HeaderDiamonds);
		Assert.Contains("50", At(Tabs + "Free_Area/Label_PointNumber").GetComponent<UILabel>().text);
	}

	[Fact]
	public void EarnOpensTheOfferWall()
	{
		Ad.Placement.TapjoyManager.Shown.Clear();
		OpenShop("Have_Diamond/ButtonBuyDiamond");
		Tap(At(Tabs + "Tab/Tab_Free"));
		Engine.RunSeconds(1f);

		Tap(At(Tabs + "Free_Area/Button_Earn"));
		Engine.RunSeconds(2f);

		Assert.Equal(new[] { Ad.Placement.Kind.Offerwall }, Ad.Placement.TapjoyManager.Shown);
	}

	[Fact]
	public void YenStoreShowsThePaymentLawNotice()
	{
		EnterHome();
		Home.SaveData.Home.Manager.Save();   // the flag is kept in a static: start from none
		Home.SaveData.Home.Manager.Delete();
		Tap(At(Header + "Have_Diamond/ButtonBuyDiamond"));
		Wait(() => At("ShopMain").GetComponent<Shop.ShopMain>().IsOpen);

		// Opening the shop with no saved flag opens the payment-law URL, records the flag, and
		// after a second leaves the server's JpyMode config set to 1.
		Assert.Equal(UrlConfigs.GetServerUrl(Network.ServerUrlType.PaymentLaw), Engine.LastOpenedUrl);
		Assert.True(Home.SaveData.Home.Manager.GetFundSettleUrlOpen());
		Engine.RunSeconds(1f);
		lock (Server.State.Sync) Assert.Equal(1, User.Configs[(int)Network.ConfigTypeId.JpyMode]);
	}

	Shop.ShopItemShortage Shortage(long need)
	{
		var prompt = Home.Modal.ModalManager.GetItemShortageModal();
		// needCount is the shortfall. With need 30 the prompt offers the ¥480 pack, and with need
		// 5 it offers the ¥120 pack.
		prompt.Settings = new Shop.ShopItemShortage.Option { isAdv = false, shopType = Network.ShopType.Diamond, needCount = need };
		prompt.StartCoroutine(prompt.In());
		Wait(() => prompt.IsOpen);
		return prompt;
	}

	string ShortagePrice(Shop.ShopItemShortage prompt) { return prompt.transform.Find("set/anime_text/anime_button_ShopItem/Button_ShopItem/Label_Price").GetComponent<UILabel>().text; }

	[Fact]
	public void ShortagePromptOffersThePackCoveringTheShortfallAndBuysIt()
	{
		EnterHome();
		int diamonds = Diamonds;
		var prompt = Shortage(30);
		Assert.Equal("¥480", ShortagePrice(prompt));

		Tap(prompt.transform.Find("set/anime_text/anime_button_ShopItem/Button_ShopItem"));
		// A destroyed Unity object compares equal to null, so this waits for the prompt to close.
		// No paid answer was queued, so the diamond count must stay the same.
		Wait(() => prompt == null);
		Assert.Equal(diamonds, Diamonds);
	}

	[Fact]
	public void ShortagePromptOffersTheSmallestPackThatCovers()
	{
		EnterHome();
		Assert.Equal("¥120", ShortagePrice(Shortage(5)));
	}
}
