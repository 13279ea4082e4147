using System.Linq;
using Network.Api;
using Player;
using UnityEngine;
using Xunit;

// The reader's choices against the stand-in server: quitting at a choice, a refused paid choice, the buy-diamond
// modal; then Home right after the reader
public class ReaderChoiceTests : ServerTest
{
	int playerId;

	// logged in, the caches and the store as start-up leaves them; the first chapter of the sample book in the reader, up to its choice
	void ReadUpToTheChoice()
	{
		playerId = Login().response_data.player.id;
		SetUpAfterLogin();
		Shop.PurchaseManager.Initialize();
		StartChapter(1, 101);
		Assert.True(Engine.Run(() => Shown("Alice arrives in town."), 30f));
		Engine.RunSeconds(0.5f);
		// At most 20 taps, 0.5 seconds apart; on failure the assertion message is the screen dump.
		TapUntil(() => Shown("Take the right road"));   // through the lines and the choice tutorial's pages
	}

	static void Choose(string button) { Program.Execute("tap SceneAdv/ui_root/viewTextChoiceButtonPrefab(Clone)/" + button); }

	// taps the reader on until the condition holds
	static void TapUntil(System.Func<bool> until)
	{
		for (int i = 0; i < 20 && !until(); i++) { Program.Execute("tap SceneAdv/Main"); Engine.RunSeconds(0.5f); }
		Assert.True(until(), Program.Screen());
		Engine.RunSeconds(1f);
	}

	void SetServerDiamonds(int count)
	{
		// The paid count is zeroed too, so the free count is the whole balance.
		lock (Server.State.Sync) { ServerUser(playerId).Item((int)Network.ItemId.Diamond).free_count = count; ServerUser(playerId).Item((int)Network.ItemId.Diamond).paid_count = 0; }
	}

	[Fact]
	public void AChoiceQuitAndResumedShowsAllItsOptionsWithThePaidOneStillPaid()
	{
		ReadUpToTheChoice();
		// The reader is quit while the choice is up.
		Program.Execute("tap SceneAdv/ui_root/screenAdvPrefab(Clone)/Button_Quit");
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));

		StartChapter(1, 101);
		Assert.True(Engine.Run(() => Shown("Take the right road"), 30f));
		Assert.Contains("button_1/Button_Normal/Label_Text_OFF : Take the left road", Program.Screen());
		// The paid option still shows its diamond button after resuming, since it was never
		// bought.
		Assert.Contains("button_2/Button_Diamond/Label_Text_OFF : Take the right road", Program.Screen());
	}

	[Fact]
	public void ARefusedPaidChoiceStaysOnTheChoice()
	{
		ReadUpToTheChoice();
		// The client's balance still says 10, so the choice is sent and it is the server that
		// refuses it.
		SetServerDiamonds(0);   // spent elsewhere: the reader still shows 10
		Choose("button_2/Button_Diamond");

		// Five seconds without the branch's line, the choice still up and no paid choice recorded
		// mean the refusal changed nothing.
		Assert.False(Engine.Run(() => Shown("You chose: Take the right road."), 5f));
		Assert.True(Shown("Take the left road") && Shown("Take the right road"));
		Assert.Empty(ServerUser(playerId).PaidChoiceWords);
	}

	[Fact]
	public void TheBuyDiamondModalOffersThePackThatCoversTheShortfall()
	{
		ReadUpToTheChoice();
		SetServerDiamonds(1);
		Send(new ShopGetList());   // the reader learns it has 1 of the 2 diamonds
		Choose("button_2/Button_Diamond");

		// The shortfall is 2 - 1 = 1 diamond; the modal must offer shop_dia_10 at ¥120.
		Assert.True(Engine.Run(() => Program.Screen().Contains("modalBuyDiamondPrefab(Clone)/Texture_ShopItemImage : shop_dia_10"), 30f), Program.Screen());
		Assert.Contains("modalBuyDiamondPrefab(Clone)/Label_Price : ¥120", Program.Screen());
	}

	[Fact]
	public void HomeRightAfterTheReaderOffersRestartForAFinishedBook()
	{
		GameServer.User user;
		lock (Server.State.Sync)
		{
			user = Server.State.CreateUser("auth-choice", "term-choice");
			user.GenreSelected = true;
			// Both chapters of book 2 are opened and started and 201 is read, so reading 202 to
			// its end finishes the book.
			foreach (var id in new[] { 201, 202 }) { user.OpenedChapters.Add(id); user.StartedChapters.Add(id); }
			user.ReadChapters.Add(201);
		}
		SgpPlugin.AuthCode = user.AuthCode;
		SgpPlugin.TermId = user.TermId;
		Program.Start();
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));
		Engine.RunSeconds(3f);

		// the second book's last chapter, read to its end, then Continue back to Home
		StartChapter(2, 202);
		Assert.True(Engine.Run(() => Shown("The return."), 30f));
		TapUntil(() => Shown("Forgive"));
		Choose("button_1/Button_Normal");
		Assert.True(Engine.Run(() => Shown("You chose: Forgive."), 30f));
		TapUntil(() => Object.FindObjectOfType<Adv.Modal.EndChapter>() != null);
		UICamera.Notify(Object.FindObjectOfType<Adv.Modal.EndChapter>().transform.Find("Button_Continue").gameObject, "OnClick", null);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));
		Engine.RunSeconds(3f);

		var book = Object.FindObjectsOfType<Home.Controller.BookItem>().First(b => b.BookData != null && b.BookData.id == 2 && b.gameObject.activeInHierarchy);
		UICamera.Notify(book.transform.Find("set/Button_Book").gameObject, "OnClick", null);
		Assert.True(Engine.Run(() => Object.FindObjectsOfType<Home.Modal.ChapterStartModal>().Any(m => m.IsOpen), 30f));
		// A finished book's start modal must offer restarting it.
		Assert.True(Object.FindObjectOfType<Home.Modal.ChapterStartModal>().transform.Find("Modal/Button_RestartBook").gameObject.activeInHierarchy);
	}
}
