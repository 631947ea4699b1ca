/*
 * The pinch states that InputManager steps through as a second touch starts and ends.
 */
namespace Client.Framework.InputDevice
{
	public enum PinchPhase
	{
		None,
		Began,
		Moved,
		Ended,
	}
}
