using Client.Framework.Core;
using Client.Game.Model;
using Client.Game.View.Dungeon;
using UnityEngine;


namespace Client.Game.Controller.Dungeon
{
    /// <summary>
    /// ジョブ一覧スクロールコントローラー
    /// </summary>
    public class JobController : SystemBehaviour
    {
        /// <summary>
        /// ジョブのスクロール一覧
        /// </summary>
        [SerializeField]
        private JobScrollContainer JobScrollContainer;
    }
}
