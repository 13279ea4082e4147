using System.Linq;
using Network.Api;
using UnityEngine;
using Xunit;

// The reader: a chapter of the sample book run through SceneAdv (built by the Player's builders) against the
// stand-in server, then the rules the commands rest on.
public class ReaderTests : ServerTest
{
	int playerId;

	void Setup()
	{
		// Login and start-up run only once per test instance, so a second StartScript in the same
		// test reuses the player; a player id of 0 would log in again.
		if (playerId != 0) return;
		playerId = Login().response_data.player.id;
		SetUpAfterLogin();
	}

	// a script of "commandName|jumpId|arg0|arg1|..." lines (ids 1..n) given to SceneAdv the way the debug screen does
	void StartScript(params string[] lines)
	{
		Setup();
		var json = string.Join(",", lines.Select((line, i) =>
		{
			var fields = line.Split('|');
			// Every command carries exactly seven args: missing ones are padded with "" and extra
			// ones are cut, e.g. "Pcourage|5|false" gives ["Pcourage","5","false","","","",""].
			var args = fields.Skip(2).Concat(Enumerable.Repeat("", 7)).Take(7).Select(a => "\"" + a + "\"");
			// Ids are the 1-based line positions, so a jumpId names a line of the script; an empty
			// jumpId becomes 0. Fields go into the JSON unescaped, so they must not hold quotes or
			// backslashes.
			return "{\"id\":" + (i + 1) + ",\"commandName\":\"" + fields[0] + "\",\"jumpId\":" + (fields[1] == "" ? "0" : fields[1]) + ",\"args\":[" + string.Join(",", args) + "]}";
		}));
		var script = ScriptableObject.CreateInstance<Adv.ScriptData>();
		JsonUtility.FromJsonOverwrite("{\"commands\":[" + json + "]}", script);
		script.name = "1_900";
		SceneAdv.Option.bookId = 1;
		SceneAdv.Option.chapterId = 0;
		SceneAdv.Option.Script = script;
		SceneManager.LoadAsync(SceneId.SceneAdv);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneAdv" && !SceneManager.IsLoading, 60f));
	}

	static Adv.Main Main() { return Object.FindObjectsOfType<Adv.Main>().FirstOrDefault(); }

	// waits for a line of text, then taps the screen past it
	static void Read(string text)
	{
		Assert.True(Engine.Run(() => Shown(text), 30f), "not shown: " + text + "\n" + Player.Program.Screen());
		// The pause lets the line start typing, so the first tap completes it rather than skipping
		// ahead.
		Engine.RunSeconds(0.5f);
		UICamera.Notify(Main().gameObject, "OnClick", null);   // finishes the typing
		Engine.RunSeconds(0.2f);
		UICamera.Notify(Main().gameObject, "OnClick", null);   // next line
		Assert.True(Engine.Run(() => !Shown(text), 30f), "still shown: " + text);
	}

	// taps past the choice tutorial a new player sees, then the choice
	static void Choose(string text)
	{
		// Taps while a tutorial is up and the choice is not yet shown; the loop ends once the
		// choice shows or nothing appears for 30 s.
		while (Engine.Run(() => Shown(text) || Object.FindObjectsOfType<Adv.Modal.Tutorial>().Any(), 30f) && !Shown(text))
		{
			Engine.RunSeconds(1f);
			UICamera.Notify(Main().gameObject, "OnClick", null);
		}
		Assert.True(Engine.Run(() => Shown(text), 30f), "no choice: " + text);
		Engine.RunSeconds(1f);
		Transform t = Label(text).transform;
		while (t.GetComponent<UIButton>() == null) t = t.parent;
		UICamera.Notify(t.gameObject, "OnClick", null);
	}

