/*
 * Tile chip drawn through a UI image component, which it looks up on first use and caches; it
 * loads each sprite by name from the stored sprite sheet.
 */
using UnityEngine;
using Client.Framework.Behaviours.UI;

namespace Client.Game.View.Map
{
    public class TiledImageChip : TileChipObject
    {
        private ImageBehaviour _image;

        private ImageBehaviour image
        {
            get
            {
                if (_image == null) {
                    _image = GetComponent<ImageBehaviour> ();
                }
                return _image;
            }
        }

        /// <summary>
        /// The Tiled id becomes a zero-padded two-digit name, so 5 gives "tile_05" and 123 gives
        /// "tile_123".
        /// </summary>
        protected string DefaultSpriteName = "tile_{0:D2}";

        public override void CreateSpriteByTiledId (int id)
        {
            var sprName = string.Format (DefaultSpriteName, id);
            CreateSprite (sprName);
        }

        public override void CreateSprite (string spriteName)
        {
            image.CreateImage (spriteSheetFile, spriteName);
        }
    }
}
