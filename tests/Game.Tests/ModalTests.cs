/*
 * Drives the Home modals through the Player by tapping their NGUI paths, then checks both the
 * labels on screen and the server's record of the user. Most tests call Home first: it seeds
 * `user` under Server.State.Sync, points SgpPlugin at it, starts the program and closes the entry
 * quest list. Later asserts read that user back by Id through ServerUser. The account-transfer
 * tests start without a seeded user, so the program stops at SelectGenre. Modals are found by
 * scanning FindObjectsOfType for an open instance, and Wait fails the test when Engine.Run returns
 * false for its 60f limit.
 */
using System;
using System.Collections;
using System.Linq;
using Home.Modal;
using UnityEngine;
using Xunit;

// The Home modals (Home.Modal.ModalManager's prefabs) through the Player's SceneHome, against the stand-in server
public class ModalTests : ServerTest
{
	/// <summary>
	/// Set only by Home; tests that skip Home never read it.
	/// </summary>
	GameServer.User user;

	/// <summary>
	/// A scene that is already current but still loading does not count, so taps don't land on a
	/// half-built scene.
	/// </summary>
	static bool InScene(string name) { return Engine.CurrentScene == name && !SceneManager.IsLoading; }
	/// <summary>
	/// Returns null when no instance is open; instances that exist but are closed are skipped.
	/// </summary>
	static T Open<T>() where T : ModalBase { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(m => m.IsOpen); }
	static Common.Modal.Object Dialog() { return UnityEngine.Object.FindObjectsOfType<Common.Modal.Object>().FirstOrDefault(m => m.IsOpen); }
	/// <summary>
	/// Narrows Dialog to the one whose Label_Text matches exactly, for flows where one dialog
	/// follows another.
	/// </summary>
	static Common.Modal.Object Saying(string text) { return UnityEngine.Object.FindObjectsOfType<Common.Modal.Object>().FirstOrDefault(m => m.IsOpen && Text(m, "Label_Text") == text); }
	// a dialog once its buttons take taps (they do after its opening tween)
	static Common.Modal.Object Await(Func<Common.Modal.Object> find) { Wait(() => find() != null); Engine.RunSeconds(0.5f); return find(); }
	static Transform Child(Component c, string path) { return c.transform.Find(path); }
	/// <summary>
	/// An empty path taps the component's own object. UICamera.Notify sends OnClick straight to
	/// that object, and the one Engine.Update that follows lets the handler's immediate effects
	/// show before the next assert.
	/// </summary>
	static void Tap(Component c, string path = "") { UICamera.Notify(path == "" ? c.gameObject : Child(c, path).gameObject, "OnClick", null); Engine.Update(); }
	/// <summary>
	/// Transform.Find returns null for a wrong path, so a bad path fails here with a
	/// NullReferenceException.
	/// </summary>
	static string Text(Component c, string path) { return Child(c, path).GetComponent<UILabel>().text; }
	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, not only the named child.
	/// </summary>
	static bool Active(Component c, string path) { return Child(c, path).gameObject.activeInHierarchy; }
	static void Wait(Func<bool> until) { Assert.True(Engine.Run(until, 60f)); }
	/// <summary>
	/// A modal taken from ModalManager shows only once its In coroutine runs; Network.Manager's
	/// coroutine host runs it here, then the helper waits for IsOpen.
	/// </summary>
	static void StartIn(ModalBase modal) { Network.Manager.StartCoroutineByInstance(modal.In()); Wait(() => modal.IsOpen); }

