/*
 * Lookup of sprite animation models by key; AddModel replaces any model already stored under that
 * key, and GetModel throws KeyNotFoundException for an unknown key.
 */
using System.Collections.Generic;

namespace Client.Framework.Dao.Model
{
    public class SpriteAnimationMaster
    {
        private Dictionary<string, SpriteAnimationModel> modelList = new Dictionary<string, SpriteAnimationModel>();

        public SpriteAnimationMaster()
        {
        }

        public void AddModel(string key, SpriteAnimationModel model)
        {
            modelList[key] = model;
        }

        public SpriteAnimationModel GetModel(string key)
        {
            return modelList[key];
        }
    }
}
