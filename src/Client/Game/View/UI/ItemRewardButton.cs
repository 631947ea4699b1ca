/*
 * Reward entry with an item image, a label and a received marker; each setter returns without
 * effect when its reference is unassigned.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.UI
{
    public class ItemRewardButton : SystemBehaviour
    {
        [SerializeField]
        Image itemImage = null;

        [SerializeField]
        Text itemText = null;

        [SerializeField]
        GameObject getObject = null;

        [SerializeField]
        Button button = null;

        public void SetText(string text)
        {
            if (itemText == null)
            {
                return;
            }
            itemText.text = text;
        }

        public void SetItemSprite(Sprite sprite)
        {
            if (itemImage == null)
            {
                return;
            }
            itemImage.sprite = sprite;
        }

        /// <summary>
        /// Toggles only the marker object, so the image and text keep what the other setters wrote.
        /// </summary>
        public void Getted(bool active)
        {
            if (getObject == null)
            {
                return;
            }

            getObject.SetActive(active);
        }
    }
}
