using System;
using Headless;

namespace Game.Tests
{
	/// <summary>A fresh player that loads scenes as the start does: the server stand-in answers the boot, and the scene-file values are set.</summary>
	public abstract class SceneTest : EngineTest, IDisposable
	{
		readonly GameServer server = new GameServer();

		protected SceneTest()
		{
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "studio.example=127.0.0.1:" + server.Start());
			Engine.SceneBuilt += SceneFile.Apply;
			// A fresh player is a fresh process: the scenes' once-a-run setup runs again.
			typeof(Client.Game.Scene.SceneBase).GetField("initalized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		}

		/// <summary>Loads the scene and runs a second of frames, enough for the boot and the scene's start.</summary>
		protected static void Load(string scene)
		{
			Engine.LoadScene(scene);
			Engine.Seconds(1f);
		}

		void IDisposable.Dispose()
		{
			server.Stop();
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
			Dispose();
		}
	}
}
