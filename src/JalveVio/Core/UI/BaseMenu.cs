using System;
using JalveVio.Core.Events;
using JalveVio.Core.Transitionable;
using UnityEngine;

namespace JalveVio.Core.UI {

	/// <summary>
	/// The base class for all UIMenus
	/// </summary>
	public class BaseMenu : MonoBehaviour, IEventResponder {
		#region VARIABLES

		[SerializeField, EasyEditor.Inspector(group = "Required")]
		protected TransitionableObject transition; // An external specific component that handles how this UIMenu is animated. This transition state is the same regardless of the current UIState

		public TransitionableObject Transition {
			get { return transition; }
			private set { transition = value; }
		}

		protected BaseMenuSpawner parentSpawner;

		protected bool configured;
		#endregion

		#region LIFECYCLE methods

		// If the UIMenu variable is not null, this method is called when the UIMenu is first made active in scene.
		protected virtual void Awake () {
			// Falls back to a transition on the same object when none is assigned.
			if (transition == null) { transition = GetComponent<TransitionableObject>(); }
		}
		
		#endregion

		#region EXTERNAL methods
		// This method should be called in the script responsible for referencing this UIMenu after it has been instantiated.
		public virtual void Show (bool animated, Action onComplete, BaseMenuSpawner spawner) {
			// The spawner passed in decides whether this menu counts as modal for the veil.
			parentSpawner = spawner;

			Action TransitionOnComplete = () => {
				OnShowComplete();
				if (onComplete != null) { onComplete.Invoke(); }
			};

			if (transition != null) {
				// Without a transition, the object is activated and completion runs at once.
				transition.Show(animated, TransitionOnComplete);
			}
			else {
				gameObject.SetActive(true);
				TransitionOnComplete();
			}

			// The modal event is sent when showing starts, not when it finishes.
			if (parentSpawner != null && parentSpawner.isModal && EventsManager.Instance != null) {
				if (GetOverrideVeilAlpha() == null) {
					EventsManager.Instance.SendEvent(new UIEvent_ModalSpawned(parentSpawner));
				}
				else {
					EventsManager.Instance.SendEvent(new UIEvent_ModalSpawned(parentSpawner, GetOverrideVeilAlpha().Value));
				}
			}
		}

		/// <summary>
		/// Subclasses return a value to dim the veil to that alpha instead of the full alpha of 1.
		/// </summary>
		public virtual float? GetOverrideVeilAlpha () {
			return null;
		}

		// This method should be called in the script responsible for referencing this UIMenu before it has been destroyed.
		public virtual void Hide (bool animated, Action onComplete) {
			// Reverse of Show: the caller's callback runs before OnHideComplete, which by default
			// destroys this object.
			Action TransitionOnComplete = () => {
				if (onComplete != null) { onComplete.Invoke(); }
				OnHideComplete();
			};

			// The modal event is sent before hiding starts, so a hide that completes at once and
			// shows the menu again leaves the veil up.
			if (parentSpawner != null && parentSpawner.isModal) {
				EventsManager.Instance.SendEvent(new UIEvent_ModalDespawned(parentSpawner));
			}

			if (transition != null) {
				transition.Hide(animated, TransitionOnComplete);
			}
			else {
				TransitionOnComplete();
			}
		}

		protected virtual void OnShowComplete () {}

		/// <summary>
		/// This is an example of a OnHideComplete() definition that removes the UIMenu's occupancy of scene. You can also use this method to reset any values that should change each time this is shown, such as assigning values to text fields or updating style customization based on state.
		/// </summary>
		protected virtual void OnHideComplete () {
			EventsManager.Instance.RegisterResponder(this, false);
			Destroy(gameObject);
		}

		/// <summary>
		/// Sets the flag and registers for events; the spawner calls this before Show.
		/// </summary>
		public virtual void Configure () {
			configured = true;

			if (EventsManager.Instance != null) {
				EventsManager.Instance.RegisterResponder(this, true);
			}
		}

		public virtual void HandleEvent (BaseEvent baseEvent) {}

		public virtual void End () {
			configured = false;
		}

		/// <summary>
		/// Unregisters again in case the menu is destroyed without going through OnHideComplete.
		/// </summary>
		public virtual void OnDestroy () {
			if (EventsManager.Instance != null) {
				EventsManager.Instance.RegisterResponder(this, false);
			}
		}
		#endregion
	}

}
