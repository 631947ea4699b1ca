// Stand-in for the scene and asset files that the project does not hold: each unset serialized reference of
// a scene root, a loaded prefab or a scene object is a blank placeholder of its declared type, save one hidden
// from the inspector, which no scene file sets; serialized lists and arrays start empty. A placeholder's
// transform is a RectTransform, which serves UI and world objects alike. Nothing is drawn: a placeholder only
// lets the project's code run.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Headless
{
	static class Placeholders
	{
		const int MaxDepth = 6;

		static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

		/// <summary>A GameObject named <paramref name="name"/> carrying a filled component of <paramref name="type"/>.</summary>
		internal static GameObject Build(string name, Type type, bool asset)
		{
			var go = new GameObject(name, true, false) { m_IsPlaceholder = true, m_IsAsset = asset };
			if (typeof(Component).IsAssignableFrom(type) && !typeof(Transform).IsAssignableFrom(type))
				Attach(go, type, 0, new List<Type> { type });
			return go;
		}

		static Component Attach(GameObject go, Type type, int depth, List<Type> chain)
		{
			var c = (Component)Object.CreateInstance(type);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			Fill(c, depth, chain, true);
			return c;
		}

		static void Fill(object target, int depth, List<Type> chain, bool references)
		{
			var owner = (target as Component)?.gameObject;
			foreach (var f in Serialization.SerializedFields(target.GetType()))
			{
				if (IsStub(f.DeclaringType)) continue;
				object value = f.GetValue(target);
				if (typeof(Object).IsAssignableFrom(f.FieldType))
				{
					if (references && value == null && !f.IsDefined(typeof(HideInInspector), true)) f.SetValue(target, Make(owner, f.Name, f.FieldType, depth + 1, chain));
				}
				else if (value == null)
					f.SetValue(target, Empty(f.FieldType, depth + 1, chain, references));
			}
		}

		static object Empty(Type type, int depth, List<Type> chain, bool references)
		{
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (depth > MaxDepth || !Serialization.IsSerializableClass(type) || type.IsAbstract || IsStub(type)) return null;
			var value = Object.CreateInstance(type);
			Fill(value, depth, chain, false);
			return value;
		}

		static Object Make(GameObject owner, string field, Type type, int depth, List<Type> chain)
		{
			if (depth > MaxDepth || chain.Contains(type)) return null;
			bool prefab = owner == null || owner.m_IsAsset || field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
				var go = new GameObject(field, true, false) { m_IsPlaceholder = true, m_IsAsset = prefab };
				if (!prefab)
				{
					go.m_Transform.m_Parent = owner.m_Transform;
					owner.m_Transform.m_Children.Add(go.m_Transform);
				}
				if (type == typeof(GameObject)) return go;
				if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
				chain.Add(type);
				var c = Attach(go, type, depth, chain);
				chain.RemoveAt(chain.Count - 1);
				return c;
			}
			return Asset(type, field);
		}

		/// <summary>A blank asset: a sprite, texture, material, audio clip, text or scriptable object with no file behind it.</summary>
		internal static Object Asset(Type type, string name)
		{
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type.IsAbstract || type == typeof(Object)) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = Build(name, type, true);
				return type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
			}
			var asset = (Object)Object.CreateInstance(type);
			asset.name = name;
			if (!IsStub(type)) Fill(asset, 1, new List<Type>(), true);
			return asset;
		}

		/// <summary>What Unity's serializer gives a component added at run time; on a placeholder, its references too.</summary>
		internal static List<GameObject> FillNew(Component c)
		{
			var go = c.gameObject;
			int before = go.m_Transform.m_Children.Count;
			Fill(c, 0, new List<Type> { c.GetType() }, go.m_IsPlaceholder);
			var added = new List<GameObject>();
			for (int i = before; i < go.m_Transform.m_Children.Count; i++) added.Add(go.m_Transform.m_Children[i].gameObject);
			return added;
		}

		/// <summary>GetComponent on a placeholder: the object stands for one whose file would carry the component.</summary>
		internal static Component Blank(GameObject go, Type type)
		{
			if (!go.m_IsPlaceholder || go.m_Destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			return go.AddComponent(type);
		}

		/// <summary>
		/// FindObjectOfType for a scene singleton of the project that the scene does not hold yet: Unity would find
		/// it in the scene file, so it is built like a scene root and joins the scene.
		/// </summary>
		internal static Object SceneObject(Type type)
		{
			if (IsStub(type) || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			bool singleton = false;
			for (Type t = type.BaseType; t != null && !singleton; t = t.BaseType)
				singleton = t.IsGenericType && t.GetGenericTypeDefinition().Name == "SceneSingleton`1";
			if (!singleton) return null;
			var root = Build(type.Name, type, false);
			Engine.Register(root, true);
			return root.m_Destroyed ? null : root.GetComponent(type);
		}
	}
}
