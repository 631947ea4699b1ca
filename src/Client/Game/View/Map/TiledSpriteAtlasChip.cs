/*
 * Tile chip that takes a ready Sprite object instead of loading one by name; it looks up its
 * sprite component on first use and caches it.
 */
using UnityEngine;
using Client.Framework.Behaviours;

namespace Client.Game.View.Map
{
    public class TiledSpriteAtlasChip : TileChipObject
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

        public override void SetSprite (object data)
        {
            sprite.UpdateSprite ((Sprite)data);
        }
    }
}
