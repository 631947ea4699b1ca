using System.Collections.Generic;
using Client.Framework.Core;
using DG.Tweening;
using UnityEngine;


namespace Client.Game.Controller.CameraPlugin
{
	/// <summary>
	/// 固定カメラプラグイン
	/// </summary>
	public class FixCameraPlugin : CameraPlugin
	{
		// 画角
		private float targetFieldOfView = MaxFieldOfView;
		// 目標座標
		private Vector3 targetPosition;

		// いじってない時のカメラ位置
		private List<Vector3> eyePositionList = new List<Vector3>()
		{
			new Vector3(2f, 1f, 2f),
			new Vector3(-2f, 1f, -2f)
		};
		
		// 現在のキャラのインデックス
		private int currentCharaIndex = 0;
		
		// 現在のポジション番号
		private int currentPosition;
		
		// 最大画角
		private const float MaxFieldOfView = 60f;
		
		// Y回転オフセット
		private const float OffsetY = 0.2f;



		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="camera">カメラ</param>
		public override void OnInitialize(Camera camera)
		{
			base.OnInitialize(camera);
			// Starts from the camera's current field of view rather than MaxFieldOfView.
			targetFieldOfView = camera.fieldOfView;
			// The instance stays in the controller's list, so the last chosen viewpoint comes back
			// on reactivation.
			UpdatePosition(currentPosition);
			
			OnUpdate();
		}
		
		
		/// <summary>
		/// 更新
		/// </summary>
		public override void OnUpdate()
		{
			
		}
		
		
		/// <summary>
		/// 破棄
		/// </summary>
		public override void OnDestroy()
		{
			
		}
		
		
		/// <summary>
		/// 表示タイプ設定
		/// </summary>
		/// <param name="type">カメラ位置タイプ</param>
		public override void SetType(int type)
		{
			// The type is used directly as an index into eyePositionList.
			UpdatePosition(type);
		}


		/// <summary>
		/// 座標更新
		/// </summary>
		/// <param name="index">座標リストIndex</param>
		private void UpdatePosition(int index)
		{
			currentPosition = index;
			// Only 0 and 1 are valid; any other index throws.
			cameraTransform.localPosition = eyePositionList[index];
		}
	}
}
