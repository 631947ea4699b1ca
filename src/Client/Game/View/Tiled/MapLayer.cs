/*
 * Base map layer that holds the view mode, the sprite sheet name and the chip pixel size; its
 * sprite-setup hooks do nothing, and CreateSpriteFromTiledMap returns false here.
 */
using UnityEngine;
using Client.Game.View.Map;
using Client.Game.Model.Data.VO.Map;
using Client.Framework.Core;

namespace Client.Game.View.Tiled
{
    public class MapLayer : SystemBehaviour
    {
        public enum MapType
        {
            Rect,
            QuarterView,
        }

        /// <summary>
        /// The field is serialized, so a value set in the editor stays until SetSpriteSheet
        /// replaces it.
        /// </summary>
        [SerializeField]
        protected string spriteSheetFullName;

        public MapType mapType { get; private set; }



        public Vector2 chipPixelSize { get; protected set; }

        public virtual void SetChipPixelSize (Vector2 size)
        {
            chipPixelSize = size;
        }

        public virtual void SetSpriteSheet (string spriteSheetFullName)
        {
            this.spriteSheetFullName = spriteSheetFullName;
        }

        public virtual void SetSerialtileIdToSpriteName ()
        {
        }

        public virtual bool CreateSpriteFromTiledMap (Client.Framework.Tiled.TiledMap tiledMap)
        {
            return false;
        }
    }
}
