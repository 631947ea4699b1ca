using System;
using System.Collections.Generic;
using System.IO;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.Server;
using Client.Game;
using Client.Game.Scene;
using Headless;
using Xunit;

namespace Game.Tests
{
	/// <summary>Each test runs against its own server stand-in on a free port.</summary>
	public class ServerTests : EngineTest, IDisposable
	{
		class ProbeScene : SceneBase
		{
			public int initializations;
			public override void Initialize() { base.Initialize(); initializations++; }
		}

		GameServer server = new GameServer();
		readonly List<string> devices = new List<string>();

		public ServerTests()
		{
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "studio.example=127.0.0.1:" + server.Start());
		}

		void IDisposable.Dispose()
		{
			server.Stop();
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
			Dispose();
			foreach (var dir in devices) try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		/// <summary>A second phone: a fresh player with its own saved data.</summary>
		void NewDevice()
		{
			Engine.Quit();
			devices.Add(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", devices[^1]);
			Engine.Reset();
		}

		/// <summary>The server stand-in stopped and started again, as by the next player run.</summary>
		void RestartServer()
		{
			server.Stop();
			server = new GameServer();
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "studio.example=127.0.0.1:" + server.Start());
		}

		static ProbeScene StartScene()
		{
			var scene = Engine.BuildSceneObject<ProbeScene>();
			Engine.Frames(10);
			Assert.Equal(1, scene.initializations);
			return scene;
		}

		[Fact]
		public void NewUserGetsAnIdFromTheServerAndKeepsItAcrossARestart()
		{
			int calls = 0;
			UserIdManager.Instance.Initialize(GameConfig.BundleId, () => calls++);
			Engine.Frames(3);
			Assert.Equal(1, calls);
			string id = UserIdManager.Instance.userId;
			Assert.Matches(@"^\d{6}-\d{4}-\d{4}$", id);
			Restart();
			server.Stop();
			UserIdManager.Instance.Initialize(GameConfig.BundleId, () => calls++);
			Assert.Equal(2, calls);
			Assert.Equal(id, UserIdManager.Instance.userId);
		}

		[Fact]
		public void BootCallsEachSceneBackOnceAndReadiesTheManagers()
		{
			StartScene();
			Assert.False(string.IsNullOrEmpty(UserIdManager.Instance.userId));
			Assert.True(CoinManager.Instance.initialized && GemManager.Instance.initialized);
			Assert.Equal("Arrow", LocalizeManager.Instance.GetText("STAGE_SELECT_MENU_INPUT_TYPE_ARROW"));
			Assert.Equal(1, PlayerPrefsEx.GetInt(GameConfig.SaveKey.MaterForceUpdated.ToString()));
			var next = Engine.BuildSceneObject<ProbeScene>();
			Engine.Frame();
			Assert.Equal(1, next.initializations);
		}

		[Fact]
		public void DeviceChangeMovesTheUserIdAndGemsToTheSecondDevice()
		{
			StartScene();
			GemManager.Instance.Add(20, freeGems: false);
			GemManager.Instance.Add(5);
			string oldId = UserIdManager.Instance.userId;
			string password = null;
			DeviceChangeManager.Instance.CreatePassword(p => password = p);
			Engine.Frames(4);
			Assert.Matches(@"^\d{8}$", password);

			RestartServer();
			NewDevice();
			StartScene();
			Assert.NotEqual(oldId, UserIdManager.Instance.userId);
			var results = new List<(bool ok, string message)>();
			DeviceChangeManager.Instance.ChangeExecute("00000000", (ok, m) => results.Add((ok, m)));
			DeviceChangeManager.Instance.ChangeExecute(password, (ok, m) => results.Add((ok, m)));
			Engine.Frames(8);
			Assert.Equal(new[] { false, true }, results.ConvertAll(r => r.ok));
			Assert.Equal(25, GemManager.Instance.Gems);

			Restart();
			StartScene();
			Assert.Equal(oldId, UserIdManager.Instance.userId);
			Assert.Equal(25, GemManager.Instance.Gems);
			DeviceChangeManager.Instance.ChangeExecute(password, (ok, m) => results.Add((ok, m)));
			Engine.Frames(4);
			Assert.Equal((false, "パスワードが違います"), results[2]);
		}

		[Fact]
		public void GemCompensationIsGrantedOnceOnResumeAndDeleted()
		{
			StartScene();
			server.QueueGemGrant(UserIdManager.Instance.userId, 30);
			Engine.SendToAll("OnApplicationPause", true);
			Engine.SendToAll("OnApplicationPause", false);
			Engine.Frames(6);
			Assert.Equal(30, GemManager.Instance.Gems);
			Engine.SendToAll("OnApplicationPause", false);
			Engine.Frames(6);
			Restart();
			StartScene();
			Assert.Equal(30, GemManager.Instance.Gems);
			int granted = -1;
			GemManager.Instance.CompensationCheck(g => granted = g);
			Engine.Frames(3);
			Assert.Equal(0, granted);
		}

		[Theory]
		[InlineData("1.0.1", true)]
		[InlineData("1.1", true)]
		[InlineData("1.0.0", false)]
		[InlineData("0.10.0", false)]
		public void ForceUpdateSendsToTheStoreOnlyWhenTheServersVersionIsNewer(string latest, bool update)
		{
			server.SetLatestVersion(latest, GameConfig.StoreURL);
			ForceUpdateManager.Instance.Initialize(GameConfig.BundleId);
			int completed = 0;
			ForceUpdateManager.Instance.UpdateCheck(() => completed++);
			Engine.Seconds(6);
			Assert.Equal(update ? 0 : 1, completed);
			Assert.Equal(update, Engine.TakeLog().Contains("OpenURL: " + GameConfig.StoreURL));
		}
	}
}
