using UnityEngine;

namespace Moments.Encoder
{
	/// <summary>
	/// This class represents single frame, that we want to encode
	/// </summary>
	public class GifFrame
	{
		/// <summary>
		/// Width of a frame
		/// </summary>
		public int Width;

		/// <summary>
		/// Height of a frame
		/// </summary>
		public int Height;

		/// <summary>
		/// Pixel data of a frame
		/// </summary>
		public Color32[] Data;
	}
}
