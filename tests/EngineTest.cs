using System;
using System.IO;
using System.Reflection;
using Headless;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Each test starts a fresh headless player with its own persistent data folder, and a fresh server data folder.</summary>
	public abstract class EngineTest : IDisposable
	{
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		readonly string serverPath = Path.Combine(Path.GetTempPath(), "game-tests-server-" + Guid.NewGuid().ToString("N"));

		protected EngineTest()
		{
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
			Environment.SetEnvironmentVariable("UNITY_SERVER_DATA_PATH", serverPath);
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
			try { Directory.Delete(serverPath, true); } catch (IOException) { }
		}

		/// <summary>A restart of the player: Unity saves PlayerPrefs on quit, the new run reads them back.</summary>
		protected static void Restart()
		{
			Engine.Quit();
			Engine.Reset();
		}

		/// <summary>Sets a field as the scene file would.</summary>
		protected static void Set(object target, string field, object value) =>
			target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).SetValue(target, value);

		protected static void Tap(string name) => Assert.True(HostUI.Tap(GameObject.Find(name)), name + " is not there to tap");
	}
}
