using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.View
{
	/// <summary>
	/// The arrow under the player's actor that points where the slide steers it.
	/// </summary>
	public class HumanInputArrow : SystemBehaviour
	{
		public void SetDirection(Vector3 screenDirection)
		{
			float angle = Mathf.Atan2(screenDirection.y, screenDirection.x) * Mathf.Rad2Deg;
			cachedTransform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
}
