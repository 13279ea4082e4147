/*
 * Wraps one AudioSource, added in Awake when missing, with a sound type and id. Volume, mute and
 * transport calls are null-guarded, and the object can destroy itself once playback stops.
 */
using UnityEngine;

namespace Sound
{
	[RequireComponent(typeof(AudioSource))]
	public class SoundObject : BehaviourBase
	{
		private AudioSource audioSource;
		private AudioClip clip;

		public SoundType SoundType { get; private set; }
		public int Id { get; private set; }

		public bool IsDestroyIfFinished { get; set; }

		public bool IsPlaying
		{
			get
			{
				return (audioSource != null)
					&& audioSource.isPlaying;
			}
		}
		
		public bool IsMute
		{
			get
			{
				if(audioSource != null)
				{ return audioSource.mute; }
				return false;
			}
			set
			{
				if(audioSource != null)
				{ audioSource.mute = value; }
			}
		}
		
		public float Volume
		{
			get
			{
				if(audioSource != null)
				{ return audioSource.volume; }
				return 0f;
			}
			set
			{
				if(audioSource != null)
				{ audioSource.volume = value; }
			}
		}

		private void Awake()
		{
			audioSource = gameObject.AddMissingComponent<AudioSource>();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			clip = null;
		}

		public void Init(SoundType type, int id)
		{
			SoundType = type;
			Id = id;
		}

		public void Play(AudioClip _clip, bool bLoop = false, float volume = 1f, bool mute = false)
		{
			clip = _clip;
			audioSource.clip = clip;
			audioSource.loop = bLoop;
			audioSource.volume = volume;
			// BGM gets top priority (0) and SE gets 128, so Init must run before Play for the type
			// to count.
			audioSource.priority = SoundType == SoundType.BGM ? 0 : 128;
			audioSource.mute = mute;
			audioSource.Play();
		}
		
		public void Stop()
		{
			if (audioSource != null)
			{ audioSource.Stop(); }
		}
		
		public void Pause()
		{
			if (audioSource != null)
			{ audioSource.Pause(); }
		}
		
		public void UnPause()
		{
			if (audioSource != null)
			{ audioSource.UnPause(); }
		}
		
		private void Update()
		{
			// A paused AudioSource also reports not playing, so a flagged object is destroyed
			// while paused too.
			if (IsDestroyIfFinished && !IsPlaying)
			{ GameObject.Destroy(gameObject); return; }
		}
	}
}
