/*
 * Stage button on the map. Initialize stores the stage index and callback, writes the index label,
 * and passes its flag to UpdateButton as the open state. UpdateButton enables the button and swaps
 * in the cleared sprite when the chip is open, and it shows one star per clear level. A touch
 * reports the stage index only while the chip is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Client.Game.View.Map
{
    public class TiledButtonChip : TileChipObject
    {
        [SerializeField]
        Image image = null;

        [SerializeField]
        Text indexText = null;

        [SerializeField]
        Button button = null;

        [SerializeField]
        Sprite cleardButtonSprite = null;

        [SerializeField]
        GameObject starBaseObject = null;

        [SerializeField]
        List<GameObject> starList = null;

        /// <summary>
        /// Gates OnTouched and is set only by UpdateButton.
        /// </summary>
        bool isOpen = false;

        int stageIndex = 0;

        System.Action<int> onTouched = (int a) => { };

        public void Initialize (int stageIndex, bool isClear, int clearLevel, System.Action<int> onTouched)
        {
            this.stageIndex = stageIndex;
            this.onTouched = onTouched;
            if (indexText != null) {
                indexText.text = stageIndex.ToString ();
            }
            UpdateButton (isClear, clearLevel);
        }

        public void UpdateButton (bool isOpen, int clearLevel)
        {
            this.isOpen = isOpen;
            // A closed chip only has its button disabled, and the sprite keeps whatever it already
            // showed.
            if (isOpen) {
                if (image != null)
                    image.sprite = cleardButtonSprite;
                if (button != null) {
                    button.enabled = true;
                }
            } else {
                if (button != null) {
                    button.enabled = false;
                }
            }
            // Zero hides the whole star group; otherwise the first clearLevel stars show, so
            // clearLevel 2 with three stars shows stars 0 and 1 and hides star 2.
            if (clearLevel == 0) {
                if (starBaseObject != null) {
                    starBaseObject.SetActive (false);
                }
            } else {
                if (starBaseObject != null) {
                    starBaseObject.SetActive (true);
                }
                if (starList != null) {
                    for (int i = 0; i < starList.Count; i++) {
                        // Null entries are skipped, but they still take up an index position.
                        if (starList [i] == null) {
                            continue;
                        }
                        starList [i].SetActive (i < clearLevel);
                    }
                }
            }
        }

        public void OnTouched ()
        {
            if (isOpen == false) {
                return;
            }
            onTouched (stageIndex);
        }

        public override void SetPosition (float x, float y)
        {
            cachedTransform.localPosition = new UnityEngine.Vector3 (x * tileChipSize.x, -y * tileChipSize.y, 0f);
        }
    }
}
