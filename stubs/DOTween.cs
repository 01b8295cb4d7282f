// Stand-in for DOTween: tweens of the value types src/ uses, advanced each frame by the host with
// their delay and ease; SetDelay, SetEase, OnComplete, Kill and IsPlaying; Transform DOScale and
// DOMove. The start value is read when the delay has passed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	/// <summary>
	/// Only five eases exist here, while DOTween's Ease has many more.
	/// </summary>
	public enum Ease { Linear, OutQuad, InOutQuad, InCirc, OutBounce }

	public abstract class Tween
	{
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal Action onComplete;
		internal bool killed, started;

		public bool IsPlaying() => !killed;

		public void Kill(bool complete = false)
		{
			if (killed) { return; }
			if (complete)
			{
				Apply(1f);
				onComplete?.Invoke();
			}
			killed = true;
		}

		internal void Step(float deltaTime)
		{
			elapsed += deltaTime;
			if (elapsed < delay) { return; }
			if (!started)
			{
				started = true;
				Begin();
			}
			float t = duration <= 0 ? 1f : Math.Min(1f, (elapsed - delay) / duration);
			Apply(Evaluate(ease, t));
			if (t >= 1f)
			{
				killed = true;
				onComplete?.Invoke();
			}
		}

		protected abstract void Begin();
		internal abstract void Apply(float easedTime);

		static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
				case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
				case Ease.OutBounce:
					if (t < 1 / 2.75f) { return 7.5625f * t * t; }
					if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default: return 1 - (1 - t) * (1 - t);
			}
		}
	}

	public class Tweener : Tween
	{
		readonly Action begin;
		readonly Action<float> apply;

		internal Tweener(Action begin, Action<float> apply)
		{
			this.begin = begin;
			this.apply = apply;
		}

		protected override void Begin() => begin();
		internal override void Apply(float easedTime)
		{
			if (!started) { started = true; Begin(); }
			apply(easedTime);
		}

		public Tweener SetDelay(float delay) { this.delay = delay; return this; }
		public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
		public Tweener OnComplete(Action action) { onComplete = action; return this; }
	}

	public static class DOTween
	{
		static List<Tween> tweens = new List<Tween>();

		static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			T start = default;
			Tweener tween = new Tweener(() => start = getter(), t => setter(lerp(start, endValue, t))) { duration = duration };
			tweens.Add(tween);
			return tween;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => To(getter, setter, endValue, duration, Mathf.LerpUnclamped);
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) => To(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => To(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => To(getter, setter, endValue, duration, Vector3.LerpUnclamped);
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) => To(getter, setter, endValue, duration, Color.LerpUnclamped);

		/// <summary>Called by the host once a frame.</summary>
		internal static void Step(float deltaTime)
		{
			// Tweens move only when the host calls Step, while DOTween drives its own updates each
			// frame.
			foreach (Tween tween in tweens.ToList())
			{
				if (!tween.killed) { tween.Step(deltaTime); }
			}
			tweens.RemoveAll(t => t.killed);
		}

		internal static void KillAllForReset() => tweens.Clear();
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) => DOTween.To(() => target.position, x => target.position = x, endValue, duration);
	}
}
