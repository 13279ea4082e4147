/*
 * Sends API requests through Network.Manager with ServerTest's Login, Send and Run helpers. Each
 * check reads client-side results (KeyParam, DiaParam, UserLogin.LastResponse, the
 * InGamePollingManager caches) and the server's user record. The later tests run the whole Player
 * instead, and read which error dialogs open through the helpers that locate open
 * Common.Modal.Object instances. ReturningPlayer must run before Program.Start for the game to log
 * in as a seeded user.
 */
using System;
using System.Linq;
using Network;
using Network.Api;
using UnityEngine;
using Xunit;

// Network.Manager and the request classes against the stand-in server
public class NetworkTests : ServerTest
{
	[Fact]
	public void LoginMakesAUserAndFillsBalancesAndConfigs()
	{
		var login = Login();

		Assert.Equal(Error.None, login.Error);
		// A login with fresh credentials creates a player, and is_created reports it.
		Assert.Equal(1, login.response_data.player.is_created);
		Assert.Equal(login.response_data.player.id, Manager.PlayerId);
		// New players start with 5 keys and 10 diamonds.
		Assert.Equal(5, KeyParam.TotalKey);
		Assert.Equal(10, DiaParam.TotalDia);
		Assert.Same(login.response_data, UserLogin.LastResponse);
		Assert.False(string.IsNullOrEmpty(UrlConfigs.GetServerUrl(ServerUrlType.Help)));
	}

	[Fact]
	public void HomeAndMetaDataLandInThePollingCaches()
	{
		Login();
		Run(InGamePollingManager.RequestInfoGetHomeData(true));
		Run(InGamePollingManager.RequestInfoGetMetaData(true));

		Assert.NotNull(InGamePollingManager.HomeDataChache.GetBook(1));
		Assert.Equal("1_101", InGamePollingManager.BookMetaChache.GetChapter(101).code);
	}

	[Fact]
	public void OpeningAKeyChapterChargesKeysAndIsRefusedWhenShort()
	{
		var first = Login();
		var open = Send(new BookOpenChapter { post_data = { chapter_id = 102 } });
		Assert.Equal(Error.None, open.Error);
		// Chapter 102 costs one key, so 5 becomes 4 on both sides.
		Assert.Equal(4, KeyParam.TotalKey);
		Assert.Equal(4, ServerUser(first.response_data.player.id).Count((int)ItemId.Key));

		var second = Login();
		lock (Server.State.Sync) ServerUser(second.response_data.player.id).Item((int)ItemId.Key).free_count = 0;
		Error reported = Error.None;
		var refused = new BookOpenChapter { post_data = { chapter_id = 102 } };
		// The refusal is read through OnRequestFinish, and the server must not open the chapter.
		refused.OnRequestFinish = api => reported = api.Error;
		Send(refused);
		Assert.NotEqual(Error.None, reported);
		Assert.DoesNotContain(102, ServerUser(second.response_data.player.id).OpenedChapters);
	}

	[Fact]
	public void TakeoverCodeMovesTheAccountToAnotherDevice()
	{
		var first = Login();
		var code = Send(new UserCreateTakeoverCode()).response_data.takeover[0].code;

		// Reset drops the session, so the next Login registers a different player, as the assert
		// on the next lines shows.
		Manager.Reset();
		var device = Login();
		Assert.NotEqual(first.response_data.player.id, device.response_data.player.id);
		var input = new UserInputTakeoverCode();
		input.post_data.takeover_code = code;
		input.post_data.takeover_type = (int)TakeoverType.Sid;
		// The takeover is bound to the device's term id, which the later login reuses.
		input.post_data.term_id = device.post_data.term_id;
		input.post_data.platform_id = 2;
		Send(input);
		Assert.Equal(first.response_data.player.id, input.response_data.takeover_user.id);

		Manager.Reset();
		// Logging in again with the device's own credentials now returns the first player's id.
		var again = Login(device.post_data.auth_code, device.post_data.term_id);
		Assert.Equal(first.response_data.player.id, again.response_data.player.id);
	}

	[Fact]
	public void UnreachableServerEndsTheRequestWithAnError()
	{
		// With the server stopped, the request must still finish, with an error set.
		Server.Stop();
		var api = new SystemGetUrl();
		Send(api);
		Assert.True(api.IsFinished);
		Assert.NotEqual(Error.None, api.Error);
	}

