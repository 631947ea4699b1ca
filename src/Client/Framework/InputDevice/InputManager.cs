using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.InputDevice
{
	/// <summary>
	/// The touch of this frame: its count, the first touch's phase and positions, and a two-finger
	/// pinch with its change in distance.
	/// </summary>
	public class InputManager : GameSingleton<InputManager>
	{
		public enum Touch
		{
			None,
			Began,
			Moved,
			Stationary,
			Ended,
		}

		private int frame = -1;
		private int _touchCount;
		private Touch _phase;
		private PinchPhase _pinchPhase;
		private float _pinchDeltaDistance;
		private float pinchDistance;

		public int touchCount
		{
			get { Refresh(); return _touchCount; }
		}

		public Touch phase
		{
			get { Refresh(); return _phase; }
		}

		public PinchPhase pinchPhase
		{
			get { Refresh(); return _pinchPhase; }
		}

		public float pinchDeltaDistance
		{
			get { Refresh(); return _pinchDeltaDistance; }
		}

		/// <summary>
		/// Where the touch is in the world seen by the scene's main camera.
		/// </summary>
		public Vector3 GetTouchPosition(int index)
		{
			return GetTouchScreenPosition(index, Camera.main);
		}

		/// <summary>
		/// Where the touch is in the world seen by the given camera.
		/// </summary>
		public Vector3 GetTouchScreenPosition(int index, Camera camera)
		{
			Vector2 screen = Input.GetTouch(index).position;
			return camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, -camera.transform.position.z));
		}

		/// <summary>
		/// The object with a 2D collider under the first touch, or null.
		/// </summary>
		public GameObject GetTouchGameObject()
		{
			if (touchCount == 0)
			{
				return null;
			}
			Collider2D hit = Physics2D.OverlapPoint(GetTouchPosition(0));
			return hit != null ? hit.gameObject : null;
		}

		private void Refresh()
		{
			if (frame == Time.frameCount)
			{
				return;
			}
			frame = Time.frameCount;
			_touchCount = Input.touchCount;
			_phase = _touchCount == 0 ? Touch.None : ToPhase(Input.GetTouch(0).phase);
			if (_touchCount >= 2)
			{
				float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
				bool pinching = _pinchPhase == PinchPhase.Began || _pinchPhase == PinchPhase.Moved;
				_pinchDeltaDistance = pinching ? distance - pinchDistance : 0f;
				_pinchPhase = pinching ? PinchPhase.Moved : PinchPhase.Began;
				pinchDistance = distance;
			}
			else
			{
				bool pinching = _pinchPhase == PinchPhase.Began || _pinchPhase == PinchPhase.Moved;
				_pinchPhase = pinching ? PinchPhase.Ended : PinchPhase.None;
				_pinchDeltaDistance = 0f;
			}
		}

		private static Touch ToPhase(TouchPhase phase)
		{
			switch (phase)
			{
				case TouchPhase.Began:
					return Touch.Began;
				case TouchPhase.Moved:
					return Touch.Moved;
				case TouchPhase.Stationary:
					return Touch.Stationary;
				default:
					return Touch.Ended;
			}
		}
	}
}
