/*
 * Checks Sound.Manager by finding AudioSources under Manager.Instance whose clip name equals the
 * sound id, and reading their playing, loop, volume and mute state after frames have run. The
 * constructor logs in and points the asset URL and version at the CDN from SystemGetUrl, then
 * downloads the manifest, because the clips are loaded from bundles. Settle runs frames so that
 * fades and one-shots can finish before an assertion.
 */
using System.Linq;
using Network.Api;
using Sound;
using UnityEngine;
using Xunit;

// Sound.Manager over the AudioSource stand-in, its clips from the stand-in CDN's sound bundles
public class SoundTests : ServerTest
{
	public SoundTests()
	{
		Login();
		var url = Send(new SystemGetUrl()).response_data;   // the CDN, as SceneRoot sets it
		Network.ServerConfig.SetAssetUrl(url.url.list.First(u => u.id == 2).url);
		Network.ServerConfig.SetVersion(url.cdn.version);
		Run(AssetBundles.Manager.DownloadManifest());
	}

	static AudioSource[] Sources(string clip)
	{
		// The true argument also returns sources on inactive children. Sources without a clip are
		// skipped.
		return Manager.Instance.GetComponentsInChildren<AudioSource>(true).Where(a => a.clip != null && a.clip.name == clip).ToArray();
	}

	static AudioSource Playing(string clip) { return Sources(clip).FirstOrDefault(a => a.isPlaying); }

	static void Settle(float seconds) { Engine.RunSeconds(seconds); }

	[Fact]
	public void BgmByIdPlaysItsBundleClipLooped()
	{
		Manager.PlayBGM(1);
		Settle(1f);

		var bgm = Playing("1");
		Assert.NotNull(bgm);
		Assert.True(bgm.loop);
		Assert.Equal(1f, bgm.volume);
	}

	[Theory]
	[InlineData(BgmFadeType.CutInOut)]
	[InlineData(BgmFadeType.FadeInOut)]
	[InlineData(BgmFadeType.CutIn)]
	public void FadeEndsWithTheNewBgmPlayingAndTheOldStopped(BgmFadeType fade)
	{
		Manager.PlayBGM(1);
		Settle(1f);
		Manager.PlayBGM(2, fade, 1f);
		Settle(2f);

		Assert.Null(Playing("1"));
		var bgm = Playing("2");
		Assert.NotNull(bgm);
		// The volume is compared to three decimal places, so a fade that ends just short of 1
		// still passes.
		Assert.Equal(1f, bgm.volume, 3);
	}

	[Fact]
	public void PauseResumeAndStopTheBgm()
	{
		Manager.PlayBGM(1);
		Settle(1f);

		Manager.PauseBGM(0.5f);
		Settle(1f);
		Assert.Null(Playing("1"));

		Manager.UnPauseBGM(0.5f);
		Settle(1f);
		Assert.Equal(1f, Playing("1").volume, 3);

		Manager.StopBGM(0.5f);
		Settle(1f);
		Assert.Null(Playing("1"));
	}

	[Fact]
	public void AStopStillFadingLeavesTheBgmThatReplacedItPlaying()
	{
		Manager.PlayBGM(1);
		Settle(1f);

		// The stop is still fading out when the cross-fade begins. The test expects BGM 2 to keep
		// playing after both have settled.
		Manager.StopBGM(0.5f);
		Manager.PlayBGM(2, BgmFadeType.CrossFade, 1f);
		Settle(2f);

		Assert.Null(Playing("1"));
		Assert.NotNull(Playing("2"));
	}

	[Fact]
	public void SeOneShotEndsAndLoopPlaysUntilStopped()
	{
		Manager.PlaySE(2);
		Manager.PlaySE(10, true);
		Settle(0.5f);
		Assert.NotNull(Playing("2"));
		Assert.True(Playing("10").loop);

		Settle(3f);
		// Once the one-shot has finished, no source holds clip "2" any longer, while the looped SE
		// 10 keeps playing.
		Assert.Empty(Sources("2"));
		Assert.NotNull(Playing("10"));

		Manager.StopSE(10);
		Settle(0.2f);
		Assert.Empty(Sources("10"));
	}

	[Fact]
	public void PresetSesAndTheModalSeHeldBackRightAfterATap()
	{
		Manager.PlayTapSE();
		Manager.PlayModalSE();
		Settle(0.3f);
		Assert.NotNull(Playing("1"));
		// The modal SE asked for right after a tap is held back. After a second of frames it plays
		// normally.
		Assert.Empty(Sources("3"));

		Settle(1f);
		Manager.PlayDecideSE();
		Settle(0.3f);
		Assert.NotNull(Playing("2"));

		Settle(1f);
		Manager.PlayModalSE();
		Settle(0.3f);
		Assert.NotNull(Playing("3"));
	}

	[Fact]
	public void SoundOffInUserDataMutesTheBgmAndNewSoundsUntilOnAgain()
	{
		Manager.PlayBGM(1);
		Settle(1f);

		UserData.IsSoundOn = false;
		Manager.PlaySE(10, true);
		Settle(0.5f);
		Assert.True(Playing("1").mute);
		Assert.True(Playing("10").mute);

		UserData.IsSoundOn = true;
		// No frames run between turning sound back on and this check, so unmuting has to take
		// effect at once.
		Assert.False(Playing("1").mute);
		Assert.False(Playing("10").mute);
	}
}
