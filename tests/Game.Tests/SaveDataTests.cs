/*
 * Checks the Crypt helpers and three local stores. UserData is saved encrypted to a file whose
 * folder and file names are MD5 hashes of the player id and "settings_data".
 * Home.SaveData.Book.Manager keeps chapter versions and the prev warning through Save and Load.
 * Adv.Data.Book.Manager keeps a per-book file through Save, Load and DeleteFile. Several tests
 * rely on Load returning false and keeping the defaults when a file is missing or unreadable. The
 * last test plays a first session up to the settings screen and reads what a fresh UserData loads.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// Crypt and the local save files (UserData, Home save data, Adv save data)
public class SaveDataTests : ServerTest
{
	[Fact]
	public void TripleDesRoundTripsWithTheProjectKey()
	{
		// Encrypt returns bytes; the cipher must not read back as the plain JSON, and Decrypt with
		// the same key must restore it.
		var cipher = Crypt.TripleDES.Encrypt("YOUR_TDES_KEY", "{\"_language\":1}");
		Assert.NotEqual("{\"_language\":1}", Encoding.UTF8.GetString(cipher));
		Assert.Equal("{\"_language\":1}", Encoding.UTF8.GetString(Crypt.TripleDES.Decrypt("YOUR_TDES_KEY", cipher)));
		// This is the well-known MD5 digest of "hello", as 32 lowercase hex characters.
		Assert.Equal("5d41402abc4b2a76b9719d911017c592", Crypt.MD5.Hash("hello"));
	}

	[Fact]
	public void UserDataIsSavedEncryptedAndLoadedBack()
	{
		var data = new UserData();
		data._language = 2;
		data._bSoundOn = false;
		data._lastSnsTime = 1234;
		data.Save();

		// The expected location: a folder named by the hash of the player id, holding a file named
		// by the hash of "settings_data".
		var file = Path.Combine(UnityEngine.Application.persistentDataPath, Crypt.MD5.Hash(Network.Manager.PlayerId.ToString()), Crypt.MD5.Hash("settings_data"));
		Assert.True(File.Exists(file));
		// A field name absent from the raw bytes shows the file is not stored as plain JSON.
		Assert.DoesNotContain("_lastSnsTime", Encoding.UTF8.GetString(File.ReadAllBytes(file)));

		var loaded = new UserData();
		Assert.True(loaded.Load());
		Assert.Equal(2, loaded._language);
		Assert.False(loaded._bSoundOn);
		Assert.Equal(1234, loaded._lastSnsTime);
	}

	[Fact]
	public void MissingOrDamagedFileKeepsTheDefaults()
	{
		var data = new UserData();
		Assert.False(data.Load());
		Assert.True(data._bSoundOn);

		data.Save();
		var file = Path.Combine(UnityEngine.Application.persistentDataPath, Crypt.MD5.Hash(Network.Manager.PlayerId.ToString()), Crypt.MD5.Hash("settings_data"));
		// Nine arbitrary bytes replace the file; Load must report false and keep the default
		// rather than throw.
		File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
		var damaged = new UserData();
		Assert.False(damaged.Load());
		Assert.True(damaged._bSoundOn);
	}

	[Fact]
	public void HomeBookSaveKeepsChapterVersions()
	{
		// A version never set already counts as a match.
		Assert.True(Home.SaveData.Book.Manager.IsMatchVersion(7, 70, 3));
		Home.SaveData.Book.Manager.SetChapterVersion(7, 70, 3);
		Home.SaveData.Book.Manager.SetOpenPrevWarning(7, true);
		Home.SaveData.Book.Manager.Save();
		// Version 9 is set after Save; Load restores the saved 3, so 3 matches and 4 does not,
		// while chapter 71, never set, still matches.
		Home.SaveData.Book.Manager.SetChapterVersion(7, 70, 9);
		Home.SaveData.Book.Manager.Load();

		Assert.True(Home.SaveData.Book.Manager.IsMatchVersion(7, 70, 3));
		Assert.False(Home.SaveData.Book.Manager.IsMatchVersion(7, 70, 4));
		Assert.True(Home.SaveData.Book.Manager.IsMatchVersion(7, 71, 4));
		Assert.True(Home.SaveData.Book.Manager.GetOpenPrevWarning(7));
	}

	[Fact]
	public void AdvBookDataSavesWhatWasCachedAndDeletes()
	{
		var manager = new Adv.Data.Book.Manager();
		Assert.False(manager.Load(5));
		manager.Overwrite(new[] { new Network.Api.BookStartChapter.BookParamerer { id = 1, code = "love", name = "Love", value = 3 } }, null);
		manager.Save();

		var again = new Adv.Data.Book.Manager();
		Assert.True(again.Load(5));
		Assert.Equal(3, again.GetParameter("love"));

		// After DeleteFile, a new manager finds nothing to load for book 5.
		again.DeleteFile(5);
		Assert.False(new Adv.Data.Book.Manager().Load(5));
	}

	[Fact]
	public void SoundSetInANewPlayersFirstSessionIsLoadedAtTheNextStart()
	{
		const string genre = "SceneRoot/modalSelectGenrePrefab(Clone)/Button_Genre_01";
		Player.Program.Start();
		Assert.True(Engine.Run(() => Player.Program.Find(genre) != null, 120f));
		Player.Program.Execute("tap " + genre);
		Player.Program.Execute("tap " + genre);
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneAdv" && !SceneManager.IsLoading, 120f));
		Engine.RunSeconds(2f);
		Player.Program.Execute("tap SceneAdv/ui_root/screenAdvPrefab(Clone)/Button_Quit");
		Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneHome" && !SceneManager.IsLoading, 60f));
		Player.Program.Execute("tap SceneHome/HomeMain/set/panel/Footer/Anchor/Button_Setting");
		Assert.True(Engine.Run(() => Player.Program.Find("SceneHome/SettingMain/set/anime/Button_Audio") != null, 60f));
		// The setting is read before the tap, so the fresh load must hold the flipped value, which
		// shows the tap wrote the file.
		bool sound = UserData.IsSoundOn;
		Player.Program.Execute("tap SceneHome/SettingMain/set/anime/Button_Audio");

		var next = new UserData();   // what the next start loads
		Assert.True(next.Load());
		Assert.Equal(!sound, next._bSoundOn);
	}
}
