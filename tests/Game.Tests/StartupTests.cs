/*
 * Runs the game's full start-up with Player.Program.Start against the in-process server and checks
 * where it ends up: SceneHome for an existing account, or the genre modal and then SceneAdv for a
 * new one. Failures are injected through Server.Log, which can throw on a chosen request, or
 * through Server.State.AssetsDown. The tests then work through the retry dialog that these
 * failures open. Setup that must hold before start-up, such as the account, SgpPlugin credentials
 * and saved unsent chapter ends, is done before Start is called.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// SceneRoot's start-up through the Player's builders, against the stand-in server
public class StartupTests : ServerTest
{
	/// <summary>
	/// A scene counts as reached only when it is current and no load is still running.
	/// </summary>
	static bool InScene(string name) { return Engine.CurrentScene == name && !SceneManager.IsLoading; }

	static Common.Modal.Object OpenModal() { return Object.FindObjectsOfType<Common.Modal.Object>().FirstOrDefault(m => m.IsOpen); }

	GameServer.User ReturningUser()
	{
		lock (Server.State.Sync)
		{
			// The account is created directly in server state under the lock. It has a genre
			// already picked and 33 free diamonds, which the returning-player test reads back as
			// DiaParam.TotalDia.
			var user = Server.State.CreateUser("auth-returning", "term-returning");
			user.GenreSelected = true;
			user.Item((int)Network.ItemId.Diamond).free_count = 33;
			return user;
		}
	}

	[Fact]
	public void ReturningPlayerLogsInAndReachesHome()
	{
		var user = ReturningUser();
		// With the plugin's credentials set to this account, start-up signs in as it; the test
		// checks Network.Manager.PlayerId against user.Id.
		SgpPlugin.AuthCode = user.AuthCode;
		SgpPlugin.TermId = user.TermId;

		Player.Program.Start();
		Assert.True(Engine.Run(() => InScene("SceneHome"), 120f));

		Assert.Equal(user.Id, Network.Manager.PlayerId);
		Assert.Equal(33, DiaParam.TotalDia);
		Assert.NotNull(Network.InGamePollingManager.HomeDataChache);
		Assert.NotNull(Network.InGamePollingManager.BookMetaChache);
	}

	[Fact]
	public void NewPlayerPicksAGenreAndItsFirstChapterStarts()
	{
		Player.Program.Start();
		const string genre = "SceneRoot/modalSelectGenrePrefab(Clone)/Button_Genre_02";
		Assert.True(Engine.Run(() => Player.Program.Find(genre) != null, 120f));

		UICamera.Notify(Player.Program.Find(genre), "OnClick", null);
		// The first tap on the genre button starts no chapter. Only the second one does, and it
		// starts chapter 301.
		Assert.Empty(ServerUser(Network.Manager.PlayerId).StartedChapters);
		UICamera.Notify(Player.Program.Find(genre), "OnClick", null);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneAdv", 120f));
		Assert.Contains(301, ServerUser(Network.Manager.PlayerId).StartedChapters);
	}

	// the first call of this API path answers 500 (a network failure); the player says "No" to the retry dialog it brings
	void FailOnceAndDecline(string apiPath)
	{
		int calls = 0;
		// calls is incremented only on a matching request, so only the first POST of that path
		// fails and the retry after the dialog goes through.
		Server.Log = line => { if (line == "POST " + apiPath && calls++ == 0) throw new System.IO.IOException("down"); };
		Assert.True(Engine.Run(() => OpenModal() != null, 120f));
		Engine.RunSeconds(1f);
		UICamera.Notify(OpenModal().transform.Find("Button_Text_L").gameObject, "OnClick", null);
	}

	[Fact]
	public void NewPlayerWhoseHomeDataFailedStillStartsThePickedGenre()
	{
		Player.Program.Start();
		FailOnceAndDecline("info/getHomeData");
		const string genre = "SceneRoot/modalSelectGenrePrefab(Clone)/Button_Genre_02";
		Assert.True(Engine.Run(() => Player.Program.Find(genre) != null && OpenModal() == null, 120f));
		UICamera.Notify(Player.Program.Find(genre), "OnClick", null);
		UICamera.Notify(Player.Program.Find(genre), "OnClick", null);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneAdv", 120f));
		Assert.Contains(301, ServerUser(Network.Manager.PlayerId).StartedChapters);
	}

	[Fact]
	public void WithoutTheGenreListTheGenreModalStillOpensForADataTransfer()
	{
		Player.Program.Start();
		FailOnceAndDecline("book/getFirstGenre");
		Assert.True(Engine.Run(() => Player.Program.Find("SceneRoot/modalSelectGenrePrefab(Clone)/set") != null, 120f));
		// The loading overlay must be hidden, so the data-transfer button can be tapped.
		Assert.False(Common.Loading.Manager.IsVisible);
		Player.Program.Execute("tap SceneRoot/modalSelectGenrePrefab(Clone)/Button_DataTransfer");
		Assert.True(Engine.Run(() => Object.FindObjectOfType<Root.Modal.DataTransfer>() != null, 60f));
	}

	[Fact]
	public void ManifestFailureOpensTheRetryDialogUntilTheCdnIsBack()
	{
		var user = ReturningUser();
		SgpPlugin.AuthCode = user.AuthCode;
		SgpPlugin.TermId = user.TermId;
		Server.State.AssetsDown = true;

		Player.Program.Start();
		Assert.True(Engine.Run(() => OpenModal() != null, 120f));
		var modal = OpenModal();
		Engine.RunSeconds(2f);
		// Two seconds after the dialog opens, start-up is still in SceneRoot. It stays there while
		// the CDN is down.
		Assert.Equal("SceneRoot", Engine.CurrentScene);

		Server.State.AssetsDown = false;
		UICamera.Notify(modal.transform.Find("Button_Text_Center").gameObject, "OnClick", null);
		Assert.True(Engine.Run(() => InScene("SceneHome"), 120f));
	}

	[Fact]
	public void AnEndOfChapterThatFailedIsSentAfterTheNextLogin()
	{
		var user = ReturningUser();
		SgpPlugin.AuthCode = user.AuthCode;
		SgpPlugin.TermId = user.TermId;
		var unsent = new Network.Api.BookEndChapter();
		unsent.post_data.chapter_id = 101;
		// The end-of-chapter request is saved before start-up, and after reaching home the server
		// must list chapter 101 as read.
		Adv.BreakChapterManager.Save(unsent);

		Player.Program.Start();
		Assert.True(Engine.Run(() => InScene("SceneHome"), 120f));
		Assert.Contains(101, ServerUser(user.Id).ReadChapters);
	}
}
