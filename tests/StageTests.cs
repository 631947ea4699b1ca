using System.Linq;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Scene.Zombie;
using Headless;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StageTests : SceneTest
	{
		static ZombieScene Stage => Object.FindObjectOfType<ZombieScene>();

		static string StageState => Stage.fsmController.CurrentState.stateName;

		/// <summary>Taps the screen, as the tutorial's texts wait for.</summary>
		static void TapScreen()
		{
			HostInput.Touch(320, 568);
			Engine.Frames(2);
			HostInput.Release();
			Engine.Frames(30);
		}

		/// <summary>Slides the finger from the screen's middle toward the nearest person, as a player leads the zombie.</summary>
		static void LeadToNearestPerson()
		{
			var manager = SceneSingleton<HumanActorManager>.Instance;
			var leader = manager.inputActor;
			var person = manager.actorList.Where(a => a.color == HumanActor.Color.White && !a.invincible)
				.OrderBy(a => (a.currentDataPosition - leader.currentDataPosition).sqrMagnitude).FirstOrDefault();
			if (person == null)
			{
				Engine.Seconds(0.3f);
				return;
			}
			var d = (person.currentDataPosition - leader.currentDataPosition).normalized;
			HostInput.Drag(320, 568, 320 + (d.x - d.y) * 60, 568 - (d.x + d.y) * 30);
			while (HostInput.Pending) Engine.Frame();
			Engine.Seconds(0.3f);
			HostInput.Release();
			Engine.Frames(2);
		}

		[Fact]
		public void TheFirstStageIsPlayedFromTheTitleAndItsClearOpensTheNext()
		{
			Load("TitleScene");
			Object.FindObjectOfType<Client.Game.Scene.TitleScene>().OnPlayButtonClick();
			Engine.Seconds(12f);
			Assert.Equal("ZombieScene", Engine.ActiveScene);
			Assert.Equal(1, Stage.currentStage);

			for (int i = 0; i < 20 && StageState != "Idle"; i++) TapScreen();
			Assert.Equal("Idle", StageState);
			for (int i = 0; i < 200 && StageState == "Idle"; i++) LeadToNearestPerson();
			Engine.Seconds(3f);
			Assert.Equal("Result", StageState);
			Assert.Equal(1, Stage.clearFlag);
			Assert.True(SceneSingleton<HumanActorManager>.Instance.GetBlackCount() >= Stage.clearBlackCount);
			Assert.Equal(StageInfo.Result.Clear, StageInfo.Instance.GetResult(1));

			Engine.Seconds(6f);
			Stage.resultContainer.OnClickPlay();
			Engine.Seconds(2f);
			Assert.Equal("ZombieScene", Engine.ActiveScene);
			Assert.Equal(2, Stage.currentStage);
		}

		[Fact]
		public void TheStageFailsWhenTimeRunsOutWithTooFewInfected()
		{
			// Stage 23 starts with one zombie and asks for three.
			StageInfo.Instance.SetForwordStage(23);
			StageInfo.Instance.SetCurrentStage(23);
			Load("ZombieScene");
			for (int i = 0; i < 60 && StageState != "Idle"; i++) Engine.Frames(10);
			Stage.restTime = 0.5f;
			Engine.Seconds(4f);
			Assert.Equal("Result", StageState);
			Assert.Equal(2, Stage.clearFlag);
			Assert.NotEqual(StageInfo.Result.Clear, StageInfo.Instance.GetResult(23));
		}
	}
}
