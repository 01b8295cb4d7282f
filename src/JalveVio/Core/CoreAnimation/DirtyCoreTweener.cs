using System;
using DG.Tweening;
using UnityEngine;

namespace JalveVio.Core.CoreAnimation {

	/// <summary>
	/// One DOTween-driven property change, played forward (start to end) or backward (end to start).
	/// Subclasses apply the eased progress, from 0 at the start to 1 at the end.
	/// </summary>
	public abstract class DirtyCoreTweener : MonoBehaviour {

		[SerializeField] protected float duration = 0.25f;
		[SerializeField] protected float delay;
		[SerializeField] protected Ease ease = Ease.OutQuad;
		public bool warnOnOverlap;

		float progress;
		Tweener tween;


		// ************************
		// Public Methods

		/// <summary>
		/// Plays towards the end (forward) or the start. With restart, or when it already stands at
		/// that end, it first jumps to the start of that direction, else it goes on from where it is.
		/// </summary>
		public void Play (bool forward, Action onComplete, bool restart) {
			Kill(false);
			if (restart || progress == (forward ? 1f : 0f)) {
				SetProgress(forward ? 0f : 1f);
			}

			tween = DOTween.To(() => progress, SetProgress, forward ? 1f : 0f, duration)
			.SetDelay(delay)
			.SetEase(ease)
			.OnComplete(() => {
				tween = null;
				if (onComplete != null) { onComplete(); }
			});
		}

		/// <summary>
		/// Jumps to the end of that direction without playing.
		/// </summary>
		public void SkipTo (bool forward) {
			Kill(false);
			SetProgress(forward ? 1f : 0f);
		}

		public bool IsPlaying () {
			return tween != null && tween.IsPlaying();
		}

		/// <summary>
		/// Stops the tween; with complete it jumps to its end and runs its callback.
		/// </summary>
		public void Kill (bool complete) {
			if (tween != null) {
				Tweener killed = tween;
				tween = null;
				killed.Kill(complete);
			}
		}


		// ************************
		// Protected Methods

		protected abstract void Apply (float progress);

		void SetProgress (float value) {
			progress = value;
			Apply(value);
		}

	}

}
