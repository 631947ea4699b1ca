using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;


namespace Client.Game.Controller.CameraPlugin
{
	/// <summary>
	/// カメラコントローラ
	/// </summary>
	public class CameraController : SystemBehaviour
	{
#region SerializeFields

		// カメラ
		[SerializeField]
		private Camera camera = null;

#endregion
		
		// プラグイン
		private CameraPlugin currentPlugin = null;

		// プラグインリスト
		private List<CameraPlugin> pluginList = new List<CameraPlugin>();

		// ロック
		private bool locked = false;


		/// <summary>
		/// ロック設定
		/// </summary>
		/// <param name="locked">ロック</param>
		public void SetLock(bool locked)
		{
			this.locked = locked;
		}


		/// <summary>
		/// スクロール倍率設定
		/// </summary>
		/// <param name="scale">倍率</param>
		public void SetScrollScale(float scale)
		{
			// Applies to every registered plugin, not only the active one.
			pluginList.ForEach(cameraPlugin => { cameraPlugin.SetScrollScale(scale); } );
		}


		/// <summary>
		/// カメラ移動可能か
		/// </summary>
		/// <returns><c>true</c>, カメラ移動可能, <c>false</c> カメラ移動できません.</returns>
		public bool IsScrollable()
		{
			// With no plugin chosen yet this reports false instead of throwing.
			return currentPlugin == null ? false : currentPlugin.IsScrollable();
		}


		/// <summary>
		/// カメラ設定
		/// </summary>
		/// <param name="camera">カメラ</param>
		public void SetCamera(Camera camera)
		{
			this.camera = camera;
		}


		/// <summary>
		/// プラグイン追加
		/// </summary>
		/// <param name="plugin">プラグイン</param>
		public void AddPlugin(CameraPlugin plugin)
		{
			pluginList.Add(plugin);
		}


		/// <summary>
		/// プラグイン変更
		/// </summary>
		/// <param name="index">リストインデックス</param>
		/// <param name="force">外部から強制的に実行</param>
		public void ChangePlugin(int index, bool force = false)
		{
			if(!force)
			{
				// Without force, choosing the active plugin again does nothing, so it is not torn
				// down and re-initialized.
				if(pluginList[index] == currentPlugin)
					return;
			}
			
			// The outgoing plugin is shut down before the new one starts; on the first change
			// there is none.
			if(currentPlugin != null)
				currentPlugin.OnDestroy();
				
			currentPlugin = pluginList[index];
			// Receives the camera held now, so SetCamera or the serialized camera must be set
			// first.
			currentPlugin.OnInitialize(camera);
		}


		/// <summary>
		/// カメラ座標取得
		/// </summary>
		/// <returns>カメラ座標を返します.</returns>
		public Vector3 GetCameraPosition()
		{
			return camera == null ? Vector3.zero : camera.transform.localPosition;
		}


		/// <summary>
		/// 更新
		/// </summary>
		public void OnUpdate()
		{
			if(locked) return;
			// ChangePlugin must have run before the first update, because currentPlugin is not
			// null-checked here.
			currentPlugin.OnUpdate();
		}
	}
}
