/*
 * Checks that picking the other language in Settings restarts the game in that language. The test
 * seeds a user whose genre is already chosen, so the Player opens straight on Home. It taps
 * through to the yes/no dialog, confirms it and waits for SceneReboot. Then it reads the header
 * and footer labels back from the screen dump.
 */
using Player;
using UnityEngine;
using Xunit;

// Texts by language (LocalizeManager) through the Player, against the stand-in server and its CDN
public class LocalizeTests : ServerTest
{
	const string Home = "SceneHome/HomeMain/set/panel/";

	/// <summary>
	/// Matches a whole line of Program.Screen() in its "label   path : text" form; the trailing
	/// newline means a label that only starts with the text does not count.
	/// </summary>
	static bool Shows(string label, string text) { return Program.Screen().Contains("label   " + Home + label + " : " + text + "\n"); }

	[Fact]
	public void JapaneseChosenInSettingsShowsJapaneseHomeTexts()
	{
		// The same codes go into the server user and into SgpPlugin, so the Player logs in as this
		// user.
		lock (Server.State.Sync) Server.State.CreateUser(SgpPlugin.AuthCode = "auth-ja", SgpPlugin.TermId = "term-ja").GenreSelected = true;
		Program.Start();
		Assert.True(Engine.Run(() => Shows("Header/Anchor/Label_HeaderTitle", "Home"), 120f));

		Program.Execute("tap " + Home + "Footer/Anchor/Button_Setting");
		// Gives the settings screen a second to open before its language button is tapped.
		Engine.RunSeconds(1f);
		Program.Execute("tap SceneHome/SettingMain/set/anime/Button_Language");
		Assert.True(Engine.Run(() => Program.Find("SceneHome/Modal_YN(Clone)/Button_Text_Center") != null, 60f));
		Program.Execute("tap SceneHome/Modal_YN(Clone)/Button_Text_Center");
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneReboot", 60f));

		Assert.True(Engine.Run(() => Shows("Header/Anchor/Label_HeaderTitle", "ホーム"), 120f));
		Assert.True(Shows("Footer/Anchor/Button_Setting/Icon_Setting/Label_Setting", "設定"));
	}
}
