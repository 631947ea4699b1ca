// Stand-in for the Unity engine (UnityEngine.Object): names, null-equality of destroyed objects,
// Instantiate (deep clone with references remapped into the clone), Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Headless;

namespace UnityEngine
{
	/// <summary>
	/// Engine objects whose == and bool conversion treat a destroyed object as null. Instantiate
	/// first clones the whole GameObject hierarchy, then copies serialized fields through a map
	/// from originals to clones, so references inside the hierarchy point at the copies and
	/// references outside it stay shared.
	/// </summary>
	public class Object
	{
		static int s_NextId = 1;
		readonly int m_InstanceId = s_NextId++;
		string m_Name;
		internal bool m_Destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : (m_Name ?? ""); }
			set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return m_InstanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

		/// <summary>Clones a prefab's or scene object's hierarchy.</summary>
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			// Only a GameObject or Component can be cloned in this stub, since any other Object
			// fails the cast, whereas Unity also instantiates other objects such as a
			// ScriptableObject.
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = CloneHierarchy(source, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component)
					Serialization.CopyFields(pair.Key, pair.Value, map);
			Transform t = clone.transform;
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			Engine.Register(clone, true);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.m_Transform is RectTransform, false);
			map[source] = go;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.m_IsPlaceholder = source.m_IsPlaceholder;
			map[source.m_Transform] = go.m_Transform;
			go.m_Transform.CopyLocal(source.m_Transform);
			foreach (var c in source.m_Components)
			{
				if (c is Transform) continue;
				var copy = (Component)CreateInstance(c.GetType());
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.m_Transform.m_Children.ToArray())
			{
				var childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return go;
		}

		internal static object CreateInstance(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.SceneObjects())
			{
				if (type == typeof(GameObject)) { if (go.activeInHierarchy) return go; continue; }
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_Components)
					if (type.IsInstanceOfType(c)) return c;
			}
			// Where Unity returns null when nothing matches, this stub returns whatever
			// Placeholders.SceneObject gives for the type.
			return Placeholders.SceneObject(type);
		}

		/// <summary>
		/// Collects components only, so asking for GameObject gives an empty array here, unlike
		/// Unity, which returns the active GameObjects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.m_Components)
					if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}
	}

	/// <summary>How the stand-in copies serialized fields, as Unity's serializer does on Instantiate.</summary>
	static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out var cached)) return cached;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsNotSerialized) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						list.Add(f);
					}
				}
				return s_Fields[type] = list.ToArray();
			}
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
			{
				object v = f.GetValue(from);
				if (v == null && !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				if (TryClone(v, map, 0, out object copy)) f.SetValue(to, copy);
			}
		}

		static bool TryClone(object v, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = null;
			if (v == null) return true;
			if (v is Object o) { copy = map.TryGetValue(o, out var m) ? m : o; return true; }
			Type vt = v.GetType();
			if (v is string || vt.IsValueType) { copy = v; return true; }
			if (depth > 10) return false;
			if (v is Array arr)
			{
				var et = vt.GetElementType();
				var na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
					if (TryClone(arr.GetValue(i), map, depth + 1, out var e)) na.SetValue(e, i);
				copy = na; return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(vt);
				foreach (var item in (IList)v)
					nl.Add(TryClone(item, map, depth + 1, out var e) ? e : null);
				copy = nl; return true;
			}
			if (IsSerializableClass(vt))
			{
				var n = Object.CreateInstance(vt);
				foreach (var f in SerializedFields(vt))
					if (TryClone(f.GetValue(v), map, depth + 1, out var e)) f.SetValue(n, e);
				copy = n; return true;
			}
			return false;
		}
	}
}
