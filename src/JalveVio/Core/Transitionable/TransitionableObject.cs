using System;
using UnityEngine;

namespace JalveVio.Core.Transitionable
{
	/// <summary>
	/// Convenience base class for TransitionableObjects
	/// </summary>
	public class ConvenientTransitionableObject : TransitionableObject
	{
		/// <summary>
		/// The shorter overloads default to animated with no callback, so subclasses only need to
		/// override the three-argument forms.
		/// </summary>
		public override void Show()
		{
			Show(true, null);
		}


		public override void Show(bool animated)
		{
			Show(animated, null);
		}


		/// <summary>
		/// Empty unless overridden. A subclass that leaves it alone shows nothing, and onComplete
		/// never runs.
		/// </summary>
		public override void Show(bool animated, Action onComplete)
		{
			// to be flushed out by derived classes
		}


		public override void Hide()
		{
			Hide(true, null);
		}


		public override void Hide(bool animated)
		{
			Hide(animated, null);
		}


		/// <summary>
		/// Empty unless overridden. A subclass that leaves it alone hides nothing, and onComplete
		/// never runs.
		/// </summary>
		public override void Hide(bool animated, Action onComplete)
		{
			// to be flushed out by derived classes
		}


		public override void TransitionTo(string state)
		{
			TransitionTo(state, true, null);
		}


		public override void TransitionTo(string state, bool animated)
		{
			TransitionTo(state, animated, null);
		}


		/// <summary>
		/// Empty unless overridden. A subclass that leaves it alone changes no state, and
		/// onComplete never runs.
		/// </summary>
		public override void TransitionTo(string state, bool animated, Action onComplete)
		{
			// to be flushed out by derived classes
		}


		/// <summary>
		/// Returns false unless overridden. isShown is not read here.
		/// </summary>
		public override bool IsShown()
		{
			return false;
		}
	}

	/// <summary>
	/// Represents an object that can show, hide, or transition to other states
	/// </summary>
	public abstract class TransitionableObject : MonoBehaviour
	{
		/// <summary>
		/// Set by Show and cleared at the start of Hide in the derived classes. IsShown reports it.
		/// </summary>
		protected bool isShown;
		/// <summary>
		/// One-shot flag. The next hide that would deactivate the object clears it instead.
		/// </summary>
		protected bool ignoreNextSetInactive;


		#region Abstract Methods


		/// <summary>
		/// Show this transitionable object, optionally animated
		/// </summary>
		public abstract void Show();
		/// <summary>
		/// Show this transitionable object, optionally animated
		/// </summary>
		/// <param name="animated">Should this object be animated in?</param>
		public abstract void Show(bool animated);
		/// <summary>
		/// Show this transitionable object, optionally animated, optionally executing a callback function at the end
		/// </summary>
		/// <param name="animated">Should this object be animated in?</param>
		/// <param name="onComplete">Action to execute when the object is finished showing</param>
		public abstract void Show(bool animated, Action onComplete);


		/// <summary>
		/// Hide this transitionable object, optionally animated
		/// </summary>
		public abstract void Hide();
		/// <summary>
		/// Hide this transitionable object, optionally animated
		/// </summary>
		/// <param name="animated">Should this object be animated out?</param>
		public abstract void Hide(bool animated);
		/// <summary>
		/// Hide this transitionable object, optionally animated, optionally executing a callback function at the end
		/// </summary>
		/// <param name="animated">Should this object be animated out?</param>
		/// <param name="onComplete">Action to execute when the object is finished hiding</param>
		public abstract void Hide(bool animated, Action onComplete);


		/// <summary>
		/// Transition this transitionable object into another state, optionally animated
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		public abstract void TransitionTo(string state);
		/// <summary>
		/// Transition this transitionable object into another state, optionally animated
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		/// <param name="animated">Should this object be animated?</param>
		public abstract void TransitionTo(string state, bool animated);
		/// <summary>
		/// Transition this transitionable object into another state, optionally animated,
		///  optionally executing a callback function at the end
		/// </summary>
		/// <param name="state">Name of the state to transition to</param>
		/// <param name="animated">Should this object be animated?</param>
		/// <param name="onComplete">Action to execute when the state has finished transitioning</param>
		public abstract void TransitionTo(string state, bool animated, Action onComplete);


		/// <summary>
		/// Check to see if the transitionable object is currently intro'ed? (shown? like when completely visible on screen?)
		/// This is useful for when a class wants to show the object (intro/fade in), but doesn't know if it's done with it and the screen doesn't normally call HIDE on objects
		/// It will check to see if this has been shown and if so, call HIDE first before calling SHOW again
		/// </summary>
		/// <returns>True if isShown is true. False otherwise.</returns>
		public abstract bool IsShown();


		#endregion  // Abstract Methods


		/// <summary>
		/// Called to tell the transitionable object to ignore its next call to SetActive(false) - useful for
		/// situations when an object is about to be deleted and we don't want animations to then be automatically disabled
		/// (e.g., you cannot kill a Unity coroutine after it has been disabled so stopping said disabling by call this function is required)
		/// </summary>
		public void IgnoreNextSetInactive()
		{
			// Cleared by the next hide that would otherwise have deactivated the object. In
			// AnimatedTransitionableObject the end of an animated outro does not read it.
			ignoreNextSetInactive = true;
		}
	}
}
