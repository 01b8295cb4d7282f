using EasyEditor;
using System;
using System.Collections.Generic;
using JalveVio.Core.CoreAnimation;
using UnityEngine;

namespace JalveVio.Core.Transitionable
{
	/// <summary>
	/// A transitionable object that uses animations (as opposed to tweens)
	/// </summary>
	[RequireComponent(typeof(AnimationEventSender))] // will send OnAnimationEnded events
	[RequireComponent(typeof(UnityEngine.Animation))] // required as the type of animation to use
	public class AnimatedTransitionableObject : ConvenientTransitionableObject, IAnimationEventResponder_Ended
	{
		[SerializeField]
		private UnityEngine.Animation animationPlayer;

		[SerializeField]
		private AnimationClip introAnimation;

		[SerializeField]
		private AnimationClip outroAnimation;

		/// <summary>
		/// Parallel to otherStateClips: the clip at index i plays for the name at index i.
		/// </summary>
		[SerializeField]
		private List<string> otherStateNames = new List<string>();

		[SerializeField]
		private List<AnimationClip> otherStateClips = new List<AnimationClip>();

		Action onIntroComplete;
		Action onOutroComplete;

		/// <summary>
		/// Pending callbacks for animated state changes, keyed by clip name and removed once they
		/// run.
		/// </summary>
		Dictionary<string, Action> otherStateNameToOnComplete = new Dictionary<string, Action>();


		/// <summary>
		/// Show the animated transitionable object
		/// </summary>
		/// <param name="animated">Should the object transition in or instantly appear?</param>
		/// <param name="onComplete">Action to execute when the transition if finished</param>
		public override void Show(bool animated, Action onComplete)
		{
			// Activated before playing, because an inactive object does not play its Animation.
			gameObject.SetActive(true);
			isShown = true;

			if (animated && introAnimation != null)
			{
				animationPlayer.Play(introAnimation.name);
			}

			// When animated, the callback waits for the intro clip's end event. When not animated,
			// or with no intro clip, it runs at once below.
			onIntroComplete = onComplete;

			if ((!animated || introAnimation == null) && onComplete != null)
			{
				onComplete();
			}
		}


		/// <summary>
		/// Hides the animated transitionable object
		/// </summary>
		/// <param name="animated">Should the object transition out or instantly disappear?</param>
		/// <param name="onComplete">Action to execute when the transition if finished</param>
		public override void Hide(bool animated, Action onComplete)
		{
			isShown = false;

			if (animated && outroAnimation != null)
			{
				animationPlayer.Play(outroAnimation.name);
			}
			else if(ignoreNextSetInactive)
			{
				ignoreNextSetInactive = false;
			}
			else
			{
				gameObject.SetActive(false);
			}

			// When animated, the callback waits for the outro clip's end event; with no outro clip
			// it runs at once.
			onOutroComplete = onComplete;

			if ((!animated || outroAnimation == null) && onComplete != null)
			{
				onComplete();
			}
		}


		/// <summary>
		/// Transitions between states, e.g. from idle to attacking
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		/// <param name="animated">Should the transition be animated?</param>
		/// <param name="onComplete">Action to execute when the transition is finished</param>
		public override void TransitionTo(string state, bool animated, Action onComplete)
		{
			int index = otherStateNames.IndexOf(state);
			if (animated && index > -1)
			{
				// Rewinding a clip that is still playing restarts it from the beginning.
				if (animationPlayer.IsPlaying(otherStateClips[index].name))
				{
					animationPlayer.Rewind(otherStateClips[index].name);
				}

				animationPlayer.Play(otherStateClips[index].name);
			}
			if (onComplete != null)
			{
				//If it's instant, we transition, then call it. If it's animated, we register it for the end of the transition
				if (!animated)
				{
					onComplete();
				}
				else if (index > -1)
				{
					// A clip asked for again before its end keeps the pending callback, and both run
					// when it ends.
					otherStateNameToOnComplete.TryGetValue(otherStateClips[index].name, out Action pending);
					otherStateNameToOnComplete[otherStateClips[index].name] = pending + onComplete;
				}

			}
		}


		/// <summary>
		/// Check to see if the transitionable object is currently intro'ed? (shown? like when completely visible on screen?)
		/// This is useful for when a class wants to show the object (intro/fade in), but doesn't know if it's done with it and the screen doesn't normally call HIDE on objects
		/// It will check to see if this has been shown and if so, call HIDE first before calling SHOW again
		/// </summary>
		/// <returns>True if isShown is true. False otherwise.</returns>
		public override bool IsShown( )
		{
			return isShown;
		}


		/// <summary>
		/// Change the clip used for the intro (e.g., animated in) animation
		/// </summary>
		/// <param name="clip">Clip to use when showing</param>
		public void SetIntroClip(AnimationClip clip)
		{
			introAnimation = clip;
		}


		/// <summary>
		/// Change the clip used for the outro (e.g., animated out) animation
		/// </summary>
		/// <param name="clip">Clip to use when hiding</param>
		public void SetOutroClip(AnimationClip clip)
		{
			outroAnimation = clip;
		}


		/// <summary>
		/// Response to an animation ended event being fired
		/// </summary>
		/// <param name="clip">Clip that caused the event</param>
		public virtual void OnAnimationEnded(AnimationClip clip)
		{
			// The end of the outro always deactivates the object, without reading
			// ignoreNextSetInactive, and only then runs the callback.
			if(outroAnimation != null && clip == outroAnimation)
			{
				gameObject.SetActive(false);
				if(onOutroComplete != null)
				{
					onOutroComplete();
				}
			}
			else if(introAnimation != null && clip == introAnimation && onIntroComplete != null)
			{
				onIntroComplete();
			}
			else if(otherStateNameToOnComplete.ContainsKey(clip.name))
			{
				// One-shot: the entry is removed after its callback has run.
				otherStateNameToOnComplete[clip.name]();
				otherStateNameToOnComplete.Remove(clip.name);
			}
		}
	}
}
