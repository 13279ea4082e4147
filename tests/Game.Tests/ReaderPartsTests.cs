using System.Linq;
using Network.Api;
using UnityEngine;
using Xunit;

// The reader's parts (choices, name, SNS, modals) in the sample book's chapters, run by SceneAdv built by the
// Player's builders against the stand-in server.
public class ReaderPartsTests : ServerTest
{
	int playerId;

	// a player with this many diamonds, logged in with the asset CDN set up as start-up does
	void LoginWith(int diamonds)
	{
		GameServer.User user;
		lock (Server.State.Sync)
		{
			user = Server.State.CreateUser("auth-reader", "term-reader");
			user.GenreSelected = true;
			user.Item(2).free_count = diamonds;
		}
		playerId = Login(user.AuthCode, user.TermId).response_data.player.id;
		var getUrl = Send(new SystemGetUrl());
		foreach (var u in getUrl.response_data.url.list) if (u.id == 2) Network.ServerConfig.SetAssetUrl(u.url);
		Network.ServerConfig.SetVersion(getUrl.response_data.cdn.version);
		Run(AssetBundles.Manager.DownloadManifest());
		Run(Network.InGamePollingManager.RequestInfoGetHomeData(true));
		Run(Network.InGamePollingManager.RequestInfoGetMetaData(true));
		Player.Builder.RegisterAll();
	}

	void StartChapter(int bookId, int chapterId)
	{
		var open = new BookOpenChapter();
		open.post_data.chapter_id = chapterId;
		Send(open);
		var start = new BookStartChapter();
		start.post_data.chapter_id = chapterId;
		Send(start);
		var meta = Network.InGamePollingManager.BookMetaChache.GetChapter(chapterId);
		SceneAdv.Option.bookId = bookId;
		SceneAdv.Option.chapterId = chapterId;
		SceneAdv.Option.ChapterVersion = meta.chapter_version;
		SceneAdv.Option.NextScene = SceneId.SceneHome;
		SceneAdv.Option.chapterCode = meta.code;
		SceneManager.LoadAsync(SceneId.SceneAdv);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneAdv" && !SceneManager.IsLoading, 60f));
	}

	static UILabel Label(string text)
	{
		return Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.gameObject.activeInHierarchy && l.text != null && l.text.Contains(text));
	}

	static bool Shown(string text) { return Label(text) != null; }

	static T Find<T>() where T : Object { return Object.FindObjectsOfType<T>().FirstOrDefault(); }

	static void Tap(GameObject go) { UICamera.Notify(go, "OnClick", null); }

	static void Read(string text)
	{
		Assert.True(Engine.Run(() => Shown(text), 30f), "not shown: " + text);
		Engine.RunSeconds(0.5f);
		Tap(Find<Adv.Main>().gameObject);
		Engine.RunSeconds(0.2f);
		Tap(Find<Adv.Main>().gameObject);
		Assert.True(Engine.Run(() => !Shown(text), 30f), "still shown: " + text);
	}

	// taps the button whose label shows the text
	static void Choose(string text)
	{
		Assert.True(Engine.Run(() => Shown(text), 30f), "no choice: " + text);
		Engine.RunSeconds(1f);
		Transform t = Label(text).transform;
		while (t.GetComponent<UIButton>() == null) t = t.parent;
		Tap(t.gameObject);
	}

	long ServerDiamonds() { lock (Server.State.Sync) { var i = ServerUser(playerId).Item(2); return i.free_count + i.paid_count; } }

	[Fact]
	public void APaidChoiceWithEnoughDiamondsSpendsThemOnTheServerAndFollowsItsBranch()
	{
		LoginWith(10);
		StartChapter(1, 101);
		Read("Alice arrives in town.");
		Assert.True(Engine.Run(() => Shown("This is chapter 1."), 30f));   // stays up under the choice

		Choose("Take the right road");

		Read("You chose: Take the right road.");
		Assert.Equal(8, ServerDiamonds());
		Assert.Equal(8, DiaParam.TotalDia);
	}

	[Fact]
	public void APaidChoiceWithTooFewDiamondsOpensBuyDiamondWhoseUnpaidPurchaseLeavesTheChoiceClosed()
	{
		LoginWith(1);
		StartChapter(1, 101);
		Read("Alice arrives in town.");
		Assert.True(Engine.Run(() => Shown("This is chapter 1."), 30f));   // stays up under the choice

		Choose("Take the right road");
		Assert.True(Engine.Run(() => Find<Adv.Modal.BuyDiamond>() != null, 10f));
		Tap(Find<Adv.Modal.BuyDiamond>().transform.Find("Button_ShopItem").gameObject);
		Engine.RunSeconds(2f);

		Assert.NotNull(Find<Adv.Modal.BuyDiamond>());
		Assert.False(Shown("You chose"));
		Assert.Equal(1, ServerDiamonds());

		Tap(Find<Adv.Modal.BuyDiamond>().transform.Find("Button_Cancel").gameObject);
		Assert.True(Engine.Run(() => Find<Adv.Modal.BuyDiamond>() == null, 10f));
		Choose("Take the left road");
		Read("You chose: Take the left road.");
	}
}
