/*
 * ZombieScene state whose start and destroy hooks are empty, so entering or leaving it does
 * nothing here.
 */
using UnityEngine;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Networks.Http;
using Client.Framework.Resource;
using Client.Framework.Effects;
using Client.Framework.UI;
using Client.Framework.Sounds;
using Client.Framework.UI.Dialog;
using Client.Game.Scene.Zombie.Component;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Turns;
using Client.Game.Controller.Routes;
using Client.Game.Controller.Map;
using Client.Game.Controller.Ui;
using Client.Game.View.Common;
using Client.Game.View.Route;

namespace Client.Game.Scene.Zombie.State
{
    public class SceneInit : FSMState<ZombieScene>
    {
        /// <summary>
        /// Ignores param and changes no entity fields, so entering this state leaves the scene as
        /// it was.
        /// </summary>
        public override void OnStart(object param)
        {
        }

        public override void OnDestroy()
        {
        }
    }
}
