// Stand-in for the Unity engine's player loop: the host (player/ or a test) calls Engine.Frame() to run
// one frame: Start, Update, coroutines, LateUpdate, the tween update, then pending destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Headless
{
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<string> s_Log = new List<string>();
		static string s_PendingScene;
		static bool s_InFrame;

		/// <summary>Seconds of one frame (60 frames a second).</summary>
		const float FrameTime = 1f / 60f;

		/// <summary>Runs after LateUpdate each frame: the tween update.</summary>
		internal static event Action LateFrame;

		/// <summary>Called when a scene's root is built, before its Awake: the host sets here what only the scene file would set.</summary>
		public static event Action<string, GameObject> SceneBuilt;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; internal set; }

		public static string ActiveScene { get; private set; } = "";

		// ---- frames ----

		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				Time.Advance(FrameTime);
				Input.NextFrame();
				var behaviours = new List<MonoBehaviour>();
				foreach (var go in s_Objects.ToArray())
					foreach (var c in go.m_Components.ToArray())
						if (c is MonoBehaviour mb) behaviours.Add(mb);
				foreach (var b in behaviours)
				{
					if (b.m_Started || !Alive(b) || !b.isActiveAndEnabled) continue;
					b.m_Started = true;
					var start = Messages.Find(b.GetType(), "Start");
					if (start == null) continue;
					var result = Call(b, start, null);
					if (result is IEnumerator routine && Alive(b) && b.gameObject.activeInHierarchy) b.StartCoroutine(routine);
				}
				Send(behaviours, "Update");
				foreach (var b in behaviours)
				{
					if (b.m_Coroutines.Count == 0) continue;
					foreach (var co in b.m_Coroutines.ToArray())
						if (!co.m_Done && Alive(b)) Step(co);
					b.m_Coroutines.RemoveAll(co => co.m_Done);
				}
				Send(behaviours, "LateUpdate");
				LateFrame?.Invoke();
				foreach (var obj in s_PendingDestroy.ToArray())
				{
					s_PendingDestroy.Remove(obj);
					DestroyNow(obj);
				}
			}
			finally { s_InFrame = false; }
			if (s_PendingScene != null)
			{
				var scene = s_PendingScene;
				s_PendingScene = null;
				LoadSceneNow(scene);
			}
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		/// <summary>Runs frames for the given game seconds (scaled time does not matter: frames are counted in real seconds).</summary>
		public static void Seconds(float seconds) { Frames(Mathf.CeilToInt(seconds / FrameTime - 0.0001f)); }

		static void Send(List<MonoBehaviour> behaviours, string message)
		{
			foreach (var b in behaviours)
			{
				if (b.m_Started && Alive(b) && b.isActiveAndEnabled) Message(b, message);
			}
		}

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every active behaviour.</summary>
		public static void SendToAll(string message, params object[] args)
		{
			foreach (var go in s_Objects.ToArray())
				foreach (var c in go.m_Components.ToArray())
					if (c is MonoBehaviour b && Alive(b) && b.isActiveAndEnabled)
					{
						var m = Messages.FindReceiver(b.GetType(), message, args.Length > 0 ? args[0] : null);
						if (m != null) Call(b, m, m.GetParameters().Length == 0 ? null : args);
					}
		}

		/// <summary>Ends the run as Unity does on quit: OnApplicationQuit to every active behaviour, then PlayerPrefs saved.</summary>
		public static void Quit()
		{
			SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		static bool Alive(Component c) { return !c.m_Destroyed && c.m_GameObject != null && !c.m_GameObject.m_Destroyed; }

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		// ---- coroutines ----

		internal static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_WaitFrame >= 0)
				{
					if (Time.frameCount <= co.m_WaitFrame) return;
					co.m_WaitFrame = -1;
				}
				if (co.m_WaitUntil >= 0)
				{
					if (Time.time < co.m_WaitUntil - 0.00001f) return;
					co.m_WaitUntil = -1;
				}
				var top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) co.m_Done = true;
					continue;
				}
				switch (top.Current)
				{
					case IEnumerator nested: co.m_Stack.Push(nested); continue;
					case WaitForSeconds w: co.m_WaitUntil = Time.time + w.m_Seconds; break;
				}
				co.m_WaitFrame = Time.frameCount;
				return;
			}
		}

		// ---- objects and their lifecycle ----

		internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(o => !o.m_Destroyed).ToArray(); }

		internal static void Register(GameObject go, bool withChildren)
		{
			if (go.m_IsAsset) return;
			foreach (var g in Subtree(go))
				if (!s_Objects.Contains(g)) s_Objects.Add(g);
			if (withChildren && go.activeInHierarchy) Activate(go);
		}

		static List<GameObject> Subtree(GameObject go)
		{
			var list = new List<GameObject> { go };
			for (int i = 0; i < list.Count; i++)
				foreach (var child in list[i].m_Transform.m_Children)
					list.Add(child.gameObject);
			return list;
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.m_GameObject.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				if (c is MonoBehaviour) Message(c, "Awake");
			}
			if (!c.m_Enabled && (!(c is Behaviour b) || b.enabled) && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
			{
				c.m_Enabled = true;
				if (c is MonoBehaviour) Message(c, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			if (!c.m_Enabled) return;
			c.m_Enabled = false;
			if (c is MonoBehaviour mb)
			{
				foreach (var co in mb.m_Coroutines) co.m_Done = true;
				mb.m_Coroutines.Clear();
				Message(c, "OnDisable");
			}
		}

		static void Message(Component c, string name)
		{
			var m = Messages.Find(c.GetType(), name);
			if (m != null) Call(c, m, null);
		}

		static void Activate(GameObject go)
		{
			foreach (var g in Subtree(go))
				foreach (var c in g.m_Components.ToArray())
					Wake(c);
		}

		internal static void ActivityChanged(GameObject go, bool before)
		{
			if (go.m_IsAsset || go.m_Destroyed) return;
			bool after = go.activeInHierarchy;
			if (before == after) return;
			if (after) Activate(go);
			else
				foreach (var g in Subtree(go))
					foreach (var c in g.m_Components.ToArray())
						Sleep(c);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_GameObject == null || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
			if (b.enabled) Wake(b);
			else if (b.m_Enabled)
			{
				b.m_Enabled = false;
				if (b is MonoBehaviour) Message(b, "OnDisable");
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			s_PendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				var all = Subtree(go);
				if (go.activeInHierarchy)
					foreach (var g in all)
						foreach (var c in g.m_Components.ToArray()) Sleep(c);
				foreach (var g in all)
					foreach (var c in g.m_Components.ToArray())
						if (c.m_Awoken && c is MonoBehaviour) Message(c, "OnDestroy");
				foreach (var g in all)
				{
					foreach (var c in g.m_Components) c.m_Destroyed = true;
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
				var parent = go.m_Transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.m_Transform);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				Sleep(c);
				if (c.m_Awoken && c is MonoBehaviour) Message(c, "OnDestroy");
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		// ---- scenes ----

		/// <summary>Loads a scene by name: at the end of the frame when called from one, else at once; no name is an error, as in Unity.</summary>
		public static void LoadScene(string name)
		{
			if (string.IsNullOrEmpty(name)) Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index -1");
			else if (s_InFrame) s_PendingScene = name;
			else LoadSceneNow(name);
		}

		static void LoadSceneNow(string name)
		{
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			s_PendingDestroy.RemoveAll(o => o.m_Destroyed);
			ActiveScene = name;
			Type type = FindSceneType(name);
			if (type == null)
			{
				Debug.Log("Scene '" + name + "' has no class of that name in the project: an empty scene was loaded.");
				return;
			}
			var root = Placeholders.Build(name, type, false);
			SceneBuilt?.Invoke(name, root);
			Register(root, true);
		}

		static Type FindSceneType(string name)
		{
			// The program's own assemblies beside the host, loaded if nothing has used them yet.
			foreach (var file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				var assemblyName = System.IO.Path.GetFileNameWithoutExtension(file);
				if (AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == assemblyName)) continue;
				try { Assembly.Load(new AssemblyName(assemblyName)); } catch (Exception) { }
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm == typeof(Object).Assembly || asm.IsDynamic) continue;
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
					if (t.Name == name && !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		/// <summary>
		/// Builds an object of the scene carrying <typeparamref name="T"/>, as a scene file the project does not hold
		/// would give it: each unset serialized reference is a blank placeholder. Awake and OnEnable run at once.
		/// </summary>
		public static T BuildSceneObject<T>() where T : Component
		{
			var root = Placeholders.Build(typeof(T).Name, typeof(T), false);
			Register(root, true);
			return root.GetComponent<T>();
		}

		// ---- log ----

		internal static void Write(string line)
		{
			lock (s_Log) s_Log.Add(line);
		}

		/// <summary>Returns and clears what Debug wrote since the last call.</summary>
		public static List<string> TakeLog()
		{
			lock (s_Log)
			{
				var lines = new List<string>(s_Log);
				s_Log.Clear();
				return lines;
			}
		}

		/// <summary>The active root objects of the scene.</summary>
		public static IEnumerable<GameObject> ActiveRoots()
		{
			return s_Objects.Where(o => !o.m_Destroyed && o.m_Transform.m_Parent == null && o.activeInHierarchy).ToArray();
		}

		/// <summary>Destroys every object and starts over: a fresh player, for tests.</summary>
		public static void Reset()
		{
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_PendingDestroy.Clear();
			s_PendingScene = null;
			ActiveScene = "";
			QuitRequested = false;
			SceneBuilt = null;
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
			TakeLog();
			Resetting?.Invoke();
		}

		/// <summary>Static state outside the engine that a fresh player starts without (tweens, the store, the ads).</summary>
		internal static event Action Resetting;
	}
}
