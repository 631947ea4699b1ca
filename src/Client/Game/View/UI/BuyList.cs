/*
 * List row for an item that can be bought. SetText stores a key and fills whichever labels are
 * assigned, and a button click passes that key to onSelected.
 */
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;
using System;
using Client.Game.Model.Data.VO.UI;

namespace Client.Game.View.UI
{
    public class BuyList : SystemBehaviour
    {
        /// <summary>
        /// Must be assigned before any click, because it has no default handler and invoking it
        /// while unassigned throws.
        /// </summary>
        public Action<string> onSelected ;

        [SerializeField]
        Button onButton = null;

        [SerializeField]
        Text itemText = null;

        [SerializeField]
        Text commentText = null;

        [SerializeField]
        Text prizeText = null;

        /// <summary>
        /// Stays null until SetText runs, so a click before then passes null.
        /// </summary>
        string key = null;

        public void SetText (string key, string itemName, string comment, string prize)
        {
            this.key = key;
            if (itemText != null) {
                itemText.text = itemName;
            }
            if (commentText != null) {
                commentText.text = comment;
            }
            if (prizeText != null) {
                prizeText.text = prize;
            }
        }

        public void OnButtonClicked ()
        {
            onSelected (key);
        }
    }
}
