using System;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;

namespace Client.Framework.Native
{
	/// <summary>
	/// The device's own alert; shown here through the scene's OK dialog.
	/// </summary>
	public class NativeDialogManager : GameSingleton<NativeDialogManager>
	{
		public void ShowSubmitDialog(string message, Action<int> onSubmit)
		{
			SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, message, () => onSubmit((int)DialogManager.Result.Yes));
		}
	}
}
