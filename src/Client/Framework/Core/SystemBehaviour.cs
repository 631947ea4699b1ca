using UnityEngine;

namespace Client.Framework.Core
{
	/// <summary>
	/// Base of the project's behaviours: the transform and game object are cached, and Initialize is
	/// called by the owner, not by Unity.
	/// </summary>
	public class SystemBehaviour : MonoBehaviour
	{
		private Transform _cachedTransform;
		private GameObject _cachedGameObject;

		public Transform cachedTransform
		{
			get
			{
				if (_cachedTransform == null)
				{
					_cachedTransform = transform;
				}
				return _cachedTransform;
			}
		}

		public GameObject cachedGameObject
		{
			get
			{
				if (_cachedGameObject == null)
				{
					_cachedGameObject = gameObject;
				}
				return _cachedGameObject;
			}
		}

		public virtual void Initialize()
		{
		}

		public virtual void SetActive(bool active)
		{
			cachedGameObject.SetActive(active);
		}

		public bool IsActive()
		{
			return cachedGameObject.activeSelf;
		}

		/// <summary>
		/// Resets the local position, rotation and scale, as a pooled object needs before reuse.
		/// </summary>
		public void InitializeTransform()
		{
			cachedTransform.localPosition = Vector3.zero;
			cachedTransform.localRotation = Quaternion.identity;
			cachedTransform.localScale = Vector3.one;
		}
	}
}