	[Fact]
	public void AChapterRunsToItsEndAndTheServerGetsTheParameters()
	{
		Setup();
		StartChapter(1, 101);

		Read("Alice arrives in town.");
		Assert.True(Engine.Run(() => Shown("This is chapter 1."), 30f));   // stays under the choices
		Choose("Take the left road");
		Read("You chose: Take the left road.");
		Assert.True(Engine.Run(() => Shown("Courage+1") && Shown("Arrival"), 10f));   // the parameter and trophy balloons
		Engine.RunSeconds(1f);
		Assert.True(Shown("Courage+1") && Shown("Arrival"));   // stay up for their tween
		Read("End of chapter 1.");

		Adv.Modal.EndChapter end = null;
		Assert.True(Engine.Run(() => (end = Object.FindObjectsOfType<Adv.Modal.EndChapter>().FirstOrDefault()) != null, 30f));
		var user = ServerUser(playerId);
		Assert.Contains(101, user.ReadChapters);
		Assert.Equal(1, user.BookParameters[1][1]);   // courage +1 from the left road

		// Continue: the next chapter is opened, started and read
		UICamera.Notify(end.transform.Find("Button_Continue").gameObject, "OnClick", null);
		Assert.True(Engine.Run(() => Shown("A letter arrives."), 60f));
		Assert.Contains(102, ServerUser(playerId).StartedChapters);
	}

	[Fact]
	public void ConditionsArithmeticAndJumpsFollowTheScript()
	{
		StartScript(
			"set_parameter||Pcourage|5|false",
			"set_parameter||Pcourage|+3|false",
			"set_parameter||Pcourage|-2|false",        // 6
			"set_parameter_global||GPfame|+2|false",
			"flag_on||Fseen",
			"if|8|Pcourage|1|6",                        // == 6: on, else skipped
			"message||0|same",
			"else|10",
			"message||0|different",
			"endif|",
			"if|13|GPfame|3|2",                         // 2 < 2: off, jumps to its endif
			"message||0|fame is low",
			"endif|",
			"if|16|Fseen",                              // flag set (non-zero)
			"jump||end",
			"message||0|skipped",
			"label||end",
			"message||0|done");

		// Only these two lines are read; any other message showing first would keep "done" from
		// appearing and time out.
		Read("same");
		Read("done");
		Assert.Equal(6, Main().bookDataManager.GetParameter("courage"));
		// flag_on stores 1, and both parameters and flags are read back without their P or F
		// prefix.
		Assert.Equal(1, Main().bookDataManager.GetParameter("seen"));
		// The GP parameter lives in the global manager, not the book one.
		Assert.Equal(2, Main().globalDataManager.GetParameter("fame"));
	}

	[Fact]
	public void QuittingMidChapterResumesAtTheSavedLine()
	{
		Setup();
		StartChapter(1, 101);
		Read("Alice arrives in town.");
		Assert.True(Engine.Run(() => Shown("This is chapter 1."), 30f));

		UICamera.Notify(Player.Program.Find("SceneAdv/ui_root/screenAdvPrefab(Clone)/Button_Quit"), "OnClick", null);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));

		StartChapter(1, 101);
		// Waits for either line, so a resume at the wrong place fails on the next assert instead
		// of timing out.
		Assert.True(Engine.Run(() => Shown("This is chapter 1.") || Shown("Alice arrives in town."), 30f));
		Assert.False(Shown("Alice arrives in town."));
		Choose("Take the left road");
		Read("You chose: Take the left road.");
	}

	[Fact]
	public void ACharacterAtTheCentreStandsInTheMiddleOfTheScreen()
	{
		StartScript(
			"chara_pos||1|3",                           // Center, on a background without left or right places
			"text||1|0|Alice|I stand in the middle.|true|0");

		Assert.True(Engine.Run(() => Shown("I stand in the middle."), 30f));
		Assert.Equal(0f, Main().charaFrames["1"].transform.localPosition.x);
	}

	[Fact]
	public void NamesAreReplacedAndTheKeptRangesFollowTheOutput()
	{
		var names = new Adv.Data.Book.Name();
		names.GetOrCreate("#P").Name = "Katherine";
		var ranges = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, int>>();

		// Each range is (start, end) in the output: "Katherine" is 9 long, so 0..9, and the second
		// begins after "Katherine and " at 14 and ends at 23.
		Assert.Equal("Katherine and Katherine", names.ReplaceAll("#P and #P", ranges));
		Assert.Equal(new[] { 0, 14 }, ranges.Select(r => r.Key));
		Assert.Equal(new[] { 9, 23 }, ranges.Select(r => r.Value));
	}
}
