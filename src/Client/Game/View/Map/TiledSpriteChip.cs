/*
 * Tile chip drawn with a sprite component, which it looks up on first use and caches. It can load
 * a sprite by name from the sprite sheet, accept a ready Sprite, or take a tint color.
 */
using UnityEngine;
using Client.Framework.Behaviours;

namespace Client.Game.View.Map
{
    public class TiledSpriteChip : TileChipObject
    {
        private SpriteBehaviour _sprite;

        private SpriteBehaviour sprite
        {
            get
            {
                if (_sprite == null) {
                    _sprite = GetComponent<SpriteBehaviour> ();
                }
                return _sprite;
            }
        }

        protected string DefaultSpriteName = "tile_{0:D2}";

        public override void CreateSpriteByTiledId (int id)
        {
            var sprName = string.Format (DefaultSpriteName, id);
            CreateSprite (sprName);
        }

        public override void CreateSprite (string spriteName)
        {
            sprite.CreateSprite (spriteSheetFile, spriteName);
        }

        public override void SetSprite (object data)
        {
            // data must be a Sprite, because a non-null value of any other type throws
            // InvalidCastException on the cast.
            sprite.UpdateSprite ((Sprite)data);
        }

        public override void SetColor (Color color)
        {
            sprite.SetColor (color);
        }

        public override void SetPosition (Vector3 position)
        {
            // Unlike the base version, z is passed through unscaled while x and y are scaled by
            // the chip size.
            cachedTransform.localPosition = new Vector3 (position.x * tileChipSize.x, position.y * tileChipSize.y, position.z);
        }
    }
}
