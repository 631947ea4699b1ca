using Client.Framework.Core;
using UnityEngine.UI;

namespace Client.Framework.Behaviours.UI
{
	/// <summary>
	/// A button that stays on screen: SetActive turns whether it can be pressed on or off.
	/// </summary>
	public class ButtonInteractObserver : SystemBehaviour
	{
		private Button _button;

		private Button button
		{
			get
			{
				if (_button == null)
				{
					_button = GetComponent<Button>();
				}
				return _button;
			}
		}

		public override void SetActive(bool active)
		{
			button.interactable = active;
		}
	}
}
