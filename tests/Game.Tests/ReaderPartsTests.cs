/*
 * Drives the reader scene through the sample book's chapters against the server held in
 * Server.State. Each test creates a user under Server.State.Sync in LoginWith, starts a chapter
 * with StartChapter, then steps it with Read, Advance, Choose, PickImage and EnterName. These
 * helpers wait in game time with Engine.Run or Engine.RunSeconds and tap by sending OnClick
 * through UICamera.Notify. Results are checked on both sides: server values under the lock through
 * ServerUser(playerId), and client state through Adv.Main, DiaParam and the labels on screen.
 */
using System.Linq;
using Network.Api;
using UnityEngine;
using Xunit;

// The reader's parts (choices, name, SNS, modals) in the sample book's chapters, run by SceneAdv built by the
// Player's builders against the stand-in server.
public class ReaderPartsTests : ServerTest
{
	/// <summary>
	/// Set from the login response in LoginWith; ServerDiamonds and the ServerUser lookups depend
	/// on it, so LoginWith must run first.
	/// </summary>
	int playerId;

	// a player with this many diamonds, past the choice tutorial, logged in with the asset CDN set up as start-up does
	void LoginWith(int diamonds)
	{
		GameServer.User user;
		// The user's fields are set while Server.State.Sync is held, as every server-state access
		// in these tests does.
		lock (Server.State.Sync)
		{
			user = Server.State.CreateUser("auth-reader", "term-reader");
			user.GenreSelected = true;
			// Only the free count is set; ServerDiamonds adds the paid count, so the total seen is
			// diamonds plus whatever paid_count the new user starts with.
			user.Item((int)Network.ItemId.Diamond).free_count = diamonds;
			// Marking the Select tutorial as done lets choices appear without the tutorial pages
			// in between.
			user.Tutorials.Add((int)Network.TutorialType.Select);
		}
		// The user's own auth code and term id are used, so the player id from the response
		// matches the created user.
		playerId = Login(user.AuthCode, user.TermId).response_data.player.id;
		SetUpAfterLogin();
	}

	static T Find<T>() where T : Object { return Object.FindObjectsOfType<T>().FirstOrDefault(); }

	/// <summary>
	/// The OnClick goes straight to the object rather than through a screen position, so nothing
	/// drawn over it can catch the tap.
	/// </summary>
	static void Tap(GameObject go) { UICamera.Notify(go, "OnClick", null); }

	static void Read(string text)
	{
		// The helper waits up to 30 s for the line, then taps twice 0.2 s apart. It then waits
		// until the line is gone, so the next helper starts on the following line.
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
		// The choice's button is the label's nearest ancestor that has a UIButton.
		Transform t = Label(text).transform;
		while (t.GetComponent<UIButton>() == null) t = t.parent;
		Tap(t.gameObject);
	}

	/// <summary>
	/// Free and paid counts are summed under the lock. For example, LoginWith(10) followed by the
	/// 2-diamond choice gives 8.
	/// </summary>
	long ServerDiamonds() { lock (Server.State.Sync) { var balance = ServerUser(playerId).Item((int)Network.ItemId.Diamond); return balance.free_count + balance.paid_count; } }

	static Adv.Main Main() { return Find<Adv.Main>(); }

	// taps the screen past lines, directions and waits until the condition holds
	static void Advance(System.Func<bool> until, float maxSeconds = 90f)
	{
		// t counts game seconds, 0.3 per pass to match RunSeconds(0.3f), so the default of 90
		// allows about 300 passes. On timeout the assertion message carries the screen dump.
		for (float t = 0f; !until(); t += 0.3f)
		{
			Assert.True(t < maxSeconds, "not reached\n" + Player.Program.Screen());
			// Main() is null while a scene loads, so the tap is skipped then. When an SNS view is
			// up, its background also gets a tap, the same tap that brings on its next bubble.
			if (Main() != null) Tap(Main().gameObject);
			if (Find<Adv.Sns.ViewController>() != null) Tap(Find<Adv.Sns.ViewController>().transform.Find("anime_scrollView/bg").gameObject);
			Engine.RunSeconds(0.3f);
		}
	}

	// types the hero's name into the name input and confirms it, as the Player does
	static void EnterName(string name)
	{
		// The type command fills the input and the tap confirms it; the wait that follows requires
		// the name view to close within 10 s.
		Player.Program.Execute("type SceneAdv/ui_root/viewNameSettingPrefab(Clone)/Input " + name);
		Player.Program.Execute("tap SceneAdv/ui_root/viewNameSettingPrefab(Clone)/Button_OK");
		Assert.True(Engine.Run(() => Find<Adv.NameSetting>() == null, 10f));
	}

