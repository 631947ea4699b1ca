/*
 * Extends TiledMap with lookups by LAYER: each enum value indexes LAYER_KEY for the layer and
 * TILESET_KEY for its tileset, so Floor pairs with floors, Block with blocks and Item with items.
 * Reading a cell goes from tile id to tile property to that property's "Id" value, and empty cells
 * give null or NONE.
 */
using UnityEngine;
using System.Collections.Generic;

using Client.Framework.Tiled;

public class Map : TiledMap
{
    public enum LAYER
    {
        FLOOR,
        BLOCK,
        ITEM,
    };

    public const int NONE = -1;

    /// <summary>
    /// Order must match the LAYER enum, because the enum value is used as the index.
    /// </summary>
    private static string[] LAYER_KEY = new string[]{ "Floor", "Block", "Item" };
    private static string[] TILESET_KEY = new string[]{ "floors", "blocks", "items" };

    private Dictionary<string, Layer> layerMap = new Dictionary<string, Layer>();
    private Dictionary<string, Tileset> tilesetMap = new Dictionary<string, Tileset>();
    private Dictionary<int, Property> tileTypeMap = new Dictionary<int, Property>();

    private const string TILED_ID_KEY = "Id";

    public Vector3 GetWorldSize()
    {
        return new Vector3(width, height, 1);
    }

    public Layer GetLayer(string layer_name)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown layer name.
        return layerMap[layer_name];
    }

    public int GetTileId(int x, int y, LAYER layer = LAYER.BLOCK)
    {
        return layerMap[LAYER_KEY[(int)layer]].GetSerialtileId(x, y);
    }

    public Property GetProperty(int x, int y, LAYER layer = LAYER.BLOCK)
    {
        var tile_id = GetTileId(x, y, layer);
        // Tile id 0 marks an empty cell, so no property is looked up.
        if (tile_id == 0)
        {
            return null;
        }

        return GetProperty(tile_id, layer);
    }

    public Property GetProperty(int tile_id, LAYER layer = LAYER.BLOCK)
    {
        return tilesetMap[TILESET_KEY[(int)layer]].GetTileProperty(tile_id);
    }

    public int GetId(int x, int y, LAYER layer = LAYER.BLOCK)
    {
        var property = GetProperty(x, y, layer);
        if (property == null)
        {
            // Returned for empty cells and for tiles with no property; a property without an Id
            // key gives 0 instead.
            return NONE;
        }

        return property.GetInt(TILED_ID_KEY, 0);
    }
}
