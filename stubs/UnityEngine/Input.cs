// Stand-in for the Unity engine's Input: the touches and keys that the host (player/ or a test) feeds
// through Headless.HostInput, one change a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static readonly Queue<System.Action> s_Queue = new Queue<System.Action>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

		internal static void NextFrame()
		{
			s_KeysDown.Clear();
			for (int i = s_Touches.Count - 1; i >= 0; i--)
			{
				var t = s_Touches[i];
				if (t.phase == TouchPhase.Ended) { s_Touches.RemoveAt(i); continue; }
				t.phase = TouchPhase.Stationary;
				s_Touches[i] = t;
			}
			if (s_Queue.Count > 0) s_Queue.Dequeue()();
		}

		internal static void Reset()
		{
			s_Touches.Clear();
			s_Queue.Clear();
			s_KeysDown.Clear();
		}

		internal static void Press(params Vector2[] points)
		{
			s_Touches.Clear();
			foreach (var p in points) s_Touches.Add(new Touch { position = p, phase = TouchPhase.Began });
		}

		internal static void Move(params Vector2[] points)
		{
			for (int i = 0; i < s_Touches.Count && i < points.Length; i++)
			{
				var t = s_Touches[i];
				t.position = points[i];
				t.phase = TouchPhase.Moved;
				s_Touches[i] = t;
			}
		}

		internal static void Release()
		{
			for (int i = 0; i < s_Touches.Count; i++)
			{
				var t = s_Touches[i];
				t.phase = TouchPhase.Ended;
				s_Touches[i] = t;
			}
		}

		internal static void Key(KeyCode key) { s_KeysDown.Add(key); }
	}
}

namespace Headless
{
	using UnityEngine;

	/// <summary>What the host feeds to Input: each call is one change, seen by the next frame that has none pending before it.</summary>
	public static class HostInput
	{
		public static void Touch(float x, float y) { Input.s_Queue.Enqueue(() => Input.Press(new Vector2(x, y))); }

		/// <summary>Touches at the first point and moves to the second over a few frames, still held.</summary>
		public static void Drag(float x1, float y1, float x2, float y2)
		{
			const int steps = 5;
			Touch(x1, y1);
			for (int i = 1; i <= steps; i++)
			{
				float t = (float)i / steps;
				var p = new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t);
				Input.s_Queue.Enqueue(() => Input.Move(p));
			}
		}

		/// <summary>Two fingers touch on either side of the point, the given distance apart, and move to the second distance over a few frames, still held.</summary>
		public static void Pinch(float x, float y, float from, float to)
		{
			const int steps = 5;
			for (int i = 0; i <= steps; i++)
			{
				float half = (from + (to - from) * i / steps) * 0.5f;
				var fingers = new[] { new Vector2(x - half, y), new Vector2(x + half, y) };
				Input.s_Queue.Enqueue(i == 0 ? () => Input.Press(fingers) : () => Input.Move(fingers));
			}
		}

		/// <summary>Lifts every finger.</summary>
		public static void Release() { Input.s_Queue.Enqueue(Input.Release); }

		public static void Key(KeyCode key) { Input.s_Queue.Enqueue(() => Input.Key(key)); }

		/// <summary>True while fed changes wait for their frame.</summary>
		public static bool Pending { get { return Input.s_Queue.Count > 0; } }
	}
}
