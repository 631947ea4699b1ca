/*
 * Inventory row that shows an item's sprite, name, comment and time label, and reports its index
 * and displayed name when clicked.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Client.Game.View.UI
{
    public class InventoryButtonList : SystemBehaviour
    {

        public Action<int, string> onClicked = (int a, string b) => { };

        [SerializeField]
        Image topImage = null;

        [SerializeField]
        Text itemText = null;

        [SerializeField]
        Text commentText = null;

        [SerializeField]
        Text restDayText = null;

        int index = 0;

        public void SetIndex(int index)
        {
            this.index = index;
        }

        public void SetSprite(Sprite img)
        {
            topImage.sprite = img;
        }

        public void SetText(string itemName, int count, string comment, string time)
        {
            itemText.text = itemName;
            // A count above 1 is added to the name, so "Potion" with 3 becomes "Potionx3"; a count
            // of 0 or 1 shows the bare name.
            if (count > 1)
            {
                itemText.text += ("x" + count.ToString());
            }
            commentText.text = comment;

            restDayText.text = time;
        }

        public void OnButtonClicked()
        {
            // Sends the label text, so any count suffix is included.
            onClicked (index, itemText.text);
        }
    }
}
