using DG.Tweening;
using EasyEditor;
using System;
using System.Collections.Generic;
using JalveVio.Core.CoreAnimation;
using UnityEngine;

namespace JalveVio.Core.Transitionable
{
	/// <summary>
	/// A transitionable object that uses tweens (as opposed to animations)
	/// </summary>
	public class TweenedTransitionableObject : ConvenientTransitionableObject
	{
		/// <summary>
		/// With outroIsReverseIntro set, these same tweeners also serve as the outro.
		/// </summary>
		[Inspector(group = "Base Tweens", order = 5)]
		[SerializeField]
		private DirtyCoreTweener[] introTweeners;

		/// <summary>
		/// Hidden in the inspector when outroIsReverseIntro is set, because the outro then reuses
		/// the intro tweeners.
		/// </summary>
		[Inspector(group = "Base Tweens", order = 20)]
		[Visibility("outroIsReverseIntro", false)]
		[SerializeField]
		private DirtyCoreTweener[] outroTweeners;

		[BeginHorizontal]
		[SerializeField]
		private bool outroIsReverseIntro;

		/// <summary>
		/// Index of the tweener whose completion deactivates the object and runs Hide's callback.
		/// If it lies outside the used array, no tweener does this, so the object stays active and
		/// the callback does not run.
		/// </summary>
		[EndHorizontal]
		[SerializeField]
		private int outroOnCompleteIndex;

		/// <summary>
		/// Parallel to eventTweeners: the name at index i selects eventTweeners[i]. TransitionTo
		/// ignores names that are not listed.
		/// </summary>
		[Inspector(group = "Other Events", foldable = true)]
		[SerializeField]
		private List<string> otherEventNames;

		[SerializeField]
		private List<TweenerListWrapper> eventTweeners;


		/// <summary>
		/// True while an outro is under way. It is read only for TransitionTo's overlap warning.
		/// </summary>
		bool outroIsPlaying;


		/// <summary>
		/// Show the tweened transitionable object, animated
		/// </summary>
		public override void Show()
		{
			Show(true, null);
		}


		/// <summary>
		/// Show the tweened transitionable object, optionally animated
		/// </summary>
		/// <param name="animated">Should the object transition in or instantly appear?</param>
		public override void Show(bool animated)
		{
			Show(animated, null);
		}


		/// <summary>
		/// Hide the tweened transitionable object, animated
		/// </summary>
		public override void Hide()
		{
			Hide(true, null);
		}


		/// <summary>
		/// Hide the tweened transitionable object, optionally animated
		/// </summary>
		/// <param name="animated">Should the object transition out or instantly disappear?</param>
		public override void Hide(bool animated)
		{
			Hide(animated, null);
		}


		/// <summary>
		/// Transitions between states, e.g. from idle to attacking
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		public override void TransitionTo(string state)
		{
			TransitionTo(state, true, null);
		}


		/// <summary>
		/// Transitions between states, e.g. from idle to attacking
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		/// <param name="animated">Should the transition be animated?</param>
		public override void TransitionTo(string state, bool animated)
		{
			TransitionTo(state, animated, null);
		}


