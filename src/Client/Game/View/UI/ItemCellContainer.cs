/*
 * Equipment grid cell that shows level or name text, an item sprite, rarity stars, a frame and a
 * new-item marker. SetItemData stores the equipment type and id that a click passes to onClicked,
 * and the display setters work independently of it.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Client.Game.Model.Master;

namespace Client.Game.View.UI
{
    public class ItemCellContainer : SystemBehaviour
    {
        [SerializeField]
        Text levelText = null;

        [SerializeField]
        Image itemImage = null;

        [SerializeField]
        Image frameImage = null;

        [SerializeField]
        Transform starRoot = null;

        [SerializeField]
        List<GameObject> starList = null;

        [SerializeField]
        GameObject newObject = null;

        [SerializeField]
        Sprite normalFrame = null;

        [SerializeField]
        Sprite silverFrame = null;

        [SerializeField]
        Sprite goldFrame = null;

        EquipmentModel.EquipmentType type;

        int itemId;

        /// <summary>
        /// Starts as a no-op, so a click before a handler is set does nothing.
        /// </summary>
        public System.Action<EquipmentModel.EquipmentType, int> onClicked = (EquipmentModel.EquipmentType a, int b) => { };

        public void SetItemData(EquipmentModel.EquipmentType type, int itemId)
        {
            this.type = type;
            this.itemId = itemId;
        }

        public void SetName(string text)
        {
            levelText.text = text;
        }

        /// <summary>
        /// A negative level clears the label, while 0 and above show "Lv" plus the number, such as
        /// "Lv12"; SetName writes to the same label.
        /// </summary>
        public void SetLevel(int level)
        {
            if (level < 0)
            {
                levelText.text = string.Empty;
            }
            else
            {
                levelText.text = "Lv" + level.ToString();
            }
        }

        public void SetImage(Sprite sprite)
        {
            itemImage.sprite = sprite;
        }

        public void SetRarity(int rarity)
        {
            // Shows the first rarity stars, so a rarity above the list size shows all of them and
            // 0 or less shows none.
            for (int i = 0; i < starList.Count; i++)
            {
                starList [i].SetActive(i < rarity);
            }

            // An even rarity puts the star row at x -10 and an odd one at x 0, while y and z are
            // kept.
            if (rarity % 2 == 0)
            {
                starRoot.localPosition = new Vector3(-10f, starRoot.localPosition.y, starRoot.localPosition.z);
            }
            else
            {
                starRoot.localPosition = new Vector3(0f, starRoot.localPosition.y, starRoot.localPosition.z);
            }

            // Exactly 4 gives the silver frame, 5 or more gives gold, and anything else (3, 0,
            // negatives) gives the normal frame.
            if (rarity == 4)
            {
                frameImage.sprite = silverFrame;
            }
            else if (rarity >= 5)
            {
                frameImage.sprite = goldFrame;
            }
            else
            {
                frameImage.sprite = normalFrame;
            }
        }

        public void SetNew(bool active)
        {
            newObject.SetActive(active);
        }

        public void OnClick()
        {
            onClicked(type, itemId);
        }
    }
}
