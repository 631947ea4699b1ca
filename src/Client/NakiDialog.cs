/*
 * Offers call choices and reports which one was picked. Show hides the Ron, Tumo and Riichi
 * buttons, then shows at most one of them, in that priority. If none of the three was offered, it
 * shows the call group instead, with each of Thi, Pon and Kan visible only if offered. OnSelect
 * closes the dialog and hands the chosen type to the callback.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Framework.Behaviours.UI;
using Client.Framework.Behaviours.UI.Buttons;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Dao.Model;
using Client.Framework.Utility;
using Client.Game.Controller.Items;
using Client.Game.Controller.Server.Response;
using Client.Game.Dialog;
using Client.Game.Model;
using Client.Game.Model.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Client
{
    public class NakiDialog : AnimationDialog
    {
        /// <summary>
        /// Values double as positions in buttonList, so the serialized list must follow this order,
        /// from Cancel at 0 through Riichi at 6.
        /// </summary>
        public enum ButtonType : int
        {
            Cancel = 0,
            Thi,
            Pon,
            Kan,
            Ron,
            Tumo,
            Riichi,
        }

        [SerializeField]
        private List<ButtonObserver> buttonList;

        [SerializeField]
        private GameObject nakiRoot;

        private System.Action<ButtonType> onSelected = (a) => { };

        /// <summary>
        /// Enum.ToObject does not check the range, so a value outside 0 to 6 yields an unnamed
        /// ButtonType.
        /// </summary>
        public ButtonType IntToButtonType(int i)
        {
            return (ButtonType)System.Enum.ToObject(typeof(ButtonType), i);
        }

        public void Show(System.Action<ButtonType> onSelected, params ButtonType[] buttons)
        {
            this.nakiRoot.SetActive(false);
            this.buttonList[(int)ButtonType.Ron].gameObject.SetActive(false);
            this.buttonList[(int)ButtonType.Tumo].gameObject.SetActive(false);
            this.buttonList[(int)ButtonType.Riichi].gameObject.SetActive(false);

            var buttonTypes = buttons.ToList();
            // Example: offering Pon and Ron shows only the Ron button, because the call group
            // holding Pon stays hidden.
            if (buttonTypes.Contains(ButtonType.Ron))
            {
                this.buttonList[(int)ButtonType.Ron].gameObject.SetActive(true);
            }
            else if (buttonTypes.Contains(ButtonType.Tumo))
            {
                this.buttonList[(int)ButtonType.Tumo].gameObject.SetActive(true);
            }
            else if (buttonTypes.Contains(ButtonType.Riichi))
            {
                this.buttonList[(int)ButtonType.Riichi].gameObject.SetActive(true);
            }
            else
            {
                this.nakiRoot.SetActive(true);
                // Positions 1 to 3 are Thi, Pon and Kan; the Cancel button at position 0 is never
                // toggled here.
                for (int i = 1; i <= 3; i++)
                {
                    this.buttonList[i].SetActive(buttonTypes.Contains(IntToButtonType(i)));
                }
            }

            this.onSelected = onSelected;
            base.Show(null);
        }

        /// <summary>
        /// The dialog closes before the callback runs, and the int is converted with
        /// IntToButtonType.
        /// </summary>
        public void OnSelect(int buttonType)
        {
            this.Close();
            this.onSelected(IntToButtonType(buttonType));
        }
    }
}
