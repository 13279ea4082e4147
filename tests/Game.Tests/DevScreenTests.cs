using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

// The developer Test_* screens: IMGUI (OnGUI) buttons and uGUI buttons tapped through the Player
public class DevScreenTests : ServerTest
{
	static AudioSource Playing(string clip)
	{
		// Null when no source, active or not, is playing that clip.
		return Sound.Manager.Instance.GetComponentsInChildren<AudioSource>(true).FirstOrDefault(a => a.clip != null && a.clip.name == clip && a.isPlaying);
	}

	[Fact]
	public void SoundScreenCrossFadesThroughItsGuiButton()
	{
		UseAssetCdn();
		Builder.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Test_Sound");
		// Two seconds for the screen to load its clips from the CDN and start clip 1.
		Engine.RunSeconds(2f);
		Assert.Contains("gui     Test_Sound/CrossFade", Program.Screen());
		Assert.NotNull(Playing("1"));

		Program.Execute("tap Test_Sound/CrossFade");
		Engine.RunSeconds(0.5f);
		// Half a second into the fade, both volumes sit strictly between 0.1 and 0.9.
		Assert.InRange(Playing("1").volume, 0.1f, 0.9f);	// the old one fading out while the new one fades in
		Assert.InRange(Playing("2").volume, 0.1f, 0.9f);
		// At 1.5 seconds the fade is over: clip 1 has stopped and clip 2 is at full volume, to
		// three decimal places.
		Engine.RunSeconds(1f);
		Assert.Null(Playing("1"));
		Assert.Equal(1f, Playing("2").volume, 3);
	}

	[Fact]
	public void ApiScreenSendsThePickedApiAndLogsTheAnswer()
	{
		Login();
		var logs = new List<string>();
		// Registered before the scene loads, so no answer logged during the test is missed.
		Engine.LogMessage += (type, text) => logs.Add(text);
		Builder.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Test_Api");
		Engine.Update();
		Assert.Contains("list    Test_Api/Dropdown_Api : BookChoiceChoices, ", Program.Screen());	// in the order of the request classes in the assembly
		Program.Execute("tap Test_Api/Button_Call");	// the API shown first, before any pick
		Assert.True(Engine.Run(() => logs.Any(l => l.StartsWith("book/choiceChoices Refused {")), 30f));	// no such choice in its empty post

		// Typing into the dropdown picks the option by its name.
		Program.Execute("type Test_Api/Dropdown_Api SystemGetUrl");
		Assert.Contains(" : chosen SystemGetUrl", Program.Screen());
		Assert.Contains("label   Test_Api/Scroll View/Viewport/Content/PostItem(Clone)/Label : player_id", Program.Screen());
		Program.Execute("tap Test_Api/Button_Call");
		Assert.True(Engine.Run(() => logs.Any(l => l.StartsWith("system/getUrl None {\"api_status\":{\"api_status\":1}")), 30f));
	}

	[Fact]
	public void MessageScreenShowsTheNextMessageOnATap()
	{
		Builder.RegisterAll();
		UnityEngine.SceneManagement.SceneManager.LoadScene("Test_Message");
		// Five seconds for the message to be written out before the tap.
		Engine.RunSeconds(5f);
		const string message = "label   Test_Message/advMessagePrefab(Clone)/label_message : [FFFFFF]";
		Assert.Contains(message + "あいうえお　", Program.Screen());
		Program.Execute("tap Test_Message");
		Engine.RunSeconds(5f);
		Assert.Contains(message + "画像表示", Program.Screen());
	}
}
