/*
 * Exercises the debug menu through the Player's text commands; each test registers the builders,
 * builds the menu and runs one engine update before reading anything. Items gathers the text of
 * every label under the menu grid. Tap asserts that the named item exists before sending a tap, so
 * a wrong name fails at that assertion and not later.
 */
using System.Linq;
using Player;
using Xunit;

// The debug menu (DebugMenu, DebugTimeInputItem)
public class DebugTests : ServerTest
{
	static string[] Items() { return Program.Find("DebugMenu/grid").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray(); }

	static void Tap(string item) { Assert.NotNull(Program.Find("DebugMenu/grid/" + item)); Program.Execute("tap DebugMenu/grid/" + item); }

	[Fact]
	public void TopMenuLeadsToEachSubmenuAndBack()
	{
		Builder.RegisterAll();
		Builder.BuildDebugMenu();
		UnityEngine.Engine.Update();
		// Each pair is a top-level item and a text that one label of its submenu ends with. After
		// Back, the top menu must list 時間 again, which shows the loop is back where it started.
		var submenus = new[] { ("シーン切り替え", "Test_Sound"), ("ユーザーデータ", "新規ユーザーにする"), ("接続サーバー", "Default"),
			("ログ", "クリア"), ("Crashlytics", "ThrowNonFatal"), ("時間", "現在時間に戻す"), ("章を指定再生", "チャプターIDを入力してください") };
		foreach (var (top, inside) in submenus)
		{
			Tap(top);
			Assert.Contains(Items(), text => text.EndsWith(inside));
			Tap("Back");
			Assert.Contains("時間", Items());
		}
	}

	[Fact]
	public void SubmittedTimeReachesGameTimer()
	{
		Builder.RegisterAll();
		Builder.BuildDebugMenu();
		UnityEngine.Engine.Update();
		Tap("時間");
		const string year = "DebugMenu/grid/debugTimeInputItemPrefab(Clone)/Input_Y";
		Program.Execute("type " + year + " 2032");
		Program.Execute("submit " + year);
		Assert.Equal(2032, GameTimer.Now.Year);
		Assert.Contains("label   " + year + "/Label : 2032", Program.Screen());

		Tap("決定");	// reboots: start-up logs in again, its server time leaves the submitted one
		const string genre = "SceneRoot/modalSelectGenrePrefab(Clone)";
		Assert.True(UnityEngine.Engine.Run(() => Program.Find(genre) != null, 120f));
		Assert.Equal(2032, GameTimer.Now.Year);
		Tap("時間");
		Tap("現在時間に戻す");
		// Waiting for the genre modal to go and then return makes sure the year is read only after
		// the second reboot's start-up has finished.
		Assert.True(UnityEngine.Engine.Run(() => Program.Find(genre) == null, 30f));
		Assert.True(UnityEngine.Engine.Run(() => Program.Find(genre) != null, 120f));
		Assert.Equal(System.DateTime.Now.Year, GameTimer.Now.Year);
	}

	[Fact]
	public void LogSubmenuShowsLoggedLines()
	{
		Builder.RegisterAll();
		Builder.BuildDebugMenu();
		UnityEngine.Engine.Update();
		UnityEngine.Debug.Log("a line for the log view");
		Tap("ログ");
		Tap("表示OFF→ON");
		UnityEngine.Debug.Log("a line after the tap");
		Assert.Contains("label   DebugMenu/DebugLog/Label : [FFFFFF]a line for the log view[-]", Program.Screen());
		Assert.Contains("[FFFFFF]a line after the tap[-]", Program.Screen());
	}
}
