/*
 * Plays background music and sound effects through static wrappers on a singleton. Each sound is a
 * child GameObject that carries a SoundObject. BGM requests run in one tracked coroutine,
 * coPlayBgm, so a new PlayBGM cancels one still loading or fading. Clips come from defaultClips by
 * id, or else from an asset bundle through LoadAudioClip. Looping SEs are kept in loopSes so they
 * can be stopped and muted, and one-shot SEs destroy themselves when they end. buttonSeTimes
 * counts time since certain button SEs so that PlayModalSE stays quiet within half a second of
 * them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;

namespace Sound
{
	[RequireComponent(typeof(AudioListener))]
	public class Manager : BehaviourSingleton<Manager>
	{
		public enum SEType
		{
			SYSTEM_AND_BACK = 5,
		}

		public AudioClip[] defaultClips;
		
		/// <summary>
		/// Only looping SEs are listed here. One-shot SEs are not tracked, so a later IsMute change
		/// does not reach them.
		/// </summary>
		private List<SoundObject> loopSes = new List<SoundObject>();
		
		private Coroutine coPlayBgm;

		private SoundObject currentBgm;
		
		private bool bMute;

		public static bool IsMute
		{
			get { return Instance.bMute; }
			// Acts only on a real change. It reaches the current BGM and looping SEs, and the new
			// state is passed into every later Play.
			set
			{
				var i = Instance;
				if (i.bMute != value)
				{
					i.bMute = value;
					if (i.currentBgm != null)
					{ i.currentBgm.IsMute = i.bMute; }
					foreach (var so in i.loopSes)
					{ so.IsMute = i.bMute; }
				}
			}
		}
		
		public static void PlayBGM(int id, BgmFadeType fadeType = BgmFadeType.CutInOut, float fadeTime = 0f, bool bLoop = true)
		{
			// Stopping the old coroutine abandons its pending load or fade. Any tween it already
			// began keeps running on its own component.
			if (Instance.coPlayBgm != null)
			{
				Instance.StopCoroutine(Instance.coPlayBgm);
				Instance.coPlayBgm = null;
			}
			Instance.coPlayBgm = Instance.StartCoroutine(Instance._PlayBGM(id, fadeType, fadeTime, bLoop));
		}
		public static void PlayBGM(int id, AudioClip clip, BgmFadeType fadeType = BgmFadeType.CutInOut, float fadeTime = 0f, bool bLoop = true)
		{
			if (Instance.coPlayBgm != null)
			{
				Instance.StopCoroutine(Instance.coPlayBgm);
				Instance.coPlayBgm = null;
			}
			Instance.coPlayBgm = Instance.StartCoroutine(Instance._PlayBGM(id, clip, fadeType, fadeTime, bLoop));
		}
		
		/// <summary>
		/// Runs as its own untracked coroutine, so PlayBGM does not cancel it.
		/// </summary>
		public static void StopBGM(float fadeTime = 0f, bool bDestroy = false)
		{ Instance.StartCoroutine(Instance._StopBGM(fadeTime, bDestroy)); }

		public static void PauseBGM(float fadeTime)
		{
			var i = Instance;
			i.StartCoroutine(i._PauseBGM(fadeTime));
		}
		public static void UnPauseBGM(float fadeTime)
		{
			var i = Instance;
			i.StartCoroutine(i._UnPauseBGM(fadeTime));
		}
		
		public static void PlaySE(int id, bool bLoop = false)
		{ Instance.StartCoroutine(Instance._PlaySE(id, bLoop)); }
		/// <summary>
		/// With a clip already in hand the SE plays at once, with no coroutine and no buttonSeTimes
		/// reset.
		/// </summary>
		public static void PlaySE(int id, AudioClip clip, bool bLoop = false)
		{ Instance._PlaySE(id, clip, bLoop); }
		
		public static void StopSE(int id)
		{ Instance._StopSE(id); }
		public static void StopAllSE()
		{
			// The ids are copied first because _StopSE removes entries from loopSes.
			int[] ids = Instance.loopSes.Select((a) => a.Id).ToArray();
			foreach (var id in ids)
			{ Instance._StopSE(id); }
		}
		
		private IEnumerator _PlayBGM(int id, BgmFadeType fadeType, float fadeTime, bool bLoop)
		{
			// A request for the id already playing is dropped. The handle is cleared so nothing
			// looks pending.
			if (currentBgm != null && currentBgm.Id == id && currentBgm.IsPlaying)
			{
				coPlayBgm = null;
				yield break;
			}
			
			var co = LoadAudioClip(id);
			yield return co;
			// The clip is the last value the loader yielded, which is null when loading failed.
			var clip = co.Current as AudioClip;
			
			yield return _PlayBGM(id, clip, fadeType, fadeTime, bLoop);
		}
		private IEnumerator _PlayBGM(int id, AudioClip clip, BgmFadeType fadeType, float fadeTime, bool bLoop)
		{
			if (currentBgm != null && currentBgm.Id == id && currentBgm.IsPlaying)
			{
				coPlayBgm = null;
				yield break;
			}
			
			var prevBgm = currentBgm;
			
			if (prevBgm != null)
			{
				switch (fadeType)
				{
				case BgmFadeType.CutInOut:
					{
						prevBgm.Stop();
					}
					break;
				case BgmFadeType.FadeInOut:
					{
						// FadeInOut splits the time between fade-out and fade-in, so a fadeTime of
						// 2 gives 1 second each.
						fadeTime *= 0.5f;
						
						// フェードアウト
						{
							var tw = TweenAudioVolume.Begin(prevBgm, fadeTime, 0f);
							yield return new WaitWhile(() => tw.enabled);
						}
						
						prevBgm.Stop();
					}
					break;
				case BgmFadeType.CutIn:
					{
						// Clearing currentBgm makes the code below create a new object, so the old
						// and new tracks can overlap while they cross-fade.
						currentBgm = null;
					}
					break;
				}
			}
			
			// CutInOut and FadeInOut reuse the existing object. A new one is made only for the
			// first BGM or for CutIn.
			if (currentBgm == null)
			{
				var go = new GameObject("BGM", typeof(SoundObject));
				go.transform.parent = transform;
				currentBgm = go.GetComponent<SoundObject>();
			}
			
			switch (fadeType)
			{
			case BgmFadeType.CutInOut:
				{
					// With a null clip nothing plays, even though the previous BGM has already
					// been stopped.
					if (currentBgm != null && clip != null)
					{
						currentBgm.Init(SoundType.BGM, id);
						currentBgm.Play(clip, bLoop, 1, bMute);
					}
				}
				break;
			case BgmFadeType.FadeInOut:
				{
					if (currentBgm != null && clip != null)
					{
						currentBgm.Init(SoundType.BGM, id);
						currentBgm.Play(clip, bLoop, 0f, bMute);
						// The fade-in is not awaited, so the coroutine ends while the volume is
						// still rising.
						var tw = TweenAudioVolume.Begin(currentBgm, fadeTime, 1f);
					}
				}
				break;
			case BgmFadeType.CutIn:
				{
					TweenAudioVolume twPrev = null, twCurrent = null;
					
					// フェードアウト
					if (prevBgm != null)
					{
						twPrev = TweenAudioVolume.Begin(prevBgm, fadeTime, 0f);
						// The old object is destroyed once its fade-out finishes, through a
						// one-shot callback.
						EventDelegate.Add(twPrev.onFinished, () => GameObject.Destroy(prevBgm.gameObject), true);
					}
					// フェードイン
					if (currentBgm != null && clip != null)
					{
						currentBgm.Init(SoundType.BGM, id);
						currentBgm.Play(clip, bLoop, 0f, bMute);
						twCurrent = TweenAudioVolume.Begin(currentBgm, fadeTime, 1f);
					}
					
					// Waits until both fades stop. A tween that was never created counts as
					// finished.
					yield return new WaitWhile(()
						=> ((twPrev != null) && twPrev.enabled)
						|| ((twCurrent != null) && twCurrent.enabled));
					
				}
				// CutIn is the only mode that destroys the previous BGM object. The others keep it
				// for reuse.
				if (prevBgm != null)
				{ GameObject.Destroy(prevBgm.gameObject); }
				break;
			}
			
			// Clearing the handle keeps the next PlayBGM from stopping a coroutine that has
			// already ended.
			coPlayBgm = null;
		}
		
		private IEnumerator _StopBGM(float fadeTime, bool bDestroy)
		{
			if (currentBgm == null)
			{ yield break; }
			
			var bgm = currentBgm;
			
			// フェードアウト
			var tw = TweenAudioVolume.Begin(bgm, fadeTime, 0f);
			// The source is stopped only after the volume reaches zero.
			yield return new WaitWhile(() => tw.enabled);
			
			bgm.Stop();
			// currentBgm is not cleared here, but a destroyed Unity object compares equal to null,
			// so the next PlayBGM builds a fresh object.
			if (bDestroy)
			{ GameObject.Destroy(bgm.gameObject); }
		}

		private IEnumerator _PauseBGM(float fadeTime)
		{
			if (currentBgm == null)
			{ yield break; }

			var bgm = currentBgm;

			// フェードアウト
			var tw = TweenAudioVolume.Begin(bgm, fadeTime, 0f);
			yield return new WaitWhile(() => tw.enabled);

			// Pause keeps the playback position, so UnPause resumes from the same point.
			bgm.Pause();
		}
		private IEnumerator _UnPauseBGM(float fadeTime)
		{
			if (currentBgm == null)
			{ yield break; }

			var bgm = currentBgm;

			// Starting from zero makes the resume fade in from silence, whatever the volume was
			// before.
			bgm.Volume = 0f;

			currentBgm.UnPause();

			// フェードイン
			var tw = TweenAudioVolume.Begin(bgm, fadeTime, 1f);
			yield return new WaitWhile(() => tw.enabled);
		}
		
		private IEnumerator _PlaySE(int id, bool bLoop)
		{
			// Ids 1, 2 and 5 restart their timer, which PlayModalSE then checks.
			if (id == 1 || id == 2 || id == 5)
			{ buttonSeTimes[id] = 0f; }
			var co = LoadAudioClip(id);
			yield return co;
			var clip = co.Current as AudioClip;
			_PlaySE(id, clip, bLoop);
		}
		/// <summary>
		/// A null clip does nothing. The object destroys itself once playback stops, so a looping
		/// SE lives until _StopSE stops it.
		/// </summary>
		private void _PlaySE(int id, AudioClip clip, bool bLoop)
		{
			if (clip != null)
			{
				var go = new GameObject("SE", typeof(SoundObject));
				go.transform.parent = transform;
				var so = go.GetComponent<SoundObject>();
				if (so != null)
				{
					so.Init(SoundType.SE, id);
					so.IsDestroyIfFinished = true;
					so.Play(clip, bLoop, 1f, bMute);
					
					if (bLoop)
					{ loopSes.Add(so); }
				}
			}
		}
		
		private void _StopSE(int id)
		{
			// FindAll returns a separate list, so entries can be removed from loopSes during the
			// loop. An object already destroyed fails the bool test but is still removed.
			List<SoundObject> list = loopSes.FindAll((SoundObject a) => a.Id == id);
			
			foreach (var so in list)
			{
				if (so)
				{
					so.Stop();
					GameObject.Destroy(so.gameObject);
				}
				loopSes.Remove(so);
			}
		}
		
		private IEnumerator LoadAudioClip(int id)
		{
			// A non-null defaultClips slot at this id wins. Otherwise the clip is loaded from the
			// sound asset bundle for the id, with the id's text as the asset name.
			if (defaultClips != null && id < defaultClips.Length && defaultClips[id] != null)
			{
				yield return defaultClips[id];
				yield break;
			}
			var ope = AssetBundles.Manager.LoadAsset(AssetBundles.Utility.GetSoundAssetBundleName(id), id.ToString(), typeof(AudioClip));
			yield return ope;
			// On a load error null is yielded, so the caller receives no clip and plays nothing.
			if (ope.Error != AssetBundleError.None)
			{ yield return null; yield break; }
			var clip = ope.GetAsset<AudioClip>();
			
			yield return clip;
		}
		
		/// <summary>
		/// Interpolates a SoundObject's volume as an NGUI tween. For example, going from 0.8 to 0
		/// at factor 0.25 gives 0.8*0.75 + 0 = 0.6.
		/// </summary>
		private class TweenAudioVolume : UITweener
		{
			private SoundObject soundObj;
			
			private float from;
			private float to;
			
			protected override void OnUpdate(float factor, bool isFinished)
			{ soundObj.Volume = from * (1f - factor) + to * factor; }
			
			public static TweenAudioVolume Begin(SoundObject so, float duration, float volume)
			{
				var tween = Begin<TweenAudioVolume>(so.gameObject, duration);
				
				tween.soundObj = so;
				tween.from = so.Volume;
				tween.to = volume;
				
				// With a zero or negative duration the target volume is applied at once and the
				// tween is disabled, so waits on enabled end immediately.
				if (duration <= 0f)
				{
					tween.Sample(1f, true);
					tween.enabled = false;
				}
				
				return tween;
			}
		}
		
		public static void PlayTapSE()
		{ Instance.StartCoroutine(Instance._PlaySE((int)ButtonInfo.eType.tap, false)); }
		public static void PlayDecideSE()
		{ Instance.StartCoroutine(Instance._PlaySE((int)ButtonInfo.eType.decide, false)); }
		public static void PlayModalSE()
		{
			var removeList = new List<int>();
			// If any tracked button SE played under 0.5 s ago, the modal SE is skipped and nothing
			// is removed. Otherwise all the timers are cleared and SE 3 plays, which is also what
			// happens when the dictionary is empty.
			foreach (var time in Instance.buttonSeTimes)
			{
				if (time.Value < 0.5f)
				{ return; }
				removeList.Add(time.Key);
			}
			foreach (var key in removeList)
			{ Instance.buttonSeTimes.Remove(key); }
			Instance.StartCoroutine(Instance._PlaySE(3, false));
		}
		
		private Dictionary<int, float> buttonSeTimes = new Dictionary<int, float>();
		/// <summary>
		/// Every timer grows by deltaTime each frame and is removed only by PlayModalSE.
		/// </summary>
		private void Update()
		{
			// foreach で処理すると、修正中に参照が書き換わってエラー落ちた(´･д･`)
			var tempDic = new Dictionary<int, float>(buttonSeTimes);
			buttonSeTimes.Clear();
			foreach (var key in tempDic.Keys)
			{ buttonSeTimes[key] = tempDic[key] + Time.deltaTime; }
		}
	}
}