		/// <summary>
		/// Show the tweened transitionable object, optionally animated
		/// </summary>
		/// <param name="animated">Should the object transition in or instantly appear?</param>
		/// <param name="onComplete">Action to execute when the transition if finished</param>
		public override void Show(bool animated, Action onComplete)
		{
			// GetPlayingTween finds the first playing tweener in intro, outro, event order. That
			// tweener decides through warnOnOverlap whether to warn, and it is the one killed with
			// Kill(true).
			if(AnyTweenIsPlaying() != TweenInProgress.None)
			{
				if(GetPlayingTween().warnOnOverlap)
				{
					Debug.LogWarning("Attempting to show " + gameObject.name + " while another transition was playing: " + AnyTweenIsPlaying().ToString());

					if (AnyTweenIsPlaying() == TweenInProgress.EventTween)
					{
						Debug.LogWarning("State in progress: " + EventTweenInProgress());
					}
				}

				GetPlayingTween().Kill(true);
			}

			// isShown becomes true now, before the intro has finished.
			gameObject.SetActive(true);
			isShown = true;

			if (animated && introTweeners.Length > 0)
			{
				bool completed = false;
				for (int i = 0; i < introTweeners.Length; i++)
				{
					// Every intro tweener is given the same callback, which runs only for the first
					// to complete.
					introTweeners[i].Play(true, () =>
					{
						if (onComplete != null && !completed)
						{
							completed = true;
							onComplete();
						}
					}, true);
				}
			}
			else
			{
				// When not animated, or with no intro tweeners, every intro tweener jumps to its
				// end and the callback runs at once.
				for (int i = 0; i < introTweeners.Length; i++)
				{
					introTweeners[i].SkipTo(true);
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}


		/// <summary>
		/// Hide the tweened transitionable object, optionally animated
		/// </summary>
		/// <param name="animated">Should the object transition out or instantly disappear?</param>
		/// <param name="onComplete">Action to execute when the transition if finished</param>
		public override void Hide(bool animated, Action onComplete)
		{
			outroIsPlaying = true;
			if (AnyTweenIsPlaying() != TweenInProgress.None)
			{
				if (GetPlayingTween().warnOnOverlap)
				{
					Debug.LogWarning("Attempting to hide " + gameObject.name + " while another transition was playing: " + AnyTweenIsPlaying().ToString());

					if (AnyTweenIsPlaying() == TweenInProgress.EventTween)
					{
						Debug.LogWarning("State in progress: " + EventTweenInProgress());
					}

					if (outroIsReverseIntro)
					{
						Debug.LogWarning("Playing intro as an outro");
					}
				}

				outroIsPlaying = false;
				GetPlayingTween().Kill(true);
			}

			// isShown drops at the start of the outro, not at its end.
			isShown = false;
			if (animated)
			{
				// Returns early only when the chosen tweener set is non-empty. Otherwise it falls
				// through to the instant path below.
				if ((outroIsReverseIntro && introTweeners.Length > 0) || (!outroIsReverseIntro && outroTweeners.Length > 0))
				{
					if (outroIsReverseIntro)
					{
						for (int i = 0; i < introTweeners.Length; i++)
						{
							// Only the tweener at outroOnCompleteIndex carries the completion
							// work; the others play with no callback.
							if (i == outroOnCompleteIndex)
							{
								// As in the outro branch below, deactivation comes first, so a
								// callback that shows the object again leaves it active.
								introTweeners[i].Play(false, () =>
								{
									outroIsPlaying = false;
									if(ignoreNextSetInactive)
									{
										ignoreNextSetInactive = false;
									}
									else
									{
										gameObject.SetActive(false);
									}
									if (onComplete != null)
									{
										onComplete();
									}
								}, false);
							}
							else
							{
								introTweeners[i].Play(false, null, true);
							}
						}
					}
					else
					{
						for (int i = 0; i < outroTweeners.Length; i++)
						{
							if (i == outroOnCompleteIndex)
							{
								outroTweeners[i].Play(true, () =>
								{
									if(ignoreNextSetInactive)
									{
										ignoreNextSetInactive = false;
									}
									else
									{
										gameObject.SetActive(false);
									}
									outroIsPlaying = false;
									if (onComplete != null)
									{
										onComplete();
									}
								}, false);
							}
							else
							{
								outroTweeners[i].Play(true, null, false);
							}
						}
					}
					return;
				}
			}

			// The instant path skips intro tweeners with false and outro tweeners with true, the
			// same flags Play uses above.
			if (outroIsReverseIntro)
			{
				for (int i = 0; i < introTweeners.Length; i++)
				{
					introTweeners[i].SkipTo(false);
				}
			}
			else
			{
				for (int i = 0; i < outroTweeners.Length; i++)
				{
					outroTweeners[i].SkipTo(true);
				}
			}

			// Consumes the one-shot flag instead of deactivating.
			if (!ignoreNextSetInactive)
			{
				gameObject.SetActive(false);
			}
			else
			{
				ignoreNextSetInactive = false;
			}

			outroIsPlaying = false;

			// The callback runs last, after deactivation and the flag reset.
			if (onComplete != null)
			{
				onComplete();
			}
		}


		/// <summary>
		/// Transitions between states, e.g. from idle to attacking
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		/// <param name="animated">Should the transition be animated?</param>
		/// <param name="onComplete">Action to execute when the state has finished transitioning</param>
		public override void TransitionTo(string state, bool animated, Action onComplete)
		{
			if (AnyTweenIsPlaying() != TweenInProgress.None)
			{
				if (GetPlayingTween().warnOnOverlap)
				{
					Debug.LogWarning("Attempting to transition " + gameObject.name + " to state " + state + " while another transition was playing: " + AnyTweenIsPlaying().ToString());

					if (AnyTweenIsPlaying() == TweenInProgress.EventTween)
					{
						Debug.LogWarning("State in progress: " + EventTweenInProgress());
					}

					if (outroIsReverseIntro && outroIsPlaying)
					{
						Debug.LogWarning("Playing intro as an outro");
					}
				}
				GetPlayingTween().Kill(true);
			}

			// For an unlisted state nothing plays and onComplete never runs.
			int index = otherEventNames.IndexOf(state);

			if (index > -1)
			{
				// eventTweeners needs at least as many entries as otherEventNames.
				List<DirtyCoreTweener> tweeners = eventTweeners[index].tweeners;
				if(!animated)
				{
					for (int i = 0; i < tweeners.Count; i++)
					{
						tweeners[i].SkipTo(true);
					}
					if (onComplete != null)
					{
						onComplete();
					}
				}
				else
				{
					// Each tweener gets the same callback, which runs only for the first to
					// complete. With an empty list, onComplete never runs on this path.
					bool completed = false;
					for (int i = 0; i < tweeners.Count; i++)
					{
						tweeners[i].Play(true, () =>
						{
							if(onComplete != null && !completed)
							{
								completed = true;
								onComplete();
							}
						}, false);
					}
				}
			}
		}


		/// <summary>
		/// Check to see if the transitionable object is currently intro'ed? (shown? like when completely visible on screen?)
		/// This is useful for when a class wants to show the object (intro/fade in), but doesn't know if it's done with it and the screen doesn't normally call HIDE on objects
		/// It will check to see if this has been shown and if so, call HIDE first before calling SHOW again
		/// </summary>
		/// <returns>True if isShown is true. False otherwise.</returns>
		public override bool IsShown()
		{
			return isShown;
		}


		/// <summary>
		/// Classifies the first playing tweener by the list that holds it, checking intro, then
		/// outro, then events. Returns None when nothing plays.
		/// </summary>
		protected TweenInProgress AnyTweenIsPlaying()
		{
			DirtyCoreTweener playingTween = GetPlayingTween();
			if(playingTween != null)
			{
				for (int i = 0; i < introTweeners.Length; i++)
				{
					if (introTweeners[i] != null)
					{
						if (introTweeners[i] == playingTween)
						{
							return TweenInProgress.Intro;
						}
					}
				}
				for (int i = 0; i < outroTweeners.Length; i++)
				{
					if (outroTweeners[i] != null)
					{
						if (outroTweeners[i] == playingTween)
						{
							return TweenInProgress.Outro;
						}
					}
				}
				for (int eventTweener = 0; eventTweener < eventTweeners.Count; eventTweener++)
				{
					for (int tweener = 0; tweener < eventTweeners[eventTweener].tweeners.Count; tweener++)
					{
						DirtyCoreTweener tween = eventTweeners[eventTweener].tweeners[tweener];
						if (tween != null)
						{
							if (tween == playingTween)
							{
								return TweenInProgress.EventTween;
							}
						}
					}
				}
			}

			return TweenInProgress.None;
		}


		/// <summary>
		/// Null entries are skipped. Returns null when no tweener is playing.
		/// </summary>
		protected DirtyCoreTweener GetPlayingTween()
		{
			for (int i = 0; i < introTweeners.Length; i++)
			{
				if(introTweeners[i] != null && introTweeners[i].IsPlaying())
				{
					return introTweeners[i];
				}
			}
			for (int i = 0; i < outroTweeners.Length; i++)
			{
				if (outroTweeners[i] != null && outroTweeners[i].IsPlaying())
				{
					return outroTweeners[i];
				}
			}
			for (int eventTweener = 0; eventTweener < eventTweeners.Count; eventTweener++)
			{
				for (int tweener = 0; tweener < eventTweeners[eventTweener].tweeners.Count; tweener++)
				{
					DirtyCoreTweener tween = eventTweeners[eventTweener].tweeners[tweener];
					if (tween != null && tween.IsPlaying())
					{
						return tween;
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Name of the first event whose list holds a playing tweener, or empty when there is none.
		/// Used only in warnings.
		/// </summary>
		protected string EventTweenInProgress()
		{
			for (int eventTweener = 0; eventTweener < eventTweeners.Count; eventTweener++)
			{
				for (int tweener = 0; tweener < eventTweeners[eventTweener].tweeners.Count; tweener++)
				{
					DirtyCoreTweener tween = eventTweeners[eventTweener].tweeners[tweener];
					if (tween != null && tween.IsPlaying())
					{
						return otherEventNames[eventTweener];
					}
				}
			}
			return string.Empty;
		}


		[Serializable]
		public class TweenerListWrapper
		{
			public List<DirtyCoreTweener> tweeners;
		}


		protected enum TweenInProgress
		{
			None,
			Intro,
			Outro,
			EventTween
		}
	}
}
