/*
 * Describes one sprite animation: sprite names in frame order, per-frame horizontal and vertical
 * flip flags, a frame interval and a play type. One constructor applies the same flips to every
 * frame; the other takes the lists as given.
 */
using System.Collections.Generic;
using System.Linq;

namespace Client.Framework.Dao.Model
{
    public class SpriteAnimationModel
    {
        public string key;
        public float interval;
        public PlayType playType;
        public List<string> spriteNameList;
        public List<bool> flipXList;
        public List<bool> flipYList;

        public SpriteAnimationModel(string key, float interval, PlayType playType, bool flipX, bool flipY, params string[] spriteNames)
        {
            this.key = key;
            this.interval = interval;
            this.playType = playType;
            spriteNameList = spriteNames.ToList();

            flipXList = new List<bool>();
            flipYList = new List<bool>();

            // Adds one flip entry per sprite name, so all three lists have the same length.
            for (var i = 0; i < spriteNameList.Count; i++)
            {
                flipXList.Add(flipX);
                flipYList.Add(flipY);
            }
        }

        public SpriteAnimationModel(string key, float interval, PlayType playType, List<bool> flipXList , List<bool> flipYList  , List<string> spriteNameList)
        {
            this.key = key;
            this.interval = interval;
            this.playType = playType;
            // The lists are stored as given, not copied, so later changes by the caller show up
            // here.
            this.spriteNameList = spriteNameList;
            this.flipXList = flipXList;
            this.flipYList = flipYList;
        }

        public enum PlayType
        {
            Once,
            Loop,
            Return
        }
    }
}
