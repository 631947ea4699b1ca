/*
 * Builds a map layer's background as pooled TileChipObject sprites, one per non-empty cell,
 * parented under tiledBgRootTransform. Both builders walk rows i and columns j, place each chip at
 * grid point (j, i), optionally convert it to a quarter-view position and then shift it by
 * drawOffsetY, so SetQuarterView and SetOffsetY must be called before building. The built chips go
 * into bgViewArray, which GetTileChipList exposes and DestroySprite returns to the pool. Sheet and
 * chip size come from the inherited spriteSheetFullName and chipPixelSize.
 */
using UnityEngine;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Game.View.Map;
using Client.Game.MathUtil;
using System.Collections.Generic;
using Client.Framework.Tiled;

namespace Client.Game.View.Tiled
{
	public class Map2DLayer : MapLayer
	{
        [SerializeField] private Transform tiledBgRootTransform;
        [SerializeField] private GameObject tileChipPrefab;

		//マップモデルで保持しておくと便利な気がしたので入れとる,view特化のカリングされたタイルリストが入っている
		private List<TileChipObject> bgViewArray;
		/// <summary>
		/// Read only during a build; changing it later does not move chips already placed.
		/// </summary>
		private bool quarterView = false;
		/// <summary>
		/// Added to every chip's y after any quarter-view conversion.
		/// </summary>
		private float drawOffsetY = 0;

		public Map2DLayer()
		{
		}

        /// <summary>
        /// 2D, 4D切り替え
        /// </summary>
        /// <param name="active"></param>
        public void SetQuarterView(bool active)
        {
            quarterView = active;
        }

        public void SetOffsetY(float pos)
		{
			drawOffsetY = pos;
		}

		public List<TileChipObject> GetTileChipList()
		{
			// Returns the live list, so callers see the same chips; it is null before any build.
			return bgViewArray;
		}

		/// <summary>
		/// タイルマップから生成する、UIとかでは使うなよ
		/// </summary>
		/// <returns>The sprite from tiled map.</returns>
		/// <param name="tiledMap">Tiled map.</param>
		/// <param name="layerName">Layer name.</param>
		/// <param name="tileSetName">Tile set name.</param>
		public bool CreateSpriteFromTiledMap(TiledMap tiledMap, string layerName, string tileSetName, Color color)
		{
			Layer layer = tiledMap.GetLayer(layerName);
			Tileset tileSet = tiledMap.GetTileset(tileSetName);

            // A new list replaces the old one, so chips from an earlier build are no longer
            // tracked; DestroySprite has to run first to return them.
            bgViewArray = new List<TileChipObject>();

            for (int i = 0; i < layer.height; ++i)
			{
				for (int j = 0; j < layer.width; ++j)
				{
					// Converts the global tile id to one local to this tileset: firstgid 1 and gid
					// 5 give 5, while an empty cell (gid 0) or a gid below firstgid, such as 5
					// with firstgid 10, gives 0 or less and is skipped.
					int serialTileId = layer.GetSerialtileId(j, i) - tileSet.firstgid + 1;

					if (serialTileId <= 0)
					{
						continue;
					}

					// The sprite name is looked up with the raw global id, not the local one
					// computed above.
					string spriteName = tileSet.GetSpriteName(layer.GetSerialtileId(j, i));

                    var tileObject = ObjectPool.Instance.CreateGameObject<TileChipObject>(tileChipPrefab);
                    tileObject.cachedTransform.SetParent(tiledBgRootTransform);
                    tileObject.SetSpriteSheetFile(spriteSheetFullName);
                    tileObject.SetTileChipSize(chipPixelSize);
                    tileObject.CreateSprite(spriteName);
                    tileObject.SetColor(color);
                    tileObject.SetScale(0.5f);

                    Vector3 point = new Vector3(j, i, 0f);
                    // dataPosition keeps the grid cell from before any quarter-view conversion.
                    tileObject.dataPosition = new Vector3(point.x, point.y, point.z);

					if (quarterView)
					{
                        point = QuarterView.Instance.DataToQuarterPosition(point, 0f);
                    }

                    tileObject.SetPosition(point.x, point.y + drawOffsetY);

                    bgViewArray.Add(tileObject);
                }
			}

            return true;
		}

		/// <summary>
		/// The sprite from create data.
		/// </summary>
		/// <returns>The sprite from create data.</returns>
		/// <param name="layer">Layer.</param>
		/// <param name="tileSet">Tile set.</param>
		/// <param name="offsetZ">Z offset used for the quarter view.</param>
		public bool CreateSpriteFromCreateData(Layer layer, Tileset tileSet, float offsetZ)
		{
			bgViewArray = new List<TileChipObject>();

			for (int i = 0; i < layer.height; ++i)
			{
				for (int j = 0; j < layer.width; ++j)
				{
					// Here a cell is skipped only when the tileset has no sprite name for its id,
					// with no firstgid adjustment, and chips get no color.
					int serialTileId = layer.GetSerialtileId(j, i);
					string spriteName = tileSet.GetSpriteName(serialTileId);

					if (string.IsNullOrEmpty(spriteName))
					{
						continue;
					}
					
					var tileObject = ObjectPool.Instance.CreateGameObject<TileChipObject>(tileChipPrefab);
                    tileObject.cachedTransform.SetParent(tiledBgRootTransform);
                    tileObject.SetSpriteSheetFile(spriteSheetFullName);
                    tileObject.CreateSprite(spriteName);
                    tileObject.SetTileChipSize(chipPixelSize);
                    tileObject.SetScale(0.5f);

                    Vector3 point = new Vector3(j, i, 0f);

					if (quarterView)
					{
						// offsetZ only reaches the quarter-view conversion; the 2D path ignores
						// it.
						point = QuarterView.Instance.DataToQuarterPosition(point, offsetZ);
                    }

                    // The whole vector, z included, is passed here, unlike the x and y pair in the
                    // other builder.
                    tileObject.SetPosition(point + new Vector3(0f, drawOffsetY, 0f));

                    bgViewArray.Add(tileObject);

                }
			}

			return true;
		}

		public void DestroySprite()
		{
			// Needs a prior build, since bgViewArray is null until then; the list is kept and
			// emptied rather than replaced.
			foreach (var tile in bgViewArray)
			{
				ObjectPool.Instance.DestroyPool(tile.gameObject);
			}

			bgViewArray.Clear();
		}
	}
}