	// a returning player reaches Home; the quest list it opens on entry is closed unless asked to stay
	void Home(Action<GameServer.User> setup = null, bool closeQuests = true)
	{
		// The setup callback runs inside the lock, so a test's edits to the user happen under the
		// same guard as its creation.
		lock (Server.State.Sync)
		{
			user = Server.State.CreateUser("auth-modals", "term-modals");
			// With the genre already chosen, start goes to Home instead of SelectGenre, which the
			// first-boot tests rely on.
			user.GenreSelected = true;
			if (setup != null) setup(user);
		}
		// These credentials make the Player log in as the seeded user rather than creating a new
		// one.
		SgpPlugin.AuthCode = user.AuthCode;
		SgpPlugin.TermId = user.TermId;
		global::Home.SaveData.Home.Manager.SetOpenQuestModalLastTime(string.Empty);   // the list's rate limit is kept in a static
		global::Home.SaveData.Book.Manager.SetOpenPrevWarning(2, false);   // so is the sequel's warning once shown, and its file outlives the test
		global::Home.SaveData.Book.Manager.Save();
		Player.Program.Start();
		Wait(() => InScene("SceneHome"));
		// With closeQuests false the quest list stays open for the quest tests to read.
		if (!closeQuests) return;
		Wait(() => Open<QuestModal>() != null);
		// Tapping the screen cover closes the list.
		Tap(Open<QuestModal>(), "set/Screen_cover_anime/Screen_cover");
		// Waits until the list is destroyed, not just closed, so later scans find no QuestModal
		// left over.
		Wait(() => UnityEngine.Object.FindObjectOfType<QuestModal>() == null);
	}

	/// <summary>
	/// Marks each chapter opened, started and read. In these tests Read(u, 101) finishes book 1's
	/// free first chapter, so its next chapter, 102, is the one that costs a key.
	/// </summary>
	static void Read(GameServer.User u, params int[] chapters)
	{
		foreach (var id in chapters) { u.OpenedChapters.Add(id); u.StartedChapters.Add(id); u.ReadChapters.Add(id); }
	}

	// taps the book's cell on the home shelf
	static ChapterStartModal OpenBook(int id)
	{
		// Inactive cells for the same book are skipped. First throws when no active cell shows
		// that book.
		var item = UnityEngine.Object.FindObjectsOfType<global::Home.Controller.BookItem>().First(b => b.BookData != null && b.BookData.id == id && b.gameObject.activeInHierarchy);
		Tap(item, "set/Button_Book");
		Wait(() => Open<ChapterStartModal>() != null);
		return Open<ChapterStartModal>();
	}

	// ---- book detail and chapter start

	[Fact]
	public void TappingABookOpensItsModalAndAFreeChapterLoadsTheReader()
	{
		Home();
		var modal = OpenBook(1);
		Assert.Contains("The Sample Book", Text(modal, "Modal/Label_BookTitle"));
		Assert.True(Active(modal, "Modal/Button_Play"));

		Tap(modal, "Modal/Button_Play");
		Wait(() => InScene("SceneAdv"));
		// Playing records both the chapter start and the book's selection on the server.
		Assert.Contains(101, ServerUser(user.Id).StartedChapters);
		Assert.Contains(1, ServerUser(user.Id).SelectedBooks);
		Assert.Equal(101, SceneAdv.Option.chapterId);
	}

