// The start: plays the part of the Unity host. It starts the game server's stand-in, loads the first
// scene (BootScene), runs frames and takes typed commands from standard input (or a file named as the
// argument), printing what the game logged after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Headless;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
	const string FirstScene = "BootScene";
	const string ServerHost = "studio.example";
	static readonly GameServer server = new GameServer();

	static int Main(string[] args)
	{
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
			case "latest": Latest(numbers); break;
			case "grant": Grant(int.Parse(arg)); break;
			default: throw new Exception("unknown command " + parts[0]);
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>The server's side: the version in the store (and the store's URL), asked at the next start.</summary>
	static void Latest(string[] words)
	{
		string url = words.Length > 1 ? words[1] : Client.Game.GameConfig.StoreURL;
		server.SetLatestVersion(words[0], url);
		Console.WriteLine("server: latest version " + words[0] + " at " + url);
	}

	/// <summary>The server's side: gems for the current user, credited at the next compensation check.</summary>
	static void Grant(int gems)
	{
		string user = Client.Framework.Server.UserIdManager.Instance.userId;
		if (string.IsNullOrEmpty(user)) throw new Exception("the game has no user id yet");
		server.QueueGemGrant(user, gems);
		Console.WriteLine("server: " + gems + " gems queued for " + user);
	}

	/// <summary>
	/// Calls a handler on the active component of that class, as a button or event wired in the scene would: the
	/// overload taking as many plain arguments as given (space-separated, converted to each parameter's type), each
	/// delegate parameter filled with one that logs its call.
	/// </summary>
	static void Press(string arg)
	{
		var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var names = parts[0].Split('.');
		if (names.Length != 2) throw new Exception("press Class.Method [args]");
		var component = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == names[0]);
		if (component == null) throw new Exception("no active " + names[0]);
		var args = parts.Skip(1).ToArray();
		var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => m.Name == names[1])
			.Select(m => (m, plain: m.GetParameters().Where(p => !typeof(Delegate).IsAssignableFrom(p.ParameterType)).ToArray()))
			.Where(x => x.plain.Length == args.Length || x.plain.Length > 0 && x.plain[^1].IsDefined(typeof(ParamArrayAttribute)) && args.Length >= x.plain.Length - 1)
			.OrderByDescending(x => x.m.GetParameters().Length).Select(x => x.m).FirstOrDefault();
		if (method == null) throw new Exception(names[0] + " has no " + names[1] + " taking " + args.Length + " argument(s)");
		int next = 0;
		var values = method.GetParameters().Select(p =>
		{
			var type = p.ParameterType;
			if (typeof(Delegate).IsAssignableFrom(type)) return Callback(type, parts[0] + " " + p.Name);
			if (p.IsDefined(typeof(ParamArrayAttribute)))
			{
				var rest = args.Skip(next).Select(a => Value(type.GetElementType(), a)).ToArray();
				var array = Array.CreateInstance(type.GetElementType(), rest.Length);
				Array.Copy(rest, array, rest.Length);
				return array;
			}
			return Value(type, args[next++]);
		}).ToArray();
		var result = method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, values, CultureInfo.InvariantCulture);
		if (method.ReturnType != typeof(void)) Debug.Log(parts[0] + " = " + (result is System.Collections.IEnumerable list && !(result is string) ? string.Join(", ", list.Cast<object>()) : result));
		Engine.Frames(1);
	}

	static object Value(Type type, string text)
	{
		return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>A delegate of that type that logs its call and its arguments, and answers the default.</summary>
	static Delegate Callback(Type type, string label)
	{
		var invoke = type.GetMethod("Invoke");
		var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		var log = typeof(Program).GetMethod(nameof(LogCall), BindingFlags.NonPublic | BindingFlags.Static);
		var call = Expression.Call(log, Expression.Constant(label),
			Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
		return Expression.Lambda(type, Expression.Block(call, Expression.Default(invoke.ReturnType)), parameters).Compile();
	}

	static void LogCall(string label, object[] args)
	{
		Debug.Log("called back: " + label + "(" + string.Join(", ", args) + ")");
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
