using System;
using Client;
using Client.Framework.Core;
using Client.Game.Controller.Items;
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
			NewRun();
		}

		/// <summary>
		/// A fresh player is a fresh process: the scene-file values are set, and the scenes' once-a-run setup and
		/// the run's plain singletons (products, items, mailbox) start over.
		/// </summary>
		protected static void NewRun()
		{
			Engine.SceneBuilt += SceneFile.Apply;
			typeof(Client.Game.Scene.SceneBase).GetField("initalized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			foreach (var type in new[] { typeof(Singleton<ProductController>), typeof(Singleton<ItemPossession>), typeof(Singleton<ItemInventory>) })
				type.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>A restart of the player, which loads the scene again.</summary>
		protected static void Restart(string scene)
		{
			EngineTest.Restart();
			NewRun();
			Load(scene);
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
