using System;
using System.Linq;
using System.Reflection;
using Player;
using Xunit;

// The debug menu (DebugMenu, DebugTimeInputItem)
public class DebugTests : GameTest
{
	static string[] Items() { return Program.Find("DebugMenu/grid").GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray(); }

	static void Tap(string item) { Assert.NotNull(Program.Find("DebugMenu/grid/" + item)); Program.Execute("tap DebugMenu/grid/" + item); }

	[Fact]
	public void TopMenuLeadsToEachSubmenuAndBack()
	{
		Builder.RegisterAll();
		Builder.BuildDebugMenu();
		UnityEngine.Engine.Update();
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
		var inputs = Program.Find("DebugMenu/grid").GetComponentsInChildren<UIInput>();
		var values = new[] { "2030", "1", "2", "3", "4", "5" };
		for (int i = 0; i < inputs.Length; i++) inputs[i].label.text = values[i];
		inputs[0].Submit();
		var set = (DateTime)typeof(GameTimer).GetField("currentTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameTimer.Instance);
		Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), set);
	}
}
