/*
 * EventTrigger subclass that overrides the three drag callbacks; begin and drag do nothing, and
 * ending a drag only writes a debug log message.
 */
using Client.Framework.Core;
using Client.Game.Controller.Dungeon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Client.Game.View.UI
{
    public class FreePositionButton : EventTrigger
    {
        public override void OnBeginDrag(PointerEventData data)
        {
        }

        public override void OnDrag(PointerEventData data)
        {
        }

        public override void OnEndDrag(PointerEventData data)
        {
            Debug.Log("OnEndDrag called.");
        }
    }
}