	// through the Player's builders: the open dialogs, a dialog's text, the next dialog to open, a tap on its button
	static Common.Modal.Object[] OpenModals() { return UnityEngine.Object.FindObjectsOfType<Common.Modal.Object>().Where(m => m.IsOpen).ToArray(); }
	static string Text(Common.Modal.Object modal) { return modal.transform.Find("Label_Text").GetComponent<UILabel>().text; }
	/// <summary>
	/// Next(null) accepts any open dialog; with another dialog it waits for a different one, then
	/// gives it a second before its buttons are tapped.
	/// </summary>
	static Common.Modal.Object Next(Common.Modal.Object after)
	{
		Assert.True(Engine.Run(() => OpenModals().Any(m => m != after), 60f));
		Engine.RunSeconds(1f);
		return OpenModals().First(m => m != after);
	}
	/// <summary>
	/// Builds the button's full path from the modal's transform and taps it through the Player's
	/// command.
	/// </summary>
	static void Tap(Common.Modal.Object modal, string button) { Player.Program.Execute("tap " + Player.Program.Path(modal.transform) + "/" + button); }
	static bool InScene(string name) { return Engine.CurrentScene == name && !SceneManager.IsLoading; }

	GameServer.User ReturningPlayer()
	{
		GameServer.User user;
		lock (Server.State.Sync) { user = Server.State.CreateUser("auth-returning", "term-returning"); user.GenreSelected = true; }
		SgpPlugin.AuthCode = user.AuthCode;
		SgpPlugin.TermId = user.TermId;
		return user;
	}

	[Fact]
	public void MaintenanceNoticeStandsAloneWhileStartUpWaits()
	{
		Server.State.Maintenance = true;
		Player.Program.Start();
		Assert.True(Engine.Run(() => OpenModals().Any(), 60f));
		// Twenty seconds give any other dialog from startup time to stack on top.
		Engine.RunSeconds(20f);

		// Exactly one dialog is open, and it is the maintenance text.
		Assert.Equal(new[] { LocalizeManager.GetUi("NETWORK_MAINTENANCE_TEXT") }, OpenModals().Select(Text));
		Assert.DoesNotContain(LocalizeManager.GetUi("NETWORK_00003"), Player.Program.Screen());
		Assert.Equal("SceneRoot", Engine.CurrentScene);
	}

	[Fact]
	public void NoOnTheUrlErrorThenRetryOnceTheServerIsBackReachesHome()
	{
		ReturningPlayer();
		// With no asset URL, startup has to call system/getUrl first.
		ServerConfig.SetAssetUrl(null);   // as a fresh start has it
		Server.Stop();
		Player.Program.Start();
		var getUrl = Next(null);
		Tap(getUrl, "Button_Text_L");   // "No" on system/getUrl's network error

		// Declining the getUrl error lets startup continue to its next request, which also fails.
		var next = Next(getUrl);
		// The server is back before Retry, so the retried request succeeds and startup reaches
		// Home.
		Server.Start();
		Tap(next, "Button_Text_R");   // "Retry" on the next request's
		Assert.True(Engine.Run(() => InScene("SceneHome"), 120f));
	}

	[Fact]
	public void AGameCurrencyItemTheServerRefusesShowsOneError()
	{
		var user = ReturningPlayer();
		lock (Server.State.Sync) user.Item((int)ItemId.Diamond).free_count = 1;   // the key item costs 3 diamonds
		Player.Program.Start();
		Assert.True(Engine.Run(() => InScene("SceneHome"), 120f));
		Engine.RunSeconds(3f);
		Player.Program.Execute("tap SceneHome/HomeMain/set/panel/Header/Anchor_Have_Key&Diamond/Have_Key/Button_BuyKey");
		Assert.True(Engine.Run(() => UnityEngine.Object.FindObjectsOfType<Shop.ShopMain>().Any(shop => shop.IsOpen), 60f));
		Engine.RunSeconds(2f);
		Player.Program.Execute("tap SceneHome/ShopMain/set/anime/Tab_Area/Anchor/Paths_Area/ScrollView/Table/Grid/ShopItem_1/Button_ShopItem");
		var confirm = Next(null);
		Tap(confirm, "Button_Text_R");

		var error = Next(confirm);
		Assert.Equal(LocalizeManager.GetUi("NETWORK_REFUSED_TEXT"), Text(error));
		// Besides the confirm, only the one error dialog is open.
		Assert.Equal(new[] { error }, OpenModals().Where(m => m != confirm));
		Tap(error, "Button_Text_Center");
		Assert.True(Engine.Run(() => !OpenModals().Any(), 10f));
		// Two more seconds make sure no late dialog follows the error.
		Engine.RunSeconds(2f);
		Assert.Empty(OpenModals());
		// The refused purchase leaves the server's diamond count untouched.
		lock (Server.State.Sync) Assert.Equal(1, user.Item((int)ItemId.Diamond).free_count);
	}
}
