// Stand-in for the vendor GIF player UniGif (in the project's customized form, with a progress
// callback): decodes the frames of a GIF into textures over several frames, with the served GIF codec.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Sdcb.SimdCodecs.Abstractions;
using Sdcb.SimdCodecs.Gif;
using UnityEngine;

public static class UniGif
{
	public class GifTexture
	{
		public Texture2D m_texture2d;

		public GifTexture(Texture2D texture2d)
		{
			m_texture2d = texture2d;
		}
	}

	/// <summary>Decodes one frame a frame, reports progress from 0 to 1, then calls back with the textures, loop count, width and height.</summary>
	public static IEnumerator GetTextureListCoroutine(byte[] bytes, Action<float> progress, Action<List<GifTexture>, int, int, int> callback, FilterMode filterMode, TextureWrapMode wrapMode, bool debugLog)
	{
		var textures = new List<GifTexture>();
		if (!GifImageDecoder.TryOpenFrames(bytes, out var reader))
		{
			Debug.LogError("UniGif: not a GIF");
			yield break;
		}
		int width = 0, height = 0;
		for (int i = 0; i < reader.FrameCount; i++)
		{
			reader.TryDecodeFrame(i, out var image, DecodeOptions.Default, CancellationToken.None);
			width = image.Width;
			height = image.Height;
			var rgba = image.ToRgba8();
			var pixels = new Color32[width * height];
			for (int p = 0; p < pixels.Length; p++) pixels[p] = new Color32(rgba[p * 4], rgba[p * 4 + 1], rgba[p * 4 + 2], rgba[p * 4 + 3]);
			var texture = new Texture2D(width, height) { filterMode = filterMode, wrapMode = wrapMode };
			texture.SetPixels32(pixels);
			texture.Apply();
			textures.Add(new GifTexture(texture));
			progress((i + 1f) / reader.FrameCount);
			yield return null;
		}
		if (debugLog) Debug.Log("UniGif: " + textures.Count + " frames " + width + "x" + height);
		callback(textures, reader.LoopCount ?? 0, width, height);
	}
}
