/*
 * Base for the map tile chips. It stores a sprite sheet name and a chip size, and turns grid
 * coordinates into local positions by scaling them with that size. The sprite, color and
 * sprite-name hooks do nothing here, and the subclasses override them. SetTileChipSize must run
 * before any SetPosition, because a zero chip size puts every chip at the origin.
 */
using UnityEngine;
using Client.Framework.Behaviours;

namespace Client.Game.View.Map
{
    public class TileChipObject : Client.Framework.Core.SystemBehaviour
    {
        protected string spriteSheetFile;
        protected Vector2 tileChipSize;

        public Vector3 dataPosition;

        public virtual void SetSprite (object data)
        {
        }

        public virtual void SetSpriteSheetFile (string file)
        {
            spriteSheetFile = file;
        }

        public virtual void SetTileChipSize (Vector2 size)
        {
            tileChipSize = size;
        }

        /// <summary>
        /// The base version uses the bare id as the sprite name, so 7 becomes "7".
        /// </summary>
        public virtual void CreateSpriteByTiledId (int id)
        {
            CreateSprite (id.ToString ());
        }

        public virtual void CreateSprite (string spriteName)
        {
        }

        public virtual void SetColor (Color color)
        {
        }

        public virtual void SetPosition (float x, float y)
        {
            SetPosition (new Vector3 (x, y, 0));
        }

        public virtual void SetPosition (Vector2 position)
        {
            SetPosition (new Vector3 (position.x, position.y, 0));
        }

        /// <summary>
        /// The float and Vector2 overloads both end here, and z is replaced with 0.
        /// </summary>
        public virtual void SetPosition (Vector3 position)
        {
            cachedTransform.localPosition = new Vector3 (position.x * tileChipSize.x, position.y * tileChipSize.y, 0);
        }

        public virtual void SetScale (float scale)
        {
            cachedTransform.localScale = new Vector3 (scale, scale, scale);
        }
    }
}