	// an image (or custom character) choice: its toggle, then the decide button
	static void PickImage(System.Func<Adv.Select.Image.SelectItem, bool> which)
	{
		// The helper waits until an item matching the predicate exists, then taps that item's
		// Toggle and afterwards the view's Button_Normal to decide.
		Assert.True(Engine.Run(() => Object.FindObjectsOfType<Adv.Select.Image.SelectItem>().Any(which), 30f), "no image choice");
		Engine.RunSeconds(1f);
		var item = Object.FindObjectsOfType<Adv.Select.Image.SelectItem>().First(which);
		Tap(item.transform.Find("Toggle").gameObject);
		Engine.RunSeconds(0.5f);
		Tap(Find<Adv.Select.Image.SelectView>().transform.Find("Button_Normal").gameObject);
	}

	[Fact]
	public void APaidChoiceWithEnoughDiamondsSpendsThemOnTheServerAndFollowsItsBranch()
	{
		LoginWith(10);
		StartChapter(1, 101);
		Read("Alice arrives in town.");
		Assert.True(Engine.Run(() => Shown("This is chapter 1."), 30f));   // stays up under the choice

		Assert.True(Engine.Run(() => Shown("Take the right road"), 30f));
		// The price label is a sibling of the choice's label and shows the cost, 2; spending it
		// takes 10 down to 8 on the server and in DiaParam.TotalDia.
		var price = Label("Take the right road").transform.parent.Find("Label_DiamondNumber").GetComponent<UILabel>();
		Assert.True(price.gameObject.activeInHierarchy);
		Assert.Equal("2", price.text);
		Choose("Take the right road");

		Read("You chose: Take the right road.");
		Assert.Equal(8, ServerDiamonds());
		Assert.Equal(8, DiaParam.TotalDia);
	}

	[Fact]
	public void APaidChoiceWithTooFewDiamondsOpensBuyDiamondWhoseUnpaidPurchaseLeavesTheChoiceClosed()
	{
		// With one diamond, one short of the 2 the right road costs, choosing it opens the buy
		// modal instead of the branch.
		LoginWith(1);
		StartChapter(1, 101);
		Read("Alice arrives in town.");
		Assert.True(Engine.Run(() => Shown("This is chapter 1."), 30f));   // stays up under the choice

		Choose("Take the right road");
		Assert.True(Engine.Run(() => Find<Adv.Modal.BuyDiamond>() != null, 10f));
		// The shop item is tapped but no purchase completes, so the modal stays up, no branch is
		// shown and the server still holds 1.
		Tap(Find<Adv.Modal.BuyDiamond>().transform.Find("Button_ShopItem").gameObject);
		Engine.RunSeconds(2f);

		Assert.NotNull(Find<Adv.Modal.BuyDiamond>());
		Assert.False(Shown("You chose"));
		Assert.Equal(1, ServerDiamonds());

		// Cancelling closes the modal and leaves the choices up, so the free left road can still
		// be taken.
		Tap(Find<Adv.Modal.BuyDiamond>().transform.Find("Button_Cancel").gameObject);
		Assert.True(Engine.Run(() => Find<Adv.Modal.BuyDiamond>() == null, 10f));
		Choose("Take the left road");
		Read("You chose: Take the left road.");
	}
	[Fact]
	public void ATimedChoiceLockedByItsParameterRunsOutAndTakesTheTimeoutChoicesBranch()
	{
		LoginWith(0);
		StartChapter(1, 102);
		Advance(() => Find<Adv.NameSetting>() != null);
		EnterName("Kate");
		Advance(() => Shown("Keep it closed"));

		Choose("Open it");   // courage 1 < 3: locked
		Engine.RunSeconds(1f);
		Assert.False(Shown("You chose"));
		// The timer takes the timeout choice's branch within 15 s.
		Assert.True(Engine.Run(() => Shown("You chose: Keep it closed."), 15f));   // the timeout choice's label
	}

	[Fact]
	public void ATimedChoiceWhoseParameterIsHighEnoughIsTakenWhenTapped()
	{
		LoginWith(0);
		// Parameter 1 of book 1 is set to 5 on the server before the chapter starts, enough to
		// unlock the choice that the locked test could not take.
		lock (Server.State.Sync) ServerUser(playerId).BookParameters[1] = new System.Collections.Generic.Dictionary<int, int> { { 1, 5 } };
		StartChapter(1, 102);
		Advance(() => Find<Adv.NameSetting>() != null);
		EnterName("Kate");
		Advance(() => Shown("Keep it closed"));

		Choose("Open it");
		Read("You chose: Open it.");
	}

	[Fact]
	public void ACustomCharacterAndNameSetInOneChapterAppearInTheNextChaptersText()
	{
		LoginWith(5);
		StartChapter(1, 102);
		Advance(() => Find<Adv.NameSetting>() != null);
		EnterName("Kate");
		Read("Your name is Kate.");
		// Each of the four prompts gets the item whose Index is 1; afterwards custom character C1
		// reads 2 for its base, hair and outfit.
		foreach (var text in new[] { "Choose your look", "Choose a hairstyle", "Choose an outfit", "Change something?" })
		{
			Advance(() => Shown(text));
			PickImage(i => i.Index == 1);
		}
		Advance(() => Find<Adv.Modal.EndChapter>() != null);
		// The name reaches the server's book values for book 1 before Continue is tapped.
		lock (Server.State.Sync) Assert.Contains("Kate", ServerUser(playerId).BookValues[1]["name"]);

		Tap(Find<Adv.Modal.EndChapter>().transform.Find("Button_Continue").gameObject);
		Advance(() => Shown("I am ready."));
		Assert.True(Shown("Kate"));
		var custom = Main().bookDataManager.CustomCharaData.Get("C1");
		Assert.Equal(new[] { 2, 2, 2 }, new[] { custom.BaseId, custom.HairId, custom.OutfitId });
		Assert.True(Main().charaFrames.ContainsKey("C1"));
	}

