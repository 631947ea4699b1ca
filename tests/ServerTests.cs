using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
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
		/// <summary>
		/// Counts its Initialize calls; base.Initialize runs first, so the scene's normal setup,
		/// which starts the boot, still happens.
		/// </summary>
		class ProbeScene : SceneBase
		{
			public int initializations;
			public override void Initialize() { base.Initialize(); initializations++; }
		}

		/// <summary>
		/// Not readonly, because RestartServer replaces it with a new instance on a new port.
		/// </summary>
		GameServer server = new GameServer();
		/// <summary>
		/// Temp data folders made by NewDevice, deleted in Dispose; listeners holds each AnswerOnly
		/// server so Dispose can close it.
		/// </summary>
		readonly List<string> devices = new List<string>();
		readonly List<HttpListener> listeners = new List<HttpListener>();

		public ServerTests()
		{
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "studio.example=127.0.0.1:" + server.Start());
		}

		void IDisposable.Dispose()
		{
			server.Stop();
			listeners.ForEach(l => l.Close());
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
			Dispose();
			// Each folder is deleted on its own, and an IOException is ignored so a folder still
			// in use does not fail the teardown.
			foreach (var dir in devices) try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		/// <summary>A second phone: a fresh player with its own saved data.</summary>
		void NewDevice()
		{
			Engine.Quit();
			// A new GUID folder per device means two devices, or two tests, never share saved
			// data; devices[^1] below is the folder just added.
			devices.Add(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", devices[^1]);
			// Reset comes after the variable is set, so the new player reads its data from the new
			// folder.
			Engine.Reset();
		}

		/// <summary>The server stand-in stopped and started again, as by the next player run.</summary>
		void RestartServer()
		{
			server.Stop();
			server = new GameServer();
			// The new server has a new port, so the host map must be written again, or the client
			// would call the stopped one.
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "studio.example=127.0.0.1:" + server.Start());
		}

		/// <summary>Sends the game's requests to a server that answers each listed path with its text, and any other with a 404.</summary>
		void AnswerOnly(Dictionary<string, string> replies)
		{
			// Binding to port 0 makes the OS pick a free port; the probe stops at once so
			// HttpListener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			listeners.Add(listener);
			// Runs on a pool thread and answers one request per pass until Dispose closes the
			// listener.
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					var context = await listener.GetContextAsync();
					// A path whose reply is null counts as unknown and gets a 404, so a null in
					// the test data makes that step fail.
					bool known = replies.TryGetValue(context.Request.Url.AbsolutePath, out string reply) && reply != null;
					context.Response.StatusCode = known ? 200 : 404;
					byte[] body = Encoding.UTF8.GetBytes(known ? reply : "not found");
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
			// Points the game's host at this listener instead of the GameServer.
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "studio.example=127.0.0.1:" + port);
		}

		static ProbeScene StartScene()
		{
			// Ten frames are enough for the boot to finish, and Initialize must have run exactly
			// once.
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
			// The first Initialize gets an id from the server and calls back once within 3 frames.
			Assert.Equal(1, calls);
			string id = UserIdManager.Instance.userId;
			Assert.Matches(@"^\d{6}-\d{4}-\d{4}$", id);
			Restart();
			server.Stop();
			UserIdManager.Instance.Initialize(GameConfig.BundleId, () => calls++);
			// The server is stopped, yet the callback comes at once with no frames run and gives
			// the same id, so the saved id is used.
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
			// The boot also sets the MaterForceUpdated pref to 1, which shows the update check ran
			// during the boot.
			Assert.Equal(1, PlayerPrefsEx.GetInt(GameConfig.SaveKey.MaterForceUpdated.ToString()));
			var next = Engine.BuildSceneObject<ProbeScene>();
			Engine.Frame();
			// A second scene after the boot is called back within one frame.
			Assert.Equal(1, next.initializations);
		}

		[Fact]
		public void DeviceChangeMovesTheUserIdAndGemsToTheSecondDevice()
		{
			StartScene();
			GemManager.Instance.Add(20, freeGems: false);
			// 20 paid gems and 5 free ones give the 25 expected on the second device.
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
			// A wrong password is tried first, so results must read false and then true.
			DeviceChangeManager.Instance.ChangeExecute("00000000", (ok, m) => results.Add((ok, m)));
			DeviceChangeManager.Instance.ChangeExecute(password, (ok, m) => results.Add((ok, m)));
			Engine.Frames(8);
			Assert.Equal(new[] { false, true }, results.ConvertAll(r => r.ok));
			// The second device now has all 25 gems from the first.
			Assert.Equal(25, GemManager.Instance.Gems);

			Restart();
			StartScene();
			Assert.Equal(oldId, UserIdManager.Instance.userId);
			Assert.Equal(25, GemManager.Instance.Gems);
			// After a restart, the id and gems are still the moved ones, and the used password
			// must now be refused with the given message.
			DeviceChangeManager.Instance.ChangeExecute(password, (ok, m) => results.Add((ok, m)));
			Engine.Frames(4);
			Assert.Equal((false, "パスワードが違います"), results[2]);
		}

		[Theory]
		[InlineData("maintenance", "value=25", "ok")]
		[InlineData("value=u1", null, "ok")]
		[InlineData("value=u1", "maintenance", "ok")]
		[InlineData("value=u1", "value=25", null)]
		public void DeviceChangeReportsAFailedStepAndKeepsThisDevicesUser(string execute, string balance, string delete)
		{
			// Each row breaks one step of the change: execute or balance answers "maintenance", or
			// balance or delete is missing and gets a 404.
			StartScene();
			string id = UserIdManager.Instance.userId;
			AnswerOnly(new Dictionary<string, string>
			{
				["/api/common/devicechangeexecute.php"] = execute,
				["/api/common/getgembalance.php"] = balance,
				["/api/common/devciechangedelete.php"] = delete,
			});
			var results = new List<bool>();
			DeviceChangeManager.Instance.ChangeExecute("12345678", (ok, m) => results.Add(ok));
			Engine.Frames(4);
			// Whichever step fails, the callback reports a single false and this device keeps its
			// own user id.
			Assert.Equal(new[] { false }, results);
			Assert.Equal(id, UserIdManager.Instance.userId);
		}

		[Fact]
		public void GemCompensationIsGrantedOnceOnResumeAndDeleted()
		{
			StartScene();
			// Queues a 30-gem grant for this user; the pause and resume below make the client ask
			// for it.
			server.QueueGemGrant(UserIdManager.Instance.userId, 30);
			Engine.SendToAll("OnApplicationPause", true);
			Engine.SendToAll("OnApplicationPause", false);
			Engine.Frames(6);
			Assert.Equal(30, GemManager.Instance.Gems);
			// A second resume must not grant it again; the count is still 30 after the restart.
			Engine.SendToAll("OnApplicationPause", false);
			Engine.Frames(6);
			Restart();
			StartScene();
			Assert.Equal(30, GemManager.Instance.Gems);
			int granted = -1;
			GemManager.Instance.CompensationCheck(g => granted = g);
			Engine.Frames(3);
			// CompensationCheck reports 0, so the server no longer holds the grant.
			Assert.Equal(0, granted);
		}

		[Theory]
		[InlineData("1.0.1", true)]
		[InlineData("1.1", true)]
		[InlineData("1.0.0", false)]
		[InlineData("0.10.0", false)]
		public void ForceUpdateSendsToTheStoreOnlyWhenTheServersVersionIsNewer(string latest, bool update)
		{
			// The rows show the running version is at least 1.0.0 and below 1.0.1: 1.0.1 and 1.1
			// count as newer, while 1.0.0 and 0.10.0 do not.
			server.SetLatestVersion(latest, GameConfig.StoreURL);
			ForceUpdateManager.Instance.Initialize(GameConfig.BundleId);
			int completed = 0;
			ForceUpdateManager.Instance.UpdateCheck(() => completed++);
			Engine.Seconds(6);
			// When an update is needed, the completion callback never runs and the store URL is
			// opened; otherwise it runs once and no URL is opened.
			Assert.Equal(update ? 0 : 1, completed);
			Assert.Equal(update, Engine.TakeLog().Contains("OpenURL: " + GameConfig.StoreURL));
		}
	}
}
