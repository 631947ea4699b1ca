/*
 * Eases the camera toward a weighted average of the living characters' positions. OnInitialize
 * stores the camera and updates at once, so the character list should be set before activation or
 * the camera stays put. The camera keeps a fixed z and sits a constant offset below the target's
 * y.
 */
using System.Collections.Generic;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Dungeon;
using UnityEngine;


namespace Client.Game.Controller.CameraPlugin
{
	/// <summary>
	/// キャラクターカメラプラグイン
	/// </summary>
	public class CharactorCameraPlugin : CameraPlugin
	{
		// カメラ座標Z
		private const float basePositionZ = -10f;
		// カメラ座標Yのオフセット
		private const float offsetY = -1.6f;


		// キャラクターリスト
		private List<CharaActor> charaActorList;
		// エネミーリスト
		private List<EnemyActor> enemyActorList;

		// 対象のキャラ、敵の座標
		private Vector3 cameraPosition;
		// キャラと敵の位置に合わせたサイズを設定する
		private float zoomSize;

		/// <summary>
		/// キャラ設定
		/// </summary>
		/// <param name="charaList">キャラリスト</param>
		public void SetCharaActorList(List<CharaActor> charaList)
		{
			charaActorList = charaList;
		}


		/// <summary>
		/// エネミー設定
		/// </summary>
		/// <param name="enemyList">エネミーリスト</param>
		public void SetEnemyActorList(List<EnemyActor> enemyList)
		{
			enemyActorList = enemyList;
		}
		
		
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="camera">カメラ</param>
		public override void OnInitialize(Camera camera)
		{
			base.OnInitialize(camera);
			OnUpdate();
		}


		/// <summary>
		/// 更新
		/// </summary>
		public override void OnUpdate()
		{
			if(charaActorList == null)
				return;

			Vector3 pos = new Vector3();
			int count = 0;
			// Weights start at the list size and fall by one per living character, so three alive
			// at x 0, 3, 6 weigh 3, 2, 1, giving x 12/6 = 2.
			int weight = charaActorList.Count;

			foreach(CharaActor chara in charaActorList)
			{
				if(!chara.IsAlive()) continue;
				pos += chara.cachedTransform.localPosition * weight;
				count += weight;
				weight--;
			}

			// With nobody alive the camera stays put, which also avoids dividing by zero.
			if(count == 0)
				return;

			// Moves a fifth of the remaining gap per update, so the camera eases in rather than
			// snapping.
			Vector3 delta = (pos / count - cameraPosition) * 0.2f;
			cameraPosition += delta;

			camera.transform.localPosition = new Vector3(cameraPosition.x, cameraPosition.y + offsetY, basePositionZ);
		}
		
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void OnDestroy()
		{
			
		}
	}
}
