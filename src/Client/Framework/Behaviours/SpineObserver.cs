using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// The Spine skeleton of a character: the sprites put on its slots (hat, neck...).
	/// </summary>
	public class SpineObserver : SystemBehaviour
	{
		private readonly Dictionary<string, Sprite> slotSprites = new Dictionary<string, Sprite>();

		/// <summary>
		/// Shows the sprite on the named slot instead of the skeleton's own attachment.
		/// </summary>
		public void ReplaceSprite(string slotName, Sprite sprite)
		{
			slotSprites[slotName] = sprite;
		}
	}
}
