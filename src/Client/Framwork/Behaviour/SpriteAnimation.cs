using System.Collections.Generic;
using UnityEngine;

namespace Client.Framwork.Behaviour
{
	/// <summary>
	/// Sprite frames shared by the sprite animations, kept until a scene that no longer needs them
	/// clears them.
	/// </summary>
	public static class SpriteAnimation
	{
		private static readonly Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();

		public static void ClearSpriteCache()
		{
			spriteCache.Clear();
		}
	}
}
