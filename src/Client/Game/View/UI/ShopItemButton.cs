/*
 * Shop row that shows an item's sprite, name, comment, availability label and a price marked as
 * coins or gems; a click reports the index given by SetIndex.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Client.Game.View.UI
{
    public class ShopItemButton : SystemBehaviour
    {
        public Action<int> onClicked = (int a) => { };

        [SerializeField]
        Image topImage = null;

        [SerializeField]
        Text itemText = null;

        [SerializeField]
        Text commentText = null;

        [SerializeField]
        Text restDayText = null;

        [SerializeField]
        GameObject gemImage = null;

        [SerializeField]
        GameObject coinImage = null;

        [SerializeField]
        Text priceText = null;

        int index;

        public void SetIndex(int index)
        {
            this.index = index;
        }

        public void SetSprite(Sprite img)
        {
            topImage.sprite = img;
        }

        public void SetText(string itemName, int count, int saleCount, string comment, bool alldays)
        {
            itemText.text = itemName;
            commentText.text = comment;
            // A count above 1 is added to the name, so a count of 2 adds "x2".
            if (count > 1)
            {
                itemText.text += string.Format("x{0}", count);
            }
            // The availability label first depends on alldays, but a saleCount from 1 to 100
            // replaces it with a label that contains the count; 0, negatives and values over 100
            // keep the alldays label.
            restDayText.text = alldays ? "いつでも" : "本日限り";
            if (1 <= saleCount && saleCount <= 100)
            {
                restDayText.text = string.Format("1日{0}個限定", saleCount);
            }
        }

        /// <summary>
        /// The coin and gem icons are exclusive, so each price setter shows one and hides the
        /// other.
        /// </summary>
        public void SetCoinPrice(int price)
        {
            gemImage.SetActive(false);
            coinImage.SetActive(true);

            priceText.text = price.ToString();
        }

        public void SetGemPrice(int price)
        {
            gemImage.SetActive(true);
            coinImage.SetActive(false);

            priceText.text = price.ToString();
        }

        public void OnButtonClicked()
        {
            onClicked(index);
        }
    }
}
