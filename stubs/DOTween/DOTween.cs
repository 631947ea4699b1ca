// Stand-in for DOTween (DG.Tweening): a small working tween engine with the members the game calls.
// Tweens run in the engine's tween update (Headless.Engine.LateFrame) on Time.deltaTime, play from the
// update after they are made, take their start value when they start, and are killed when they complete,
// on DOTween.Clear, when their target is destroyed and when the engine resets.
using System;
using System.Collections.Generic;
using Headless;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
	public enum Ease { Linear, OutQuad, OutExpo }

	public enum LoopType { Restart, Yoyo }

	public enum LogBehaviour { ErrorsOnly }

	public delegate void TweenCallback();

	public static class DOTween
	{
		static readonly List<Tween> s_Tweens = new List<Tween>();

		static DOTween()
		{
			Engine.LateFrame += Update;
			Engine.Resetting += () => Clear(true);
		}

		/// <summary>Nothing to set up here: recycling and logging have no effect, and safe mode is always on.</summary>
		public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly) { }

		public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new Tweener(null, getter, setter, endValue, duration));
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		public static void PauseAll() { foreach (var t in s_Tweens) t.playing = false; }

		public static void PlayAll() { foreach (var t in s_Tweens) t.playing = true; }

		/// <summary>Kills every tween (there are no pools to destroy).</summary>
		public static void Clear(bool destroy)
		{
			foreach (var t in s_Tweens) t.killed = true;
			s_Tweens.Clear();
		}

		internal static T Add<T>(T tween) where T : Tween { s_Tweens.Add(tween); return tween; }

		static void Update()
		{
			foreach (var t in s_Tweens.ToArray())
			{
				if (t.killed || t.parent != null || !t.playing) continue;
				if (t.TargetDestroyed) { t.killed = true; continue; }
				t.elapsed += Time.deltaTime;
				// Safe mode: a tween whose update throws is killed, and the frame goes on.
				try { t.Seek(t.elapsed, true); }
				catch (Exception e) { Debug.LogException(e); t.killed = true; }
				if (t.completed) t.killed = true;
			}
			s_Tweens.RemoveAll(t => t.killed || t.parent != null);
		}
	}

	public abstract class Tween
	{
		internal float duration, elapsed, start; // one loop's length, time played at the top level, place in its sequence
		internal int loops = 1;
		internal LoopType loopType;
		internal bool playing = true, killed, started, completed;
		internal Sequence parent;
		internal TweenCallback onComplete;

		/// <summary>The length of all loops.</summary>
		internal float Full { get { return loops < 0 ? float.PositiveInfinity : loops * duration; } }

		internal virtual bool TargetDestroyed { get { return false; } }

		/// <summary>Goes to a position on the whole timeline; forward tells which way its sequence (or time) moves.</summary>
		internal void Seek(float raw, bool forward)
		{
			if (!started) { started = true; Startup(); }
			bool was = completed;
			Goto(Mathf.Clamp(raw, 0, Full), forward);
			completed = forward ? raw >= Full : raw > Full;
			if (completed && !was && forward && onComplete != null) onComplete();
		}

		internal virtual void Startup() { }

		internal abstract void Goto(float to, bool forward);

		/// <summary>The loop that a timeline position falls in.</summary>
		internal int Index(float to)
		{
			if (duration <= 0) return 0;
			int i = (int)(to / duration);
			return loops > 0 ? Math.Min(i, loops - 1) : i;
		}

		/// <summary>The time within one loop, mirrored on the way back of a yoyo.</summary>
		internal float Map(int index, float t) { return loopType == LoopType.Yoyo && index % 2 == 1 ? duration - t : t; }
	}

	/// <summary>A tween of one value (a Vector3; float values use its x) between its start and end.</summary>
	public class Tweener : Tween
	{
		readonly UnityEngine.Object target;
		readonly Func<Vector3> getter;
		readonly Action<Vector3> setter;
		readonly Vector3 end;
		Vector3 from, change;
		internal Vector3[] shake;
		internal Ease ease = Ease.OutQuad;
		internal bool relative;

		internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.end = endValue;
			this.duration = duration;
		}

		internal override bool TargetDestroyed { get { return (object)target != null && target == null; } }

		internal override void Startup()
		{
			if (getter == null) return;
			from = getter();
			change = relative ? end : end - from;
		}

		internal override void Goto(float to, bool forward)
		{
			if (getter == null || TargetDestroyed) return;
			int index = Index(to);
			float e = Evaluate(duration > 0 ? Map(index, to - index * duration) / duration : 1f);
			if (shake != null) setter(from + Sample(e));
			else setter(from + change * e);
		}

		float Evaluate(float x)
		{
			switch (ease)
			{
				case Ease.Linear: return x;
				case Ease.OutExpo: return x >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * x);
				default: return x * (2 - x);
			}
		}

		/// <summary>The shake's offset: a line through its points, the first and last of them zero.</summary>
		Vector3 Sample(float e)
		{
			float p = e * (shake.Length - 1);
			int k = Math.Min((int)p, shake.Length - 2);
			return Vector3.LerpUnclamped(shake[k], shake[k + 1], p - k);
		}
	}

	/// <summary>Tweens on one timeline, driven by the sequence: each starts when the sequence reaches it.</summary>
	public sealed class Sequence : Tween
	{
		readonly List<Tween> children = new List<Tween>();
		float lastStart, at;
		int loop;

		internal Sequence() { }

		public Sequence Append(Tween tween) { return Insert(duration, tween); }

		public Sequence Join(Tween tween) { return Insert(lastStart, tween); }

		public Sequence Insert(float atPosition, Tween tween)
		{
			tween.parent = this;
			tween.start = lastStart = atPosition;
			int i = children.Count;
			while (i > 0 && children[i - 1].start > atPosition) i--;
			children.Insert(i, tween);
			duration = Mathf.Max(duration, atPosition + tween.Full);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			lastStart = duration;
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return Append(new Tweener(null, null, null, Vector3.zero, 0) { onComplete = callback });
		}

		/// <summary>The length of one loop.</summary>
		public float Duration() { return duration; }

		internal override void Goto(float to, bool forward)
		{
			if (!forward) loop = Index(to);
			// Going forward, each loop passed in this step is run to its end first, so callbacks come in order.
			else
				while (duration > 0 && loop + 1 < loops && to >= (loop + 1) * duration)
				{
					Move(Map(loop, duration));
					loop++;
					Move(Map(loop, 0));
				}
			Move(Map(loop, Mathf.Min(to - loop * duration, duration)));
		}

		/// <summary>Moves the sequence's time within a loop, bringing along each tween that the move passes.</summary>
		void Move(float to)
		{
			float from = at;
			at = to;
			if (to >= from)
			{
				foreach (var c in children)
					if (c.start <= to && c.start + c.Full >= from) c.Seek(to - c.start, true);
			}
			else
				for (int i = children.Count - 1; i >= 0; i--)
				{
					var c = children[i];
					if (c.start <= from && c.start + c.Full >= to) c.Seek(to - c.start, false);
				}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tweener { t.ease = ease; return t; }

		/// <summary>The end value is taken as an offset from the start value.</summary>
		public static T SetRelative<T>(this T t) where T : Tweener { t.relative = true; return t; }

		/// <summary>loops -1 repeats forever.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return Make(target, () => new Vector3(target.position.x, 0, 0), v => { var p = target.position; p.x = v.x; target.position = p; }, new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return Make(target, () => new Vector3(target.position.y, 0, 0), v => { var p = target.position; p.y = v.x; target.position = p; }, new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
		}

		/// <summary>Tweens the Euler angles straight from the start's to the end's.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Make(target, () => new Vector3(target.localScale.y, 0, 0), v => { var s = target.localScale; s.y = v.x; target.localScale = s; }, new Vector3(endValue, 0, 0), duration);
		}

		/// <summary>Shakes around the start position and ends exactly on it; randomness turns each swing by up to that many degrees.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness)
		{
			return Shake(Make(target, () => target.position, v => target.position = v, Vector3.zero, duration), strength, vibrato, randomness);
		}

		public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato)
		{
			return Shake(Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, Vector3.zero, duration), new Vector3(strength, 0, 0), vibrato, 90);
		}

		static Tweener Make(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, getter, setter, endValue, duration));
		}

		/// <summary>Swings to alternate sides, each smaller than the one before, about vibrato a second.</summary>
		static Tweener Shake(Tweener t, Vector3 strength, int vibrato, float randomness)
		{
			int n = Mathf.Max(2, Mathf.RoundToInt(vibrato * t.duration));
			t.shake = new Vector3[n + 1];
			for (int i = 1; i < n; i++)
				t.shake[i] = Quaternion.AngleAxis(Random.Range(-randomness, randomness), Vector3.forward) * strength * ((i % 2 == 0 ? 1f : -1f) * (1f - (float)i / n));
			t.ease = Ease.Linear;
			return t;
		}
	}
}
