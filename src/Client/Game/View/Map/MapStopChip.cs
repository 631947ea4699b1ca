/*
 * Map chip that runs the callback given to Initialize when touched, and places itself on the tile
 * grid with rows growing downward.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Map
{
    public class MapStopChip : TileChipObject
    {
        [SerializeField]
        Button button = null;

        System.Action onTouched = () => { };

        public void Initialize (System.Action onTouched)
        {
            this.onTouched = onTouched;
        }

        public void OnTouched ()
        {
            onTouched();
        }

        public override void SetPosition (float x, float y)
        {
            // Row y becomes -y times the chip height; for example y=3 with a chip height of 32
            // gives -96.
            cachedTransform.localPosition = new UnityEngine.Vector3 (x * tileChipSize.x, -y * tileChipSize.y, 0f);
        }
    }
}
