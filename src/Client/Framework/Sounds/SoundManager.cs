/*
 * Plays background music on one looping AudioSource and sound effects on two bus sources, all
 * added to this object. Clips are handled by name. Load* asks ResourceManager to load them under
 * the Sounds folders, Set* then copies the loaded clips into local tables, and Play* looks them up
 * there, so a clip must be set before it can play. Volume saves each change and calls back
 * ApplyVolume, and a running BGM fade controls the music volume until the fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Sounds
{
	/// <summary>
	/// BGM and sound effects by name. Load* queues the clips into ResourceManager's loads, Set*
	/// takes the loaded clips, Play* plays them with the saved volumes.
	/// </summary>
	public class SoundManager : GameSingleton<SoundManager>
	{
		/// <summary>
		/// The values index seSources, so SE is source 0 and Voice is source 1.
		/// </summary>
		public enum BusIndex
		{
			SE,
			Voice,
		}

		/// <summary>
		/// The player's volumes, each saved as it is set.
		/// </summary>
		public class Volume
		{
			private enum SaveKey
			{
				SoundVolumeBGM,
				SoundVolumeSE,
				SoundVolumeVoice,
				SoundMute,
			}

			private float bgm = 1f;
			private float se = 1f;
			private float voice = 1f;
			private bool mute;

			/// <summary>
			/// The manager's Initialize replaces this no-op with ApplyVolume, so until then the
			/// setters only save.
			/// </summary>
			public System.Action onChanged = () => { };

			public float BGM
			{
				get { return bgm; }
				set { bgm = value; PlayerPrefsEx.SetFloat(SaveKey.SoundVolumeBGM.ToString(), value, true); onChanged(); }
			}

			public float SE
			{
				get { return se; }
				set { se = value; PlayerPrefsEx.SetFloat(SaveKey.SoundVolumeSE.ToString(), value, true); onChanged(); }
			}

			public float Voice
			{
				get { return voice; }
				set { voice = value; PlayerPrefsEx.SetFloat(SaveKey.SoundVolumeVoice.ToString(), value, true); onChanged(); }
			}

			public bool Mute
			{
				get { return mute; }
				set { mute = value; PlayerPrefsEx.SetInt(SaveKey.SoundMute.ToString(), value ? 1 : 0, true); onChanged(); }
			}

			/// <summary>
			/// Loads the saved volumes; full volume where nothing is saved.
			/// </summary>
			public void Initialize()
			{
				bgm = PlayerPrefsEx.GetFloat(SaveKey.SoundVolumeBGM.ToString(), 1f);
				se = PlayerPrefsEx.GetFloat(SaveKey.SoundVolumeSE.ToString(), 1f);
				voice = PlayerPrefsEx.GetFloat(SaveKey.SoundVolumeVoice.ToString(), 1f);
				// Mute is stored as 1 or 0, and any other stored number reads as not muted.
				mute = PlayerPrefsEx.GetInt(SaveKey.SoundMute.ToString(), 0) == 1;
				onChanged();
			}
		}

		private const string BGMPath = "Sounds/BGM/";
		private const string SEPath = "Sounds/SE/";
		private const float FadeInTime = 0.5f;

		public Volume volume = new Volume();

		private readonly Dictionary<string, AudioClip> bgmClips = new Dictionary<string, AudioClip>();
		private readonly Dictionary<string, AudioClip> seClips = new Dictionary<string, AudioClip>();
		private AudioSource bgmSource;
		private AudioSource[] seSources;
		private Coroutine fade;
		/// <summary>
		/// Stops a second Initialize from adding another set of AudioSources.
		/// </summary>
		private bool initialized;

		public override void Initialize()
		{
			if (initialized)
			{
				return;
			}
			initialized = true;
			bgmSource = gameObject.AddComponent<AudioSource>();
			bgmSource.loop = true;
			seSources = new AudioSource[] { gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
			// The hook is set before volume.Initialize so the loaded volumes reach the sources at
			// once.
			volume.onChanged = ApplyVolume;
			volume.Initialize();
		}

		public void LoadSE(string[] names)
		{
			GameSingleton<ResourceManager>.Instance.LoadAudioClips(Paths(SEPath, names));
		}

		public void LoadBGM(string name)
		{
			LoadBGM(new string[] { name });
		}

		public void LoadBGM(string[] names)
		{
			GameSingleton<ResourceManager>.Instance.LoadAudioClips(Paths(BGMPath, names));
		}

		public void SetSE(params string[] names)
		{
			foreach (var name in names)
			{
				seClips[name] = GameSingleton<ResourceManager>.Instance.Get<AudioClip>(SEPath + name);
			}
		}

		public void SetBGM(params string[] names)
		{
			foreach (var name in names)
			{
				bgmClips[name] = GameSingleton<ResourceManager>.Instance.Get<AudioClip>(BGMPath + name);
			}
		}

		/// <summary>
		/// Plays a BGM that SetBGM took, from the start; with fadeIn its volume rises over half a second.
		/// </summary>
		public void PlayBGM(string name, bool fadeIn = true)
		{
			AudioClip clip;
			if (!bgmClips.TryGetValue(name, out clip) || clip == null)
			{
				Debug.LogWarning("SoundManager: BGM " + name + " is not set");
				return;
			}
			StopFade();
			bgmSource.clip = clip;
			bgmSource.volume = fadeIn ? 0f : BGMVolume();
			bgmSource.Play();
			if (fadeIn)
			{
				// _Fade raises a factor from 0 to 1 and multiplies it by the current BGM volume,
				// so a volume change during the fade is followed.
				fade = StartCoroutine(_Fade(0f, 1f, FadeInTime, false));
			}
		}

		public void StopBGM()
		{
			StopFade();
			bgmSource.Stop();
		}

		public void FadeOutBGM(float time)
		{
			StopFade();
			// The start factor is the source's present volume relative to the full BGM volume, so
			// a fade-out picks up where a fade-in stopped. For example, volume 0.3 with BGM 0.6
			// starts at 0.5. Max keeps a muted or zero volume from dividing by 0.
			fade = StartCoroutine(_Fade(bgmSource.volume / Mathf.Max(BGMVolume(), 0.0001f), 0f, time, true));
		}

		public void PlaySE(string name)
		{
			PlaySE(name, (int)BusIndex.SE);
		}

		public void PlaySE(string name, BusIndex bus)
		{
			PlaySE(name, (int)bus);
		}

		/// <summary>
		/// Plays a sound effect that SetSE took on one of the two buses, replacing what that bus played.
		/// </summary>
		public void PlaySE(string name, int bus)
		{
			AudioClip clip;
			if (!seClips.TryGetValue(name, out clip) || clip == null)
			{
				Debug.LogWarning("SoundManager: SE " + name + " is not set");
				return;
			}
			// bus must be 0 or 1, and any other value throws IndexOutOfRangeException.
			var source = seSources[bus];
			source.clip = clip;
			source.volume = SEVolume(bus);
			source.Play();
		}

		public void StopSE()
		{
			foreach (var source in seSources)
			{
				source.Stop();
			}
		}

		private float BGMVolume()
		{
			return volume.Mute ? 0f : volume.BGM;
		}

		private float SEVolume(int bus)
		{
			return volume.Mute ? 0f : (bus == (int)BusIndex.Voice ? volume.Voice : volume.SE);
		}

		private void ApplyVolume()
		{
			// While a fade runs, the coroutine sets the music volume each frame, so ApplyVolume
			// leaves it alone.
			if (fade == null)
			{
				bgmSource.volume = BGMVolume();
			}
			for (int i = 0; i < seSources.Length; i++)
			{
				// The index doubles as the bus, so source 1 takes the Voice volume.
				seSources[i].volume = SEVolume(i);
			}
		}

		private void StopFade()
		{
			if (fade != null)
			{
				StopCoroutine(fade);
				fade = null;
			}
		}

		private IEnumerator _Fade(float from, float to, float time, bool stop)
		{
			// Unscaled time lets the fade run even when Time.timeScale is 0. A time of 0 or less
			// skips the loop and jumps straight to the end volume.
			for (float t = 0f; t < time; t += Time.unscaledDeltaTime)
			{
				bgmSource.volume = BGMVolume() * Mathf.Lerp(from, to, t / time);
				yield return null;
			}
			bgmSource.volume = BGMVolume() * to;
			if (stop)
			{
				bgmSource.Stop();
			}
			// Clearing the handle lets ApplyVolume set the music volume directly again.
			fade = null;
		}

		private static string[] Paths(string folder, string[] names)
		{
			var paths = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				paths[i] = folder + names[i];
			}
			return paths;
		}
	}
}
