using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Client.Framework.Core;
using Moments.Encoder;
using Sdcb.SimdCodecs.Gif;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// Replays of a stage: in replay mode each StartClip records up to ClipSeconds of the screen, at
	/// most MaxClips clips a stage. A clip gives a thumbnail and is saved as
	/// persistentDataPath/RecordGif{index}.gif.
	/// </summary>
	public class RecordManager : SceneSingleton<RecordManager>
	{
		private const int MaxClips = 4;
		private const float ClipSeconds = 10f;
		private const float FrameInterval = 0.1f;
		private const int FrameWidth = 160;
		private const int FrameHeight = 284;

		private readonly List<List<GifFrame>> clips = new List<List<GifFrame>>();
		private List<GifFrame> recording;
		private bool replayMode;
		private bool paused;
		private float clipTime;
		private float frameTime;

		/// <summary>
		/// How far the running Save has got, from 0 to 1.
		/// </summary>
		public float progress { get; private set; }

		public void Initialize(bool replayMode)
		{
			this.replayMode = replayMode;
			clips.Clear();
			recording = null;
			paused = false;
		}

		/// <summary>
		/// Starts a clip in replay mode when none is recording and a slot is free; false otherwise.
		/// </summary>
		public bool StartClip()
		{
			if (!replayMode || recording != null || clips.Count >= MaxClips)
			{
				return false;
			}
			recording = new List<GifFrame>();
			clips.Add(recording);
			clipTime = 0f;
			frameTime = FrameInterval;
			return true;
		}

		public void Stop()
		{
			recording = null;
		}

		public void Pause()
		{
			paused = true;
		}

		public void Resume()
		{
			paused = false;
		}

		public int RecordCount()
		{
			return clips.Count;
		}

		public void GetThumbnailTexture(int index, Action<Texture2D> onLoaded)
		{
			var frame = clips[index][0];
			var texture = new Texture2D(frame.Width, frame.Height);
			texture.SetPixels32(frame.Data);
			texture.Apply();
			onLoaded(texture);
		}

		/// <summary>
		/// Encodes the clip to its GIF file away from the frames, then calls back with the path.
		/// </summary>
		public void Save(int index, Action<string> onSaved)
		{
			var path = Path.Combine(Application.persistentDataPath, string.Format("RecordGif{0}.gif", index));
			var frames = clips[index];
			progress = 0f;
			var task = Task.Run(() => File.WriteAllBytes(path, _Encode(frames)));
			StartCoroutine(_WaitSaved(task, path, onSaved));
		}

		private void Update()
		{
			if (recording == null || paused)
			{
				return;
			}
			clipTime += Time.unscaledDeltaTime;
			frameTime += Time.unscaledDeltaTime;
			if (frameTime >= FrameInterval)
			{
				frameTime -= FrameInterval;
				recording.Add(_Capture());
			}
			if (clipTime >= ClipSeconds)
			{
				recording = null;
			}
		}

		private static GifFrame _Capture()
		{
			var screen = new Texture2D(FrameWidth, FrameHeight);
			screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			return new GifFrame { Width = FrameWidth, Height = FrameHeight, Data = screen.GetPixels32() };
		}

		private byte[] _Encode(List<GifFrame> frames)
		{
			var animation = new List<GifAnimationFrame>();
			for (int i = 0; i < frames.Count; i++)
			{
				var rgba = new byte[frames[i].Data.Length * 4];
				for (int p = 0; p < frames[i].Data.Length; p++)
				{
					var c = frames[i].Data[p];
					rgba[p * 4] = c.r;
					rgba[p * 4 + 1] = c.g;
					rgba[p * 4 + 2] = c.b;
					rgba[p * 4 + 3] = 255;
				}
				animation.Add(new GifAnimationFrame(rgba, TimeSpan.FromSeconds(FrameInterval)));
				progress = (i + 1f) / (frames.Count + 1f);
			}
			var gif = GifEncoder.EncodeAnimation(animation, FrameWidth, FrameHeight, 4, new GifEncodeOptions());
			progress = 1f;
			return gif;
		}

		private IEnumerator _WaitSaved(Task task, string path, Action<string> onSaved)
		{
			while (!task.IsCompleted)
			{
				yield return null;
			}
			if (task.IsFaulted)
			{
				Debug.LogError("RecordManager: " + task.Exception.GetBaseException().Message);
				yield break;
			}
			onSaved(path);
		}
	}
}