	[Fact]
	public void ImageAndEmotionChoicesFollowTheChosenBranch()
	{
		LoginWith(5);
		StartChapter(1, 103);
		Advance(() => Shown("Where to?"));

		// The image choice is picked by its command text, not by its position.
		PickImage(i => i.Data.cmd.Text == "Leave");
		Read("You chose: Leave.");
		Assert.True(Engine.Run(() => Object.FindObjectsOfType<Adv.Select.Feeling.SelectItem>().Any(), 30f));
		Engine.RunSeconds(1f);
		var sad = Object.FindObjectsOfType<Adv.Select.Feeling.SelectItem>().First(i => i.Data.cmd.Emotion == Adv.SelectEmotion.Sad);
		Tap(sad.transform.Find("Button").gameObject);
		// The sad emotion's branch sets love to -1; the test waits because the value changes only
		// after the branch runs.
		Assert.True(Engine.Run(() => Main().bookDataManager.GetParameter("love") == -1, 30f));
	}

	[Fact]
	public void AnImageChoiceWhoseDecideButtonHasNoClickTweenStillFollowsItsBranch()
	{
		LoginWith(5);
		StartChapter(1, 103);
		Advance(() => Shown("Where to?"));
		// With the click tween removed, the decide button must still lead to the branch.
		Find<Adv.Select.Image.SelectView>().buttonNormal.tweenClicked = null;   // a decide button made without the click tween

		PickImage(i => i.Data.cmd.Text == "Leave");
		Read("You chose: Leave.");
	}

	[Fact]
	public void AnSnsSceneShowsItsBubblesAndReplaysThemAfterQuittingAndStartingAgain()
	{
		LoginWith(5);
		StartChapter(1, 103);
		Read("The ball.");
		Assert.True(Engine.Run(() => Shown("Are you coming tonight?"), 30f));
		var bg = Find<Adv.Sns.ViewController>().transform.Find("anime_scrollView/bg").gameObject;
		// Up to 20 taps, half a second apart, until the reply bubble appears.
		for (int n = 0; n < 20 && !Shown("Of course!"); n++) { Tap(bg); Engine.RunSeconds(0.5f); }
		Assert.True(Shown("Of course!"));

		Tap(Player.Program.Find("SceneAdv/ui_root/screenAdvPrefab(Clone)/Button_Quit"));
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));
		StartChapter(1, 103);
		// After quitting and starting again, both bubbles come back but the line before them does
		// not, so reading resumes at the SNS scene.
		Assert.True(Engine.Run(() => Shown("Are you coming tonight?") && Shown("Of course!"), 30f));
		Assert.False(Shown("The ball."));
	}

	[Fact]
	public void SnsPicturesAndImageChoicePicturesShow()
	{
		LoginWith(5);
		StartChapter(1, 103);
		// Screen() lists each object as path : sprite or text, so pictures are checked by their
		// sprite names.
		Advance(() => Player.Program.Screen().Contains("/stamp : sns_stamp_00001"));
		var screen = Player.Program.Screen();
		Assert.Contains("anime_scrollView/bg : sns_bg_00001", screen);
		Assert.Contains("/icon : sns_profile_00002", screen);
		Assert.Contains("/photo : sns_photo_00001", screen);

		Advance(() => Shown("Where to?"));
		// The second choice picture may load later, so it gets up to 10 s; the first is checked
		// after that.
		Assert.True(Engine.Run(() => Player.Program.Screen().Contains("/object : sel_image_00002"), 10f));
		Assert.Contains("/object : sel_image_00001", Player.Program.Screen());
	}

	[Fact]
	public void DirectionsShowTheirEffectsUntilTheyEnd()
	{
		LoginWith(5);
		StartChapter(1, 102);
		// The waits come in script order: the background shake, then the transition, then the name
		// view. By the time the name view is up, all three direction objects have gone.
		Advance(() => Find<Adv.Direction.Object.ShakeBg>() != null);
		Advance(() => Find<Adv.Direction.Object.Transition>() != null);
		Advance(() => Find<Adv.NameSetting>() != null);
		Assert.Null(Find<Adv.Direction.Object.ShakeBg>());
		Assert.Null(Find<Adv.Direction.Object.ShakeCharacter>());
		Assert.Null(Find<Adv.Direction.Object.Transition>());
	}
}
