using Client.Framework.Core;

namespace Client.Framework.Behaviours.UI
{
	/// <summary>
	/// A button that its dialog shows or hides.
	/// </summary>
	public class ButtonObserver : SystemBehaviour
	{
	}
}