	[Fact]
	public void AKeyChapterShowsTheAdThenSpendsAKeyOnTheServer()
	{
		Home(u => Read(u, 101));
		// Taken after Home, so the later delta counts only this chapter's ad.
		int shown = Ad.Placement.FacebookManager.ShowCount;
		var modal = OpenBook(1);
		Assert.True(Active(modal, "Modal/Button_Play_Key"));
		Assert.Equal("1", Text(modal, "Modal/Button_Play_Key/Label_CostNumberKey"));

		Tap(modal, "Modal/Button_Play_Key");
		Tap(Await(Dialog), "Button_Text_Center");   // the ad notice before chapter 2
		Wait(() => InScene("SceneAdv"));
		Assert.Equal(shown + 1, Ad.Placement.FacebookManager.ShowCount);
		Assert.Contains(102, ServerUser(user.Id).OpenedChapters);
		// The login balance of 5 keys (see NetworkTests) minus the cost of 1 gives 4, on the
		// server and on the client alike.
		Assert.Equal(4, ServerUser(user.Id).Count((int)Network.ItemId.Key));
		Assert.Equal(4, KeyParam.TotalKey);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheNoAdsItemOrTheServerConfigSkipsTheAd(bool noAdsItem)
	{
		// The server-config case adds an AdDisplay status of 0 before Home logs in, so the client
		// reads it at startup.
		if (!noAdsItem) lock (Server.State.Sync) Server.State.Catalogue.server_status.Add(new GameServer.IdValue { id = (int)Network.ServerStatusType.AdDisplay, value = 0 });
		Home(u => { Read(u, 101); if (noAdsItem) u.Item((int)Network.ItemId.NoAd).free_count = 1; });
		int shown = Ad.Placement.FacebookManager.ShowCount;

		Tap(OpenBook(1), "Modal/Button_Play_Key");
		// Waiting for either outcome lets a wrongly shown ad notice fail at the next assert
		// instead of timing out.
		Wait(() => InScene("SceneAdv") || Dialog() != null);
		Assert.True(InScene("SceneAdv"));
		Assert.Equal(shown, Ad.Placement.FacebookManager.ShowCount);
	}

	[Fact]
	public void TooFewKeysOpenTheShortagePromptInsteadOfOpeningTheChapter()
	{
		// With 0 keys the key chapter cannot be paid for.
		Home(u => { Read(u, 101); u.Item((int)Network.ItemId.Key).free_count = 0; });
		Tap(OpenBook(1), "Modal/Button_Play_Key");
		Wait(() => UnityEngine.Object.FindObjectOfType<Shop.ShopItemShortage>() != null);
		// Two more seconds give a late scene change or server-side open the chance to happen
		// before the checks.
		Engine.RunSeconds(2f);
		Assert.Equal("SceneHome", Engine.CurrentScene);
		Assert.DoesNotContain(102, ServerUser(user.Id).OpenedChapters);
	}

	[Fact]
	public void ASequelBeforeItsFirstVolumeWarnsAndCanSwitchToTheFirstVolume()
	{
		Home();
		// Book 2 is opened while nothing of book 1 has been read.
		var modal = OpenBook(2);
		Tap(modal, "Modal/Button_Play");
		Tap(Await(Dialog), "Button_Text_L");   // "go back" to the last chapter read of the previous volume
		Wait(() => Dialog() == null);
		Assert.Contains("The Sample Book", Text(modal, "Modal/Label_BookTitle"));
		Assert.DoesNotContain("II", Text(modal, "Modal/Label_BookTitle"));
		// The warning is recorded as shown, after Home cleared it at the start.
		Assert.True(global::Home.SaveData.Book.Manager.GetOpenPrevWarning(2));
		// Switching books starts no chapter on the server.
		Assert.Empty(ServerUser(user.Id).StartedChapters);
		Assert.Equal("SceneHome", Engine.CurrentScene);
	}

	[Fact]
	public void SwitchingFromAFreshSequelToTheFirstVolumeBeingReadOffersItsRestart()
	{
		// Chapter 101 is started but not read, so book 1 is in progress.
		Home(u => { u.OpenedChapters.Add(101); u.StartedChapters.Add(101); });
		var modal = OpenBook(2);
		Assert.False(Active(modal, "Modal/Button_Restart"));   // nothing of the sequel read yet
		Tap(modal, "Modal/Button_Play");
		Tap(Await(Dialog), "Button_Text_L");
		Wait(() => Dialog() == null);
		// The modal now shows book 1, whose started chapter offers both resume and restart.
		Assert.True(Active(modal, "Modal/Button_Resume"));
		Assert.True(Active(modal, "Modal/Button_Restart"));
	}

	[Fact]
	public void ResumingGoesStraightToTheReader()
	{
		Home(u => { u.OpenedChapters.Add(101); u.StartedChapters.Add(101); });
		global::Home.SaveData.Book.Manager.SetChapterVersion(1, 101, 1);   // saved with the master's version
		var modal = OpenBook(1);
		Assert.True(Active(modal, "Modal/Button_Resume"));
		Tap(modal, "Modal/Button_Resume");
		Wait(() => InScene("SceneAdv"));
		Assert.Equal(101, SceneAdv.Option.chapterId);
	}

	[Fact]
	public void ResumingASaveOfAnOlderChapterVersionAsksToReloadIt()
	{
		Home(u => { u.OpenedChapters.Add(101); u.StartedChapters.Add(101); });
		// A saved version of 2 differs from the 1 that resumes directly in the previous test, so
		// the reader does not open.
		global::Home.SaveData.Book.Manager.SetChapterVersion(1, 101, 2);
		var modal = OpenBook(1);
		Tap(modal, "Modal/Button_Resume");
		Tap(Await(Dialog), "Button_Text_Center");
		// After the reload prompt the modal falls back to Play, and the scene stays Home.
		Wait(() => Active(modal, "Modal/Button_Play"));
		Assert.Equal("SceneHome", Engine.CurrentScene);
	}

	// ---- restart

	[Fact]
	public void TheRestartModalRestartsTheChapterBeingRead()
	{
		Home(u => { u.OpenedChapters.Add(101); u.StartedChapters.Add(101); });
		var modal = OpenBook(1);
		Tap(modal, "Modal/Button_Restart");
		Wait(() => Open<RestartModal>() != null);
		// Restarting only the chapter.
		Tap(Open<RestartModal>(), "Modal/Button_RestartChapter");
		Wait(() => UnityEngine.Object.FindObjectOfType<RestartModal>() == null);
		Engine.RunSeconds(1f);
		// The chapter's start is removed on the server, so the modal offers Play again.
		Assert.DoesNotContain(101, ServerUser(user.Id).StartedChapters);
		Assert.True(Active(modal, "Modal/Button_Play"));
	}

	[Fact]
	public void TheRestartModalRestartsTheWholeBookAfterConfirming()
	{
		// Chapter 101 is finished and 102 is in progress.
		Home(u => { Read(u, 101); u.OpenedChapters.Add(102); u.StartedChapters.Add(102); });
		Tap(OpenBook(1), "Modal/Button_Restart");
		Wait(() => Open<RestartModal>() != null);
		Tap(Open<RestartModal>(), "Modal/Button_RestartBook");
		Tap(Await(Dialog), "Button_Text_R");   // OK
		// The book restart shows a second dialog after OK; Saying picks it by its text, because
		// the first may still be closing.
		Tap(Await(() => Saying(global::Home.SceneHome.GetLocalize("MODAL_MSG_0305"))), "Button_Text_Center");
		Wait(() => UnityEngine.Object.FindObjectOfType<RestartModal>() == null);
		Assert.Empty(ServerUser(user.Id).StartedChapters);
		// Restarting the book also closes chapter 102 again on the server.
		Assert.DoesNotContain(102, ServerUser(user.Id).OpenedChapters);
	}

	[Fact]
	public void OneTapRestartOfAFinishedBookStartsItsFirstChapter()
	{
		// All three chapters are read and the book is cleared.
		Home(u => { Read(u, 101, 102, 103); u.ClearedBooks.Add(1); });
		var modal = OpenBook(1);
		Assert.True(Active(modal, "Modal/Button_RestartBook"));
		// A finished book's restart button acts at once, with no RestartModal or confirm.
		Tap(modal, "Modal/Button_RestartBook");
		Wait(() => InScene("SceneAdv"));
		// Only chapter 101 is started again and every read mark is gone.
		Assert.Equal(new[] { 101 }, ServerUser(user.Id).StartedChapters.ToArray());
		Assert.Empty(ServerUser(user.Id).ReadChapters);
		Assert.Equal(101, SceneAdv.Option.chapterId);
	}

	// ---- account transfer

	[Fact]
	public void SettingsIssueATransferPasswordAndShowIt()
	{
		Home();
		// Got from ModalManager and opened by hand, as Settings would open it.
		var hub = ModalManager.GetDataTransferModal();
		StartIn(hub);
		Tap(hub, "Modal/Button_PasswordIssuance");
		Wait(() => Open<PasswordIssueModal>() != null);
		Tap(Open<PasswordIssueModal>(), "Modal/Button_OK");
		Wait(() => Open<PasswordDisplayModal>() != null);

		// The server issues the code when OK is tapped, and the display must show that same code.
		string code = ServerUser(user.Id).TakeoverCode;
		Assert.False(string.IsNullOrEmpty(code));
		Assert.Equal(code, Text(Open<PasswordDisplayModal>(), "Modal/Label_Password"));
		Tap(Open<PasswordDisplayModal>(), "Modal/Button_OK");
		// Closing the display also removes the transfer hub.
		Wait(() => UnityEngine.Object.FindObjectOfType<DataTransferModal>() == null);
	}

	// first boot: SelectGenre -> data transfer -> password
	Common.Modal.PasswordInput FirstBootPasswordInput()
	{
		// No user has been seeded, so start stops at SelectGenre.
		Player.Program.Start();
		Wait(() => UnityEngine.Object.FindObjectOfType<Root.Modal.SelectGenre>() != null);
		// A second for SelectGenre's opening before its button is tapped.
		Engine.RunSeconds(1f);
		Tap(UnityEngine.Object.FindObjectOfType<Root.Modal.SelectGenre>(), "Button_DataTransfer");
		Wait(() => UnityEngine.Object.FindObjectOfType<Root.Modal.DataTransfer>() != null);
		Tap(UnityEngine.Object.FindObjectOfType<Root.Modal.DataTransfer>(), "Button_PasswordInput");
		Wait(() => UnityEngine.Object.FindObjectOfType<Common.Modal.PasswordInput>() != null);
		return UnityEngine.Object.FindObjectOfType<Common.Modal.PasswordInput>();
	}

	[Fact]
	public void APasswordEnteredOnAFreshDeviceRebootsAsThatPlayer()
	{
		GameServer.User other;
		// A second account, with a known code, that this device takes over.
		lock (Server.State.Sync) { other = Server.State.CreateUser("auth-other", "term-other"); other.GenreSelected = true; other.TakeoverCode = "PW1234567890"; }
		var input = FirstBootPasswordInput();
		// Typed through the Player's type command; the next test sets UIInput.value directly
		// instead.
		Player.Program.Execute("type " + Player.Program.Path(Child(input, "Input")) + " PW1234567890");
		Tap(input, "Button_DataTransfer");
		Await(Dialog);
		Assert.Equal(LocalizeManager.GetUi("MODAL_MSG_0412"), Text(Dialog(), "Label_Text"));
		Tap(Dialog(), "Button_Text_Center");
		Wait(() => InScene("SceneHome"));
		// After the reboot the session belongs to the other account.
		Assert.Equal(other.Id, Network.Manager.PlayerId);
	}

	[Fact]
	public void AnUnknownPasswordKeepsThePlayerOnTheDevice()
	{
		var input = FirstBootPasswordInput();
		// Taken before the attempt, to show the player id does not change.
		int me = Network.Manager.PlayerId;
		Child(input, "Input").GetComponent<UIInput>().value = "NOSUCHCODE00";
		Tap(input, "Button_DataTransfer");
		Await(Dialog);
		Assert.Equal(LocalizeManager.GetUi("MODAL_MSG_0413"), Text(Dialog(), "Label_Text"));
		Tap(Dialog(), "Button_Text_Center");
		Engine.RunSeconds(2f);
		// A failed code leaves the game on the first-boot scene.
		Assert.Equal("SceneRoot", Engine.CurrentScene);
		Assert.Equal(me, Network.Manager.PlayerId);
	}

	// a new player signs in with Facebook of another account, which offers its backup
	Common.Modal.SaveDataMismatch FacebookOfAnotherAccount(out GameServer.User other)
	{
		// The other account holds the Facebook id that the login below returns.
		lock (Server.State.Sync) { other = Server.State.CreateUser("auth-fb", "term-fb"); other.GenreSelected = true; other.FacebookId = "fb-42"; }
		// SNS.Facebook.AccountForLogin sets the id the Facebook login will return.
		SNS.Facebook.AccountForLogin = "fb-42";
		Player.Program.Start();
		Wait(() => UnityEngine.Object.FindObjectOfType<Root.Modal.SelectGenre>() != null);
		Engine.RunSeconds(1f);
		Tap(UnityEngine.Object.FindObjectOfType<Root.Modal.SelectGenre>(), "Button_DataTransfer");
		Wait(() => UnityEngine.Object.FindObjectOfType<Root.Modal.DataTransfer>() != null);
		Tap(UnityEngine.Object.FindObjectOfType<Root.Modal.DataTransfer>(), "Button_Facebook");
		Await(Dialog);
		Assert.Equal(LocalizeManager.GetUi("MODAL_MSG_0103_2"), Text(Dialog(), "Label_Text"));
		Tap(Dialog(), "Button_Text_Center");

		Wait(() => UnityEngine.Object.FindObjectOfType<Common.Modal.SaveDataMismatch>() != null);
		return UnityEngine.Object.FindObjectOfType<Common.Modal.SaveDataMismatch>();
	}

	[Fact]
	public void FacebookOfAnotherAccountOffersItsBackupAndRebootsAsIt()
	{
		Tap(FacebookOfAnotherAccount(out var other), "Button_UseBackup");
		Tap(Await(() => Saying(LocalizeManager.GetUi("MODAL_MSG_0104B"))), "Button_Text_R");   // yes
		Tap(Await(() => Saying(LocalizeManager.GetUi("MODAL_MSG_0412"))), "Button_Text_Center");
		Wait(() => InScene("SceneHome"));
		Assert.Equal(other.Id, Network.Manager.PlayerId);
	}

	[Fact]
	public void ABackupGoneMeanwhileLeavesTheOtherChoicesUsable()
	{
		var mismatch = FacebookOfAnotherAccount(out var other);
		// The link is removed after the mismatch modal opens, so the backup is gone when it is
		// chosen.
		lock (Server.State.Sync) other.FacebookId = null;   // unlinked from the other device meanwhile
		Tap(mismatch, "Button_UseBackup");
		Tap(Await(() => Saying(LocalizeManager.GetUi("MODAL_MSG_0104B"))), "Button_Text_R");   // yes
		Tap(Await(() => Saying(LocalizeManager.GetUi("MODAL_MSG_0104C"))), "Button_Text_Center");
		Wait(() => Dialog() == null);
		// The mismatch modal is still open, and its other choice still works.
		Tap(mismatch, "Button_UseNow");
		// Unity's overloaded == makes a destroyed modal compare equal to null.
		Wait(() => mismatch == null);
		// Using this device links the Facebook id to the current player instead.
		Assert.Equal("fb-42", ServerUser(Network.Manager.PlayerId).FacebookId);
	}

	[Fact]
	public void FacebookWithNoAccountLinksItToThisPlayer()
	{
		// No server account holds this id.
		SNS.Facebook.AccountForLogin = "fb-new";
		Player.Program.Start();
		Wait(() => UnityEngine.Object.FindObjectOfType<Root.Modal.SelectGenre>() != null);
		Engine.RunSeconds(1f);
		Tap(UnityEngine.Object.FindObjectOfType<Root.Modal.SelectGenre>(), "Button_DataTransfer");
		Wait(() => UnityEngine.Object.FindObjectOfType<Root.Modal.DataTransfer>() != null);
		Tap(UnityEngine.Object.FindObjectOfType<Root.Modal.DataTransfer>(), "Button_Facebook");
		Await(Dialog);
		Assert.Equal(LocalizeManager.GetUi("MODAL_MSG_0103_3"), Text(Dialog(), "Label_Text"));
		Tap(Dialog(), "Button_Text_Center");
		// The id becomes linked to the player already on the device.
		Wait(() => ServerUser(Network.Manager.PlayerId).FacebookId == "fb-new");
	}

	// ---- trophies, quests, notices

	[Fact]
	public void TheTrophyListShowsTheBooksTrophiesByChapter()
	{
		Home();
		var modal = OpenBook(1);
		Tap(modal, "Modal/Button_Trophy");
		Wait(() => Open<TrophyModal>() != null);
		var trophies = Open<TrophyModal>();
		var chapter = trophies.GetComponentInChildren<TrophyChapterNumber>();
		// Book 1's trophies are grouped under chapter 1.
		Assert.Equal(string.Format(global::Home.SceneHome.GetLocalize("MODAL_CHAPTER_0307"), 1), Text(chapter, "Table/ChapterNumber"));
		var item = trophies.GetComponentsInChildren<TrophyItem>().Single();
		Assert.Equal("Arrival", item.TrophyMetaData.title);

		Tap(item, "Toggle");
		Assert.Equal("Arrival", Text(trophies, "Modal/Base_Trophy/Texture_Trophy/Label_Condition"));
		// The trophy is not earned, so the detail uses the grayed-out base.
		Assert.Equal("home_base_trophy_grayout", Child(trophies, "Modal/Base_Trophy").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void EnteringHomeListsTheOpenQuests()
	{
		// The quest list is left open, so its contents can be read.
		Home(null, false);
		Wait(() => Open<QuestModal>() != null);
		var texts = Open<QuestModal>().GetComponentsInChildren<QuestListItem>().Select(q => Text(q, "Label_Text")).ToArray();
		// Quests are listed in this order.
		Assert.Equal(new[] { "Read a chapter", "Use 2 keys", "Share the app", "Finish The Sample Book" }, texts);
		// The first quest's progress is formatted as 0 of 1.
		Assert.Equal(string.Format(global::Home.SceneHome.GetLocalize("MODAL_QUEST_CHAPTER"), 0, 1), Text(Open<QuestModal>().GetComponentsInChildren<QuestListItem>()[0], "Label_Progress"));
	}

	[Fact]
	public void AClearedQuestShowsItsRewardOnEnteringHome()
	{
		// Setting quest 1's progress to 1 completes it before login.
		Home(u => u.QuestProgress[1] = 1, false);
		Wait(() => Open<QuestCompleteModal>() != null);
		var modal = Open<QuestCompleteModal>();
		Assert.Equal("+1", Text(modal, "Modal/Label_GiveNumber"));
		Assert.Equal("common_icon_paths", Child(modal, "Modal/Label_GiveNumber/Icon_Reward").GetComponent<UISprite>().spriteName);
		// Keys rise from the login's 5 to 6 by the time Home is reached, before the reward modal
		// is closed.
		Assert.Equal(6, ServerUser(user.Id).Count((int)Network.ItemId.Key));

		Tap(modal, "Screen_cover_anime/Screen_cover");
		Wait(() => Open<QuestModal>() != null);
		// After its reward is shown, the completed quest no longer appears in the list.
		Assert.DoesNotContain("Read a chapter", Open<QuestModal>().GetComponentsInChildren<QuestListItem>().Select(q => Text(q, "Label_Text")));
	}

	[Fact]
	public void TheSurveyOpensItsPage()
	{
		Home();
		var modal = ModalManager.GetSurveyModal();
		// SetupEnquete waits for IsReady; the survey entry comes from the home data cache filled
		// at login.
		Wait(() => modal.IsReady());
		modal.SetupEnquete(Network.InGamePollingManager.HomeDataChache.book_list.enquete[0]);
		StartIn(modal);
		Assert.Contains("Reader survey", Text(modal, "Modal/Label_Title"));
		Tap(modal, "Modal/Button_Survey");
		// Engine.LastOpenedUrl records the URL the game asked to open.
		Assert.Equal("https://example.invalid/survey", Engine.LastOpenedUrl);
	}

	[Fact]
	public void TheOfficialNoticeLinksTheSnsAccountsAndTheSite()
	{
		// Removing index 2 of the catalogue's SNS list before login leaves no account for that
		// button.
		lock (Server.State.Sync) Server.State.Catalogue.home.sns.RemoveAt(2);   // no Instagram account
		Home();
		var modal = ModalManager.GetOfficialNoticeModal();
		StartIn(modal);
		Assert.False(Active(modal, "Modal/Grid/Button_Instagram"));
		Tap(modal, "Modal/Grid/Button_Twitter");
		Assert.Equal("https://example.invalid/twitter", Engine.LastOpenedUrl);
		Tap(modal, "Modal/Grid/Button_OfficialSite");
		// The official-site button opens the server-configured home page URL.
		Assert.Equal(UrlConfigs.GetServerUrl(Network.ServerUrlType.HomePage), Engine.LastOpenedUrl);
	}

	[Fact]
	public void AnotherAppOpensItsStorePageAfterConfirming()
	{
		Home();
		var modal = ModalManager.GetDownloadApplicationModal();
		// Waits for IsReady before SetupOther, as the survey test does.
		Wait(() => modal.IsReady());
		modal.SetupOther(Network.InGamePollingManager.HomeDataChache.book_list.other[0]);
		StartIn(modal);
		Tap(modal, "Modal/Button_Download");
		Tap(Await(Dialog), "Button_Text_R");   // yes
		// Waits because the store URL opens after the yes tap rather than at once.
		Wait(() => Engine.LastOpenedUrl == "https://example.invalid/app");
	}

	[Fact]
	public void ItemCheckShowsFreeAndPaidHoldingsAndTheLawPages()
	{
		// Paid diamonds are set to 7 so the paid figure can be told apart from the free one.
		Home(u => { u.Item((int)Network.ItemId.Diamond).paid_count = 7; });
		var modal = ModalManager.GetItemCheckModal();
		StartIn(modal);
		Assert.Equal("5", Text(modal, "Modal/base_text_path/Label_Free/Label_PathsFreeNumber"));
		Assert.Equal("7", Text(modal, "Modal/base_text_diamond/Label_Pay/Label_PathsPayNumber"));
		Tap(modal, "Modal/Button_1");
		// Button_1 opens the payment-law URL from the server config.
		Assert.Equal(UrlConfigs.GetServerUrl(Network.ServerUrlType.PaymentLaw), Engine.LastOpenedUrl);
		Tap(modal, "Modal/Button_Close");
		Wait(() => UnityEngine.Object.FindObjectOfType<ItemCheckModal>() == null);
	}

	[Fact]
	public void TheFreeItemModalShowsWhatWasReceived()
	{
		Home();
		// No ModalManager getter is used here; the modal is built under ModalManager's transform
		// and given its Settings before StartIn.
		var modal = Player.Builder.Build(typeof(Common.Modal.GetFreeItemModal), "GetFree", ModalManager.Instance.transform, false).GetComponent<Common.Modal.GetFreeItemModal>();
		modal.Settings = new Common.Modal.GetFreeItemModal.Option(Network.ItemId.Diamond, 3);
		StartIn(modal);
		Assert.Equal("3", Text(modal, "Modal/Label_GiveNumber"));
		Assert.Equal("common_icon_diamond", Child(modal, "Modal/Label_GiveNumber/Icon_Reward").GetComponent<UISprite>().spriteName);
		Tap(modal, "Modal/Button_OK");
		// !modal turns true once Unity has destroyed the modal.
		Wait(() => !modal);
	}
}
