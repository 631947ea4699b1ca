// The start: plays the part of the Unity host. It starts the game server's stand-in, loads the first
// scene (TitleScene), runs frames and takes typed commands from standard input (or a file named as the
// argument), printing what the game logged after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
	const string FirstScene = "TitleScene";
	const string ServerHost = "studio.example";

	static int Main(string[] args)
	{
		var server = new GameServer();
		int port = server.Start();
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", ServerHost + "=127.0.0.1:" + port);
		Engine.SceneBuilt += SceneFile.Apply;
		Engine.LoadScene(FirstScene);
		Engine.Seconds(0.5f);
		Print();

		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try { Run(line); }
			catch (Exception e) { Console.WriteLine("! " + e.Message); }
			Print();
		}
		Engine.Quit();
		server.Stop();
		return 0;
	}

	static void Run(string line)
	{
		var parts = line.Split(' ', 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		var numbers = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "frames": Engine.Frames(int.Parse(arg)); break;
			case "wait": Engine.Seconds(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "press": Press(arg); break;
			case "tap":
				var target = GameObject.Find(arg);
				if (target == null) throw new Exception("no active object named " + arg);
				if (!HostUI.Tap(target)) throw new Exception(arg + " has nothing to tap");
				Engine.Frames(1);
				break;
			case "input":
				if (!HostUI.Type(arg)) throw new Exception("no input field is open");
				break;
			case "touch":
				HostInput.Touch(Number(numbers[0]), Number(numbers[1]));
				Engine.Frames(1);
				break;
			case "drag":
				HostInput.Drag(Number(numbers[0]), Number(numbers[1]), Number(numbers[2]), Number(numbers[3]));
				while (HostInput.Pending) Engine.Frame();
				break;
			case "pinch":
				// Nothing is drawn: the pinch reports the zoom it leaves, the main camera's size.
				float size = Camera.main != null ? Camera.main.orthographicSize : 0f;
				HostInput.Pinch(Number(numbers[0]), Number(numbers[1]), Number(numbers[2]), Number(numbers[3]));
				while (HostInput.Pending) Engine.Frame();
				if (Camera.main != null) Console.WriteLine("camera size " + size.ToString("0.00", CultureInfo.InvariantCulture) + " -> " + Camera.main.orthographicSize.ToString("0.00", CultureInfo.InvariantCulture));
				break;
			case "release":
				HostInput.Release();
				Engine.Frames(2);
				break;
			case "back":
				HostInput.Key(KeyCode.Escape);
				Engine.Frames(1);
				break;
			case "load": Engine.LoadScene(arg); Engine.Frames(1); break;
			case "screen": Screen(); break;
			case "quit": Application.Quit(); break;
			default: throw new Exception("unknown command " + parts[0]);
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>Calls a handler on the active component of that class, as a button or event wired in the scene would.</summary>
	static void Press(string arg)
	{
		var parts = arg.Split(' ', 2);
		var names = parts[0].Split('.');
		if (names.Length != 2) throw new Exception("press Class.Method [arg]");
		var component = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == names[0]);
		if (component == null) throw new Exception("no active " + names[0]);
		var methods = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => m.Name == names[1]).ToArray();
		var method = methods.FirstOrDefault(m => m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
		if (method == null) throw new Exception(names[0] + " has no " + names[1] + " taking " + (parts.Length > 1 ? "one argument" : "none"));
		object[] values = null;
		if (parts.Length > 1)
		{
			var type = method.GetParameters()[0].ParameterType;
			values = new[] { type.IsEnum ? Enum.Parse(type, parts[1]) : Convert.ChangeType(parts[1], type, CultureInfo.InvariantCulture) };
		}
		method.Invoke(component, values);
		Engine.Frames(1);
	}

	static void Print()
	{
		foreach (var line in Engine.TakeLog()) Console.WriteLine(line);
	}

	/// <summary>The headless screen: the active objects of the scene, with their texts and what can be tapped.</summary>
	static void Screen()
	{
		var text = new StringBuilder();
		text.AppendLine("scene " + Engine.ActiveScene);
		foreach (var root in Engine.ActiveRoots()) Describe(root.transform, 0, text);
		Console.Write(text);
	}

	/// <summary>Writes the object if it shows a text or can be tapped, and its children; false when nothing in it can be seen.</summary>
	static bool Describe(Transform t, int depth, StringBuilder text)
	{
		var go = t.gameObject;
		if (!go.activeInHierarchy) return false;
		var label = go.GetComponents<Text>().Select(x => x.text).FirstOrDefault(s => !string.IsNullOrEmpty(s));
		bool tappable = go.GetComponents<UnityEngine.EventSystems.IEventSystemHandler>().Length > 0;
		var line = new string(' ', depth * 2) + go.name + (tappable ? " [tap]" : "") + (label != null ? " \"" + label + "\"" : "");
		var children = new StringBuilder();
		bool shown = false;
		foreach (Transform child in t) shown |= Describe(child, depth + 1, children);
		if (label == null && !tappable && !shown) return false;
		text.AppendLine(line);
		text.Append(children);
		return true;
	}
}
