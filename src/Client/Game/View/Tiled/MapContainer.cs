/*
 * Holds the scene's map layers and fills them from Tiled map data. Initialze sets each layer's
 * view mode, vertical draw offset and chip size; in quarter view it also sets up the shared
 * QuarterView singleton. CreateWorldFromTextAsset parses a map asset and hands it to
 * CreateWorldFromTiledMap, which matches the layers to Tiled layers by name. DeleteWorld destroys
 * the sprites that the layers built.
 */
using System.Collections.Generic;
using UnityEngine;
using Client.Game.View.Tiled;
using Client.Framework.Tiled;
using Client.Game.Model.Data.VO.Map;
using Client.Game.MathUtil;
using Client.Game.Controller.Route;

namespace Client.Game.View.Tiled
{
    public class MapContainer : Client.Framework.Core.SystemBehaviour
    {
        /// <summary>
        /// These layers are set in the editor, and their GameObject names are matched against the
        /// Tiled layer names.
        /// </summary>
        [SerializeField]
        List<Map2DLayer> mapLayerList = null;
        [SerializeField]
        bool quarterView = false;
        Client.Framework.Tiled.TiledMap tiledMap;

        [SerializeField]
        public Transform charaLayer;

        /// <summary>
        /// Vertical offset that Initialze hands to every layer.
        /// </summary>
        public const float DrawOffsetY = 0.25f;

        public void Initialze (int mapWidth, int mapHeight, float pixelWidth, float pixelHeight)
        {
            // The map size in tiles goes only to QuarterView; the layers get just the chip pixel
            // size.
            if (quarterView) {
                QuarterView.Instance.Initialize (
                    new Vector3 ((float)mapWidth, (float)mapHeight, 0f),
                    new Vector2 (pixelWidth, pixelHeight));
            }

            foreach (var map in mapLayerList) {
                map.SetQuarterView (quarterView);
                map.SetOffsetY (DrawOffsetY);
                map.SetChipPixelSize (new Vector2 (pixelWidth, pixelHeight));
            }
        }

        public Map2DLayer GetLayer (string name)
        {
            // Linear search by name that returns the first match, or null when no layer matches.
            for (int i = 0; i < mapLayerList.Count; i++) {
                if (mapLayerList [i].name == name) {
                    return mapLayerList [i];
                }
            }
            return null;
        }


        public void SetSpriteSheet (int layerIndex, string path)
        {
            // layerIndex must be within mapLayerList, or the indexer throws.
            mapLayerList [layerIndex].SetSpriteSheet (path);
        }

        public void SetChipPixelSize (Vector2 size)
        {
            foreach (var map in mapLayerList) {
                map.SetChipPixelSize (size);
            }
        }

        public TiledMap CreateWorldFromTextAsset (TextAsset mapData)
        {
            var tiled = Client.Framework.Tiled.TiledBase.Load<Client.Framework.Tiled.TiledMap> (mapData);
            CreateWorldFromTiledMap (tiled, Color.white);
            return tiled;
        }

        public void CreateWorldFromTiledMap (Client.Framework.Tiled.TiledMap tiledMap, Color color)
        {
            this.tiledMap = tiledMap;
            for (int i = 0; i < mapLayerList.Count; i++) {
                // Each editor layer takes the first Tiled layer with the same name, and a layer
                // with no match is left unfilled.
                for (int j = 0; j < tiledMap.layers.Count; j++) {
                    if (mapLayerList [i].gameObject.name != tiledMap.layers [j].name) {
                        continue;
                    }
                    // The tileset is the one that holds the layer's tiles: the last one (Tiled lists
                    // them by firstgid) whose firstgid is at or below the layer's first tile.
                    int gid = tiledMap.layers [j].data.Find (id => id > 0);
                    // Find returns 0 when every id in the layer is 0. With tilesets at firstgid 1
                    // and 65, a gid of 70 picks the second one; when no tileset qualifies, the
                    // first tileset is used.
                    var tileset = tiledMap.tilesets.FindLast (t => t.firstgid <= gid) ?? tiledMap.tilesets [0];
                    mapLayerList [i].CreateSpriteFromTiledMap (tiledMap
                                                             , tiledMap.layers [j].name
                                                             , tileset.name
                                                             , color);
                    break;
                }
            }
        }

        public void CreateWorld (int layerIndex, Client.Framework.Tiled.Layer layer, Client.Framework.Tiled.Tileset tileSet, float offsetZ = 0f)
        {
            mapLayerList [layerIndex].CreateSpriteFromCreateData (layer, tileSet, offsetZ);
        }

        public void DeleteWorld ()
        {
            foreach (var layer in mapLayerList) {
                // A layer that no Tiled layer filled has no sprites to destroy.
                if (layer.GetTileChipList () != null) {
                    layer.DestroySprite ();
                }
            }
        }

        /// <summary>
        /// Returns 2 when either tile is null or both are the same tile; otherwise the normalized
        /// offset from the current tile to the target is converted by Dir.Vector2Dir.
        /// </summary>
        public int GetTileDir (Tile currentTile, Tile targetTile)
        {
            if (currentTile == null || targetTile == null || currentTile == targetTile) {
                return 2;
            }
            return Dir.Vector2Dir ((targetTile.position - currentTile.position).normalized);
        }

        public void OnUpdate ()
        {

        }
    }
}
