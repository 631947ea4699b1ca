using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.View.Common
{
	/// <summary>
	/// The slide that steers the player: a touch sets the origin, and dragging away from it gives
	/// the direction and, up to the full length, the strength. Shown as a circle (type 0) or an
	/// arrow (type 1) where the finger went down.
	/// </summary>
	public class SlideArrowContainer : SceneSingleton<SlideArrowContainer>
	{
		[SerializeField] private GameObject circle;
		[SerializeField] private GameObject arrow;

		private int type;
		private bool sliding;
		private Vector2 origin;

		/// <summary>
		/// The drag from where the finger went down, in screen pixels; zero while nothing slides.
		/// </summary>
		public Vector2 slideVector { get; private set; }

		public void SetType(int type)
		{
			this.type = type;
		}

		public override void SetActive(bool active)
		{
			base.SetActive(active);
			if (!active)
			{
				_End();
			}
		}

		private void Update()
		{
			if (Input.touchCount == 0)
			{
				_End();
				return;
			}
			var touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began || !sliding)
			{
				sliding = true;
				origin = touch.position;
				cachedTransform.position = new Vector3(origin.x, origin.y, 0f);
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				_End();
				return;
			}
			slideVector = touch.position - origin;
			circle.SetActive(type == 0);
			arrow.SetActive(type == 1);
		}

		private void _End()
		{
			sliding = false;
			slideVector = Vector2.zero;
			circle.SetActive(false);
			arrow.SetActive(false);
		}
	}
}
