using System;
using System.Collections;
using System.Linq;
using Network.Api;
using UnityEngine;

// A test with the stand-in server in-process on a free port, the client pointed at it by its setting.
public abstract class ServerTest : GameTest
{
	/// <summary>
	/// Port 0 takes a free port; BaseUrl is read after Start.
	/// </summary>
	protected readonly GameServer.Server Server = new GameServer.Server(0);

	protected ServerTest()
	{
		Server.Start();
		// The variable must be set before SetDefaultApiUrl reads it, and Reset then drops the
		// manager's state from earlier tests.
		Environment.SetEnvironmentVariable("BOK_SERVER_URL", Server.BaseUrl);
		Network.ServerConfig.SetDefaultApiUrl(Network.ServerConfig.ServerKind.Default);
		Network.Manager.Reset();
	}

	public override void Dispose()
	{
		// The game is torn down before its server, and the variable is cleared so it does not
		// carry into the next test.
		base.Dispose();
		Server.Dispose();
		Environment.SetEnvironmentVariable("BOK_SERVER_URL", null);
	}

	// sends through Network.Manager and runs frames until OnFinish
	protected static T Send<T>(T api) where T : Base
	{
		api.Send();
		// Runs frames for up to 60 s.
		Engine.Run(() => api.IsFinished, 60f);
		return api;
	}

	// runs one of the game's coroutines to its end
	protected static void Run(IEnumerator routine)
	{
		bool done = false;
		// Wrap yields the routine as a nested coroutine, so done is set only after the routine has
		// run to its end.
		Network.Manager.StartCoroutineByInstance(Wrap(routine, () => done = true));
		Engine.Run(() => done, 120f);
	}

	static IEnumerator Wrap(IEnumerator routine, Action done) { yield return routine; done(); }

	// a device: connectPf then login, as start-up does
	protected static UserLogin Login(string authCode = "", string termId = "")
	{
		Send(new SystemGetUrl());
		var pf = new UserConnectPf();
		pf.post_data.auth_code = authCode;
		pf.post_data.term_id = termId;
		pf.post_data.platform_id = 2;
		Send(pf);
		var login = new UserLogin();
		// Login uses the codes the server returned, so empty codes on connectPf give a new device.
		login.post_data.auth_code = pf.response_data.pf_user.auth_code;
		login.post_data.term_id = pf.response_data.pf_user.term_id;
		login.post_data.platform_id = 2;
		return Send(login);
	}

	// the asset CDN, as start-up's getUrl and manifest steps set it
	protected static void UseAssetCdn()
	{
		var url = Send(new SystemGetUrl()).response_data;
		// First throws if the list has no entry with id 2.
		Network.ServerConfig.SetAssetUrl(url.url.list.First(u => u.id == 2).url);
		Network.ServerConfig.SetVersion(url.cdn.version);
		// The manifest is fetched from the asset URL and version, so both are set first.
		Run(AssetBundles.Manager.DownloadManifest());
	}

	// the rest of start-up for a logged-in player: the asset CDN, the home and meta data; then the Player's scenes and prefabs
	protected static void SetUpAfterLogin()
	{
		UseAssetCdn();
		Run(Network.InGamePollingManager.RequestInfoGetHomeData(true));
		Run(Network.InGamePollingManager.RequestInfoGetMetaData(true));
		Player.Builder.RegisterAll();
	}

	// as ChapterStartModal does: book/openChapter + book/startChapter, then SceneAdv as SceneHome.ToAdvScene loads it
	protected static void StartChapter(int bookId, int chapterId)
	{
		Send(new BookOpenChapter { post_data = { chapter_id = chapterId } });
		Send(new BookStartChapter { post_data = { chapter_id = chapterId } });
		// The meta cache is filled by RequestInfoGetMetaData, so SetUpAfterLogin must have run
		// before this.
		var meta = Network.InGamePollingManager.BookMetaChache.GetChapter(chapterId);
		SceneAdv.Option.bookId = bookId;
		SceneAdv.Option.chapterId = chapterId;
		SceneAdv.Option.ChapterVersion = meta.chapter_version;
		SceneAdv.Option.NextScene = SceneId.SceneHome;
		SceneAdv.Option.chapterCode = meta.code;
		SceneManager.LoadAsync(SceneId.SceneAdv);
		Xunit.Assert.True(Engine.Run(() => Engine.CurrentScene == "SceneAdv" && !SceneManager.IsLoading, 60f));
	}

	/// <summary>
	/// The server state is read under its lock.
	/// </summary>
	protected GameServer.User ServerUser(int id) { lock (Server.State.Sync) return Server.State.GetUser(id); }
}
