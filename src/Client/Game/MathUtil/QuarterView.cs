using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.MathUtil
{
	/// <summary>
	/// The isometric projection: a grid cell (x, y) is drawn half a chip right and down per x and
	/// half a chip left and down per y; nearer cells get a smaller z so they draw in front.
	/// </summary>
	public class QuarterView : Singleton<QuarterView>
	{
		private const float PixelsPerUnit = 100f;
		private const float DepthPerCell = 0.01f;

		private Vector3 mapSize = new Vector3(32, 32, 0);
		private Vector2 chipSize = new Vector2(0.64f, 0.32f);

		public void Initialize(Vector3 mapSize, Vector2 chipPixelSize)
		{
			this.mapSize = mapSize;
			chipSize = chipPixelSize / PixelsPerUnit;
		}

		public Vector3 DataToQuarterPosition(Vector3 data, float offsetZ = 0f)
		{
			float x = (data.x - data.y) * chipSize.x * 0.5f;
			float y = (mapSize.x + mapSize.y - data.x - data.y) * chipSize.y * 0.5f;
			return new Vector3(x, y, (mapSize.x + mapSize.y - data.x - data.y) * DepthPerCell + offsetZ);
		}
	}
}
