using UnityEngine;


namespace Client.Game.Controller.CameraPlugin
{
	/// <summary>
	/// カメラプラグイン基底クラス
	/// </summary>
	public class CameraPlugin
	{
		// バケット最低高さ
		private const float bucketMinHeight = 0.62f;
		// バケット最高高さ
		private const float bucketMaxHeight = 0.8f;

		// カメラ
		protected Camera camera = null;
		// カメラトランスフォーム
		protected Transform cameraTransform = null;
		// スクロール倍率
		protected float scrollScale = 1f;

		// Fieldサイズ変更時のカメラ位置変更の割合
		public float fieldPer = 1;

		// バケット座標
		private static readonly Vector3 bucketPosition = new Vector3(2f, 0.7f, 2f);
		// バケット時のFOV
		private static readonly float bucketFieldOfView = 45;


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="camera">Camera.</param>
		
		public virtual void OnInitialize(Camera camera)
		{
			this.camera = camera;
			// Cached for subclasses, so the camera passed in must not be null.
			cameraTransform = this.camera.transform;
		}

		
		/// <summary>
		/// 更新
		/// </summary>
		public virtual void OnUpdate()
		{
			
		}
		
		
		/// <summary>
		/// 破棄
		/// </summary>
		public virtual void OnDestroy()
		{
			
		}
		
		
		/// <summary>
		/// 表示タイプ設定
		/// </summary>
		/// <param name="type">表示タイプ</param>
		public virtual void SetType(int type)
		{
			
		}
		
		
		/// <summary>
		/// スクロール倍率設定
		/// </summary>
		/// <param name="scale">倍率</param>
		public virtual void SetScrollScale(float scale)
		{
			scrollScale = scale;
		}
		
		
		/// <summary>
		/// スクロール可能か
		/// </summary>
		/// <returns><c>true</c>, カメラ移動可能, <c>false</c> カメラ移動できません.</returns>
		public virtual bool IsScrollable()
		{
			// Plugins without an override never allow scrolling.
			return false;
		}
	}
}
