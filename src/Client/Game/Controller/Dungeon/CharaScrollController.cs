using System.Collections.Generic;
using Client.Framework.Core;
using Client.Game.Model;
using Client.Game.View.Dungeon;
using UnityEngine;


namespace Client.Game.Controller.Dungeon
{
    /// <summary>
    /// キャラクタ一覧スクロールコントローラー
    /// </summary>
    public class CharaScrollController : SystemBehaviour
    {
		/// <summary>
		/// レべルアップタッチ時のコールバック登録
		///
		/// int: uniqueId
		/// int: 追加Level
		/// </summary>
		[HideInInspector]
		public System.Action<int, int> onTouchedLevelUp = (uniqId, addLevel) => {};


        /// <summary>
        /// キャラクターのスクロール一覧
        /// </summary>
        [SerializeField]
		private CharaScrollContainer charaScrollContainer;


        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(List<CharaActorModel> modelList)
        {
			// The handler is set before Initialize so the container has it from the start.
			charaScrollContainer.onTouchedLevelUp = OnTouchedLevelUp; 
			charaScrollContainer.Initialize(modelList);
        }

		
		/// <summary>
		/// パーツ更新
		/// </summary>
		/// <param name="uniqId">ユニークID</param>
		/// <param name="model">モデル</param>
		public void UpdateParam(int uniqId, CharaActorModel model)
		{
			charaScrollContainer.UpdateParam(uniqId, model);
		}
		 

		/// <summary>
		/// スクロールレべルアッププールボタンコールバック
		/// </summary>
		/// <param name="uniqId"></param>
		private void OnTouchedLevelUp(int uniqId, int addLevel)
		{
			// The default is an empty lambda, so this does nothing without a subscriber. Setting
			// the field to null would make this call throw.
			onTouchedLevelUp(uniqId, addLevel);
		}
    }
}
