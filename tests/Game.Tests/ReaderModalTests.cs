using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The reader's own modals in the sample book: the choice tutorial a new player sees, and at the end of a book
// the diamonds it grants and the next book it recommends.
public class ReaderModalTests : ServerTest
{
	GameServer.User user;

	// a player set up on the server, logged in with the asset CDN set up as start-up does
	void LoginWith(Action<GameServer.User> setup)
	{
		lock (Server.State.Sync)
		{
			user = Server.State.CreateUser("auth-modal", "term-modal");
			user.GenreSelected = true;
			// The setup runs inside the server lock, so it may change the user freely.
			setup(user);
		}
		Login(user.AuthCode, user.TermId);
		SetUpAfterLogin();
	}

	static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(); }

	static void Tap(string path) { Engine.RunSeconds(1f); Player.Program.Execute("tap " + path); }

	// taps the screen until the condition holds
	static void Advance(Func<bool> until)
	{
		// At 0.3 seconds a step this allows about 300 taps before failing with the screen dump.
		for (float t = 0f; !until(); t += 0.3f)
		{
			Assert.True(t < 90f, "not reached\n" + Player.Program.Screen());
			Player.Program.Execute("tap SceneAdv/Main");
			// An SNS view is tapped on its own background as well as the main tap.
			if (Find<Adv.Sns.ViewController>() != null) Player.Program.Execute("tap SceneAdv/ui_root/viewSnsPrefab(Clone)/anime_scrollView/bg");
			Engine.RunSeconds(0.3f);
		}
	}

	[Fact]
	public void ANewPlayersFirstChoiceShowsTheTutorialPagesOnceAndTheServerRecordsIt()
	{
		LoginWith(u => { });
		StartChapter(1, 101);
		Advance(() => Shown("The story branches here. Tap the choice you like."));
		// The tutorial pages come before the choice buttons appear.
		Assert.False(Shown("Take the left road"));
		Tap("SceneAdv/Main");
		Assert.True(Engine.Run(() => Shown("A choice marked with diamonds costs them; once paid, it stays free."), 10f));
		Tap("SceneAdv/Main");

		Assert.True(Engine.Run(() => Shown("Take the left road"), 10f));
		lock (Server.State.Sync) Assert.Contains((int)Network.TutorialType.Select, user.Tutorials);
		// A fresh login must report the Select tutorial with status 1, so it is not shown again.
		Assert.Equal(1, Login(user.AuthCode, user.TermId).response_data.tutorial.Get(Network.TutorialType.Select).status);
	}

	// the last chapter of the first book, read up to the diamonds it grants
	void ReadTheLastChapterToItsDiamonds(Action atTheChoice)
	{
		// With 101 and 102 read and the Select tutorial done, chapter 103 starts with no tutorial
		// page.
		LoginWith(u => { u.ReadChapters.UnionWith(new[] { 101, 102 }); u.Tutorials.Add((int)Network.TutorialType.Select); });
		StartChapter(1, 103);
		Advance(() => Find<Adv.Select.Image.SelectItem>() != null);
		// Runs while the image choice is up, before anything is picked.
		atTheChoice();
		Tap("SceneAdv/ui_root/viewImageChoiceButtonPrefab(Clone)/ChoiceButton/2/Button_Anchor_1/listItemImagePrefab(Clone)/Toggle");
		Tap("SceneAdv/ui_root/viewImageChoiceButtonPrefab(Clone)/Button_Normal");
		Advance(() => Find<Adv.Select.Feeling.SelectItem>() != null);
		Tap("SceneAdv/ui_root/viewFeelingChoiceButtonPrefab(Clone)/2/Button_Anchor_1/listItemFeelingButtonPrefab(Clone)/Button");

		Advance(() => Find<Adv.Modal.GiveDiamond>() != null);
	}

	[Fact]
	public void TheLastChapterOfABookShowsItsDiamondsThenRecommendsTheNextBook()
	{
		ReadTheLastChapterToItsDiamonds(() => { });
		Assert.True(Shown("Thank you for reading The Sample Book, chapter 3!") && Shown("x3"));
		Tap("SceneAdv/ui_root/modalGiveDiamondPrefab(Clone)/Button_OK");
		Assert.True(Engine.Run(() => Find<Adv.Modal.EndChapter>() != null, 10f));
		Tap("SceneAdv/ui_root/modalEndChapterPrefab(Clone)/Button_Continue");

		Assert.True(Engine.Run(() => Shown("The Sample Book II, chapter 1"), 10f));
		Tap("SceneAdv/ui_root/modalNextRecommendPrefab(Clone)/Button_Next");
		Assert.True(Engine.Run(() => Shown("A new season."), 60f));
		// Next on the recommendation starts book 2's chapter 201 on the server as well.
		lock (Server.State.Sync) Assert.Contains(201, user.StartedChapters);
	}

	[Fact]
	public void DiamondsAtTheEndOfABookWithTheMetaDataCacheEmptyStillShowTheirModalsThenHome()
	{
		ReadTheLastChapterToItsDiamonds(Network.InGamePollingManager.ClearCache);   // the home and meta caches emptied, as SceneRoot empties them
		Assert.True(Engine.Run(() => Shown("x3"), 5f));
		Tap("SceneAdv/ui_root/modalGiveDiamondPrefab(Clone)/Button_OK");
		Assert.True(Engine.Run(() => Find<Adv.Modal.EndChapter>() != null, 10f));
		Tap("SceneAdv/ui_root/modalEndChapterPrefab(Clone)/Button_Continue");
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));
	}
}
