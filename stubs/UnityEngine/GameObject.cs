// Stand-in for the Unity engine: GameObject with its components, activity and messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using Headless;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		/// <summary>Stands for an object of a scene or prefab file that the project does not hold.</summary>
		internal bool m_IsPlaceholder;
		/// <summary>A loaded prefab: not in the scene, never updated.</summary>
		internal bool m_IsAsset;

		public GameObject(string name) : this(name, false, true) { }

		public GameObject(string name, params Type[] components) : this(name, false, true)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal GameObject(string name, bool rect, bool register)
		{
			this.name = name;
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (register) Engine.Register(this, false);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_IsAsset || !m_ActiveSelf) return false;
				var p = m_Transform.m_Parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.ActivityChanged(this, before);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
			{
				var old = m_Transform;
				var rt = new RectTransform();
				rt.m_GameObject = this;
				rt.CopyLocal(old);
				rt.m_Parent = old.m_Parent;
				rt.m_Children.AddRange(old.m_Children);
				foreach (var ch in rt.m_Children) ch.m_Parent = rt;
				if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
				m_Components[m_Components.IndexOf(old)] = rt;
				m_Transform = rt;
				return rt;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
			foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
				foreach (var rt in req.types)
					if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
			var c = (Component)CreateInstance(type);
			c.m_GameObject = this;
			m_Components.Add(c);
			foreach (var child in Placeholders.FillNew(c))
				Engine.Register(child, true);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			// On a miss, a placeholder object gets the component added and returned, where Unity
			// gives null; other objects give null as Unity does.
			return Placeholders.Blank(this, type);
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			var found = Find(this, typeof(T));
			// As with GetComponent, a miss on a placeholder adds the component to this object
			// itself, not to a child, where Unity gives null.
			if (found == null) return (T)(object)Placeholders.Blank(this, typeof(T));
			return (T)(object)found;
		}

		static Component Find(GameObject go, Type type)
		{
			if (!go.activeInHierarchy && !go.m_IsAsset) return null;
			foreach (var c in go.m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			foreach (var child in go.m_Transform.m_Children)
			{
				var r = Find(child.gameObject, type);
				if (r != null) return r;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			var list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			if (!go.activeInHierarchy && !go.m_IsAsset) return;
			foreach (var c in go.m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			foreach (var child in go.m_Transform.m_Children)
				Collect(child.gameObject, list);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>Calls the method on each behaviour of the object that has it; an error when none has.</summary>
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (var c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Messages.FindReceiver(c.GetType(), methodName, value);
				if (m == null) continue;
				received = true;
				var args = m.GetParameters().Length == 0 ? null : new[] { value };
				Engine.Call(c, m, args);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- lookup ----

		public static GameObject Find(string name)
		{
			foreach (var go in Engine.SceneObjects())
			{
				// Only whole names match, where Unity also reads a name containing '/' as a path
				// through the hierarchy.
				if (go.activeInHierarchy && go.name == name) return go;
			}
			return null;
		}
	}

	/// <summary>Finds the methods Unity calls by name: private or public, declared on the class or a base class.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue((type, name), out var m)) return m;
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				return s_Cache[(type, name)] = m;
			}
		}

		internal static MethodInfo FindReceiver(Type type, string name, object value)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) return m;
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
				}
			}
			return null;
		}
	}
}
