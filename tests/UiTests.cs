/*
 * Exercises dialogs, sound settings and localized text through their singletons and scene objects,
 * stepping frames with Engine and entering input with HostUI. Dialog tests collect every callback
 * result in a list and then check the whole sequence, so a missing or repeated answer shows up as
 * a mismatch. Dialogs are given about 20 frames to close before their active state is checked.
 */
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Framework.Behaviours.UI;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.Sounds;
using Client.Framework.UI.Dialog;
using Client.Game.Dialog;
using Client.Game.View.Dialog;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class UiTests : EngineTest
	{
		[Fact]
		public void YesNoDialogAnswersOnceWithYesAsOne()
		{
			var results = new List<int>();
			var dialogs = SceneSingleton<DialogManager>.Instance;
			dialogs.ShowYesNoDialog("", "Retry?", results.Add);
			Engine.Frames(2);
			Assert.True(dialogs.IsActive());
			// The yes button is tapped twice, once through each helper, yet only a single 1 is
			// recorded, so a dialog answers once.
			Tap("yesButton");
			HostUI.Tap(GameObject.Find("yesButton"));
			Engine.Frames(20);
			Assert.Equal(new[] { 1 }, results);
			Assert.False(dialogs.IsActive(true));
			// A closed dialog leaves no yesButton in the scene.
			Assert.Null(GameObject.Find("yesButton"));
			dialogs.ShowYesNoDialog("", "Quit?", results.Add);
			Engine.Frames(2);
			Tap("noButton");
			Engine.Frames(20);
			Assert.Equal(new[] { 1, 0 }, results);
		}

		[Fact]
		public void InputDialogReturnsTheTypedTextAndTheBackKeyCancels()
		{
			var results = new List<(int, string)>();
			var dialogs = SceneSingleton<DialogManager>.Instance;
			dialogs.ShowInputDialog("Gift code?", "", (r, t) => results.Add((r, t)));
			Engine.Frames(2);
			// Type returns true when the text reaches the open dialog's field.
			Assert.True(HostUI.Type("2018"));
			Tap("decideButton");
			Engine.Frames(20);
			Assert.Equal(new[] { (1, "2018") }, results);
			dialogs.ShowInputDialog("Gift code?", "x", (r, t) => results.Add((r, t)));
			// An OK dialog now sits above the input dialog, which was opened with default text
			// "x".
			dialogs.ShowOkDialog("", "Hello");
			Engine.Frames(2);
			// The first close dismisses only the top OK dialog, so the manager stays active.
			dialogs.CurrentDialogClose();
			Engine.Frames(20);
			Assert.True(dialogs.IsActive());
			// The second close cancels the input dialog, which reports 0 together with its default
			// text.
			dialogs.CurrentDialogClose();
			Engine.Frames(20);
			Assert.Equal((0, "x"), results.Last());
			Assert.False(dialogs.IsActive(true));
		}

		[Fact]
		public void SoundVolumesAreSavedAndLoadedAgain()
		{
			var sound = GameSingleton<SoundManager>.Instance;
			sound.volume.BGM = 0.5f;
			sound.volume.SE = 0.25f;
			// Volumes changed before Reset come back from the new instance; Voice was never set
			// and reads 1.
			Engine.Reset();
			sound = GameSingleton<SoundManager>.Instance;
			Assert.Equal(0.5f, sound.volume.BGM);
			Assert.Equal(0.25f, sound.volume.SE);
			Assert.Equal(1f, sound.volume.Voice);
		}

		[Fact]
		public void LocalizedTextsAreFormattedAndUnknownKeysAreEmpty()
		{
			var texts = GameSingleton<LocalizeManager>.Instance;
			texts.Initialize();
			// The number 12 is placed into the template; an unknown key yields an empty string
			// rather than throwing.
			Assert.Equal("Infect 12 people!", texts.GetText("MAIN_TELOP_MISSION_PER", 12));
			Assert.Equal("", texts.GetText("NO_SUCH_KEY"));
			Assert.False(texts.IsExist("NO_SUCH_KEY"));
			Assert.Equal("en", texts.GetCurrentShortLang());
		}

		[Fact]
		public void FailedAndHeartHealDialogsShownWithoutACallbackTakeTheirButtons()
		{
			var failed = Engine.BuildSceneObject<FailedDialog>();
			failed.Show();
			// With no callback given, clicking a button must not throw, and both dialogs remain
			// active.
			failed.OnClickRetry();
			var heal = Engine.BuildSceneObject<HeartHealDialog>();
			heal.Show();
			heal.OnClickCancel();
			Assert.True(failed.IsActive() && heal.IsActive());
		}

		[Fact]
		public void GameDialogsOpenFromShowAndReportTheButtonPressed()
		{
			var answers = new List<string>();
			var review = Engine.BuildSceneObject<ReviewDialog>();
			review.Show(() => answers.Add("yes"), () => answers.Add("later"), () => answers.Add("never"));
			Assert.True(review.IsActive());
			// Cancel on the review dialog reports "later", the first entry in answers.
			review.Cancel();
			Engine.Frames(20);
			Assert.False(review.gameObject.activeSelf);

			var evaluate = Engine.BuildSceneObject<EvaluateDialog>();
			evaluate.Show(r => answers.Add("evaluate" + r));
			evaluate.OnClickLater();

			var failed = Engine.BuildSceneObject<FailedDialog>();
			failed.Show(r => answers.Add(r.ToString()));
			failed.OnClickRetry();
			Assert.True(failed.IsActive());

			var naki = Engine.BuildSceneObject<NakiDialog>();
			var buttons = Enumerable.Range(0, 7).Select(i => Engine.BuildSceneObject<ButtonObserver>()).ToList();
			// buttonList is private, so it is filled by reflection with seven observers before
			// Show uses it.
			typeof(NakiDialog).GetField("buttonList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(naki, buttons);
			naki.Show(b => answers.Add(b.ToString()), NakiDialog.ButtonType.Pon, NakiDialog.ButtonType.Kan);
			// Asking for Pon and Kan activates the second and third buttons while the one before
			// them stays hidden.
			Assert.Equal(new[] { false, true, true }, buttons.Skip(1).Take(3).Select(b => b.gameObject.activeSelf));
			// Selecting index 2 reports Pon.
			naki.OnSelect(2);

			var input = Engine.BuildSceneObject<DeviceChangeInputPasswordDialog>();
			input.Show(p => answers.Add("password " + p), () => answers.Add("no"));
			Engine.Frames(2);
			HostUI.Type("A1B2");
			input.OnClickDecide();

			var show = Engine.BuildSceneObject<DeviceChangeShowPasswordDialog>();
			show.Show("C3D4", () => answers.Add("shown"));
			Assert.Equal("C3D4", show.GetComponentsInChildren<Text>().First(t => t.name == "passwordText").text);
			// OK is pressed twice, yet "shown" appears once in the final list.
			show.OnClickOk();
			show.OnClickOk();
			Engine.Frames(20);
			Assert.Equal(new[] { "later", "evaluate3", "Retry", "Pon", "password A1B2", "shown" }, answers);
		}
	}
}
