/*
 * TextDialog variant that also shows an image for the stage's clear type.
 */
using System.Collections.Generic;
using Client.Framework.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    public class StartDialog : TextDialog
    {

        [SerializeField]
        private Image itemImage;

        [SerializeField]
        private List<Sprite> itemListPrefab;

        public void SetClearType(PuzzleParam.ClearType clearType)
        {
            // The enum value is used directly as a list index, so the sprite order must follow the
            // ClearType order.
            this.itemImage.sprite = this.itemListPrefab [(int)clearType];
        }
    }
}
