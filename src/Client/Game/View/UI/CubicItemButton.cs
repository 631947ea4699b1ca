/*
 * Shop item button that shows an item sprite tinted with an HTML color, a name and a cost, then
 * restyles itself for one of three purchase states. Set must run before SetState, because every
 * state uses the base color that Set stores. A click reports the item id through onSelected, which
 * has no default handler.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Client.Game.View.UI
{
    public class CubicItemButton : SystemBehaviour
    {
        public Action<int> onSelected;

        public enum State
        {
            UnBuy,
            Buiable,
            Buied
        }

        [SerializeField]
        Button onButton = null;

        [SerializeField]
        Image itemImage = null;

        [SerializeField]
        Text itemNameText = null;

        [SerializeField]
        Image costImage = null;

        [SerializeField]
        Text costText = null;

        [SerializeField]
        GameObject frame = null;

        public int id;

        /// <summary>
        /// Tint parsed from the HTML color in Set; SetState either multiplies it or restores it.
        /// </summary>
        Color baseColor;

        public void Set(int id, Sprite itemSprite, string name, int cost, string color)
        {
            this.id = id;
            itemImage.sprite = itemSprite;
            baseColor = Utility.ColorTranslator_FromHtml(color);
            itemImage.color = baseColor;
            itemNameText.text = name;
            costText.text = cost.ToString();
        }

        public void SetState(State state)
        {
            // UnBuy greys everything: the background is set to 128/255, the item tint is
            // multiplied by that grey (pure red becomes about half-bright red), and the texts and
            // cost icon are set to 64/255.
            if (state == State.UnBuy)
            {
                float c = 128.0f / 255.0f;
                var itemColor = new Color(c ,c ,c);
                GetComponent<Image>().color = itemColor;
                itemImage.color = baseColor * itemColor;
                float c1 = 64.0f / 255.0f;
                var itemColor1 = new Color(c1, c1, c1);
                itemNameText.color = itemColor1;
                costImage.color = itemColor1;
                costText.color = itemColor1;
                
            }
            else if (state == State.Buiable)
            {
                // Buiable restores the plain tint and sets a light 222/255 background.
                float c = 222.0f / 255.0f;
                var itemColor = new Color(c, c, c);
                this.itemImage.color = baseColor;
                this.GetComponent<Image>().color = itemColor;
                itemNameText.color = Color.black;
                costText.color = Color.black;
                costImage.color = Color.black;
            }
            else if (state == State.Buied)
            {
                // Buied looks like Buiable but also hides the cost icon; no state shows it again,
                // so it stays hidden after leaving Buied.
                this.itemImage.color = baseColor;
                itemNameText.color = Color.black;
                costText.color = Color.black;
                costImage.color = Color.black;
                float c1 = 222.0f / 255.0f;
                this.GetComponent<Image>().color = new Color(c1, c1, c1);
                costImage.gameObject.SetActive(false);
            }
        }

        public void FrameActive(bool sw)
        {
            frame.SetActive(sw);
        }

        public void OnButtonClicked ()
        {
            onSelected (id);
        }
    }
}
