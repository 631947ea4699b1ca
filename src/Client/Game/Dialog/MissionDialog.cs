/*
 * Base class for mission dialogs. It holds the shared title text, the initialize flag and the
 * onSelected callback, and declares virtual hooks that do nothing here, so a subclass overrides
 * only the ones it needs. Show passes straight through to the animated dialog's Show.
 */
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Utility;
using Client.Game.Controller.Items;
using Client.Game.Model;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Client.Game.Controller.Actor;
using Client.Game.View.Objects;
using Client.Game.Controller.Server.Response;
using Client.Framework.Core;
using Client.Game.Controller.Server.Request;
using Client.Game.Scene;
using Client.Framework.Behaviours.UI.Buttons;
using Client.Game.View.Map;
using Client.Game.View.UI;

namespace Client.Game.Dialog
{
    public class MissionDialog : AnimationDialog
    {
        [SerializeField]
        protected Text titleText;

        /// <summary>
        /// Protected so that subclasses can use it to make their Initialize body run only once.
        /// </summary>
        protected bool initalize;

        public System.Action onSelected = () => { };

        public virtual void Initialize()
        {
        }

        public virtual void Show(System.Action onClosed)
        {
            base.Show(onClosed);
        }

        public virtual void UpdateStageInfomation()
        {
        }

        public virtual void SetCharaIndex(int index)
        {
        }

        public virtual void SetReward(int stageIndex, int productId)
        {
        }

        public virtual void SetPosition(int index)
        {
        }

        public virtual void SetClearIndex(int index)
        {
        }

        public virtual void SetGettedIndex(int index)
        {
        }
    }
}
