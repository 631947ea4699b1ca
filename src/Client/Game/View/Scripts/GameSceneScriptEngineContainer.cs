/*
 * Connects the script engine to the stage scene's UI. Text resolves the script's text to a
 * localized string, HideText clears it, SetTouchable toggles one object, and OpenDialog picks a
 * dialog by arg1. Initialize must run before an ItemDialog command so that itemDialog is set. End
 * calls the base first, then hides the text and sets touchable off.
 */
using System;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.Scripts;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Infection;
using Client.Game.Model.Master;
using Client.Game.View.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Scripts
{
	/// <summary>
	/// The stage scene's script hooks: the tutorial text, blocking touches while it shows, and the
	/// dialogs it opens (the common ones, or the fast-start item dialog).
	/// </summary>
	public class GameSceneScriptEngineContainer : ScriptEngineContainer
	{
		[SerializeField] private Text centerText;
		[SerializeField] private GameObject touchableObject;

		private StageStartDialog itemDialog;

		public void Initialize(StageStartDialog itemDialog)
		{
			this.itemDialog = itemDialog;
			base.Initialize();
		}

		public override void Text(ScriptCommandModel script, Action onFinish)
		{
			// The script text goes through ScriptVar's ReplaceString first, and its result is the
			// key given to the localizer.
			var key = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.text);
			centerText.gameObject.SetActive(true);
			centerText.text = GameSingleton<LocalizeManager>.Instance.GetText(key);
			// onFinish runs at once, on this frame; the text stays shown until HideText or End.
			onFinish();
		}

		public override void HideText()
		{
			centerText.text = string.Empty;
			centerText.gameObject.SetActive(false);
		}

		public override void SetTouchable(bool active)
		{
			touchableObject.SetActive(active);
		}

		public override void OpenDialog(ScriptCommandModel script)
		{
			var message = GameSingleton<LocalizeManager>.Instance.GetText(script.arg2);
			// Any arg1 other than these two opens nothing, though the message is still looked up.
			if (script.arg1 == "OkDialog")
			{
				SceneSingleton<DialogManager>.Instance.ShowOkDialog(string.Empty, message);
			}
			else if (script.arg1 == "ItemDialog")
			{
				// The fast-item count is read from PlayerPrefsEx with 0 as its default, and the
				// dialog's result is ignored.
				itemDialog.Show(StageInfo.Instance.GetCurrentStage(), PlayerPrefsEx.GetInt(GameConfig.SaveKey.FastItemCount.ToString(), 0), result => { });
			}
		}

		public override void End()
		{
			base.End();
			HideText();
			SetTouchable(false);
		}
	}
}
