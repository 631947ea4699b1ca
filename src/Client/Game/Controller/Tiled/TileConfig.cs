using UnityEngine;

namespace Client.Game.Controller.Tiled
{
	/// <summary>
	/// The floor colours of the route markers and the depth keys of a tile.
	/// </summary>
	public static class TileConfig
	{
		public enum DepthType
		{
			Entry,
		}

		public static readonly Color ArrowColor = new Color(1f, 200f / 255f, 200f / 255f);
		public static readonly Color EscapeColor = new Color(0.5f, 0.8f, 1f, 0.6f);
		public static readonly Color AttackColor = new Color(1f, 0.3f, 0.3f, 0.6f);
	}
}
