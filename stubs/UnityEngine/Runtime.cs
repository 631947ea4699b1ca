// Stand-in for the Unity engine's runtime statics: Time, Debug, Application, Screen, scene loading.
using System;
using System.IO;
using Headless;

namespace UnityEngine
{
	/// <summary>
	/// Time moves only when the host calls Advance once a frame with the frame's length, so time,
	/// deltaTime and frameCount follow simulated frames. Reset puts them and timeScale back to
	/// their start values.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Steps with the simulated frames in this stub, unlike Unity, which measures real time.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			unscaledTime += seconds;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		/// <summary>A development build, unless UNITY_DEVELOPMENT_BUILD=0 makes this a release build.</summary>
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD") != "0"; } }

		public static void Log(object message) { Engine.Write(Text(message)); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Engine.Write("[Warning] " + Text(message)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Engine.Write("[Error] " + Text(message)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Engine.Write("[Exception] " + exception); }
		public static void LogAssertionFormat(string format, params object[] args) { Engine.Write("[Assert] " + string.Format(format, args)); }

		public static void Assert(bool condition, object message) { if (!condition) Engine.Write("[Assert] " + Text(message)); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) LogAssertionFormat(format, args); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public enum SystemLanguage { English = 10, Japanese = 22 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>A desktop player: not Android, not iOS, not the editor.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static string version { get { return Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static SystemLanguage systemLanguage
		{
			get { return Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE") == "Japanese" ? SystemLanguage.Japanese : SystemLanguage.English; }
		}

		/// <summary>Where PlayerPrefs and saved files live; UNITY_PERSISTENT_DATA_PATH points it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "zombie-crowd");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Only logs the URL here, whereas Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit() { Engine.QuitRequested = true; }

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) { Engine.LoadScene(name); }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 1136;
		public static bool fullScreen { get; set; } = true;
	}
}
