using JalveVio.Core.Events;
using UnityEngine;

namespace JalveVio.Core.UI {
	public class BaseMenuSpawner : MonoBehaviour, IEventResponder {

		#region VARIABLES
		[SerializeField]
		public bool isModal;

		// If checked, this BaseMenu will be shown on app start
		[SerializeField]
		protected bool showAtLaunch;
		// A template that will used to instantiate a new BaseMenu when Show() is called
		[SerializeField]
		protected BaseMenu menuTemplate;
		protected bool showOnHideComplete;

		protected BaseMenu clone;

		public bool IsShown => clone != null;
		#endregion

		#region LIFECYCLE methods
		protected virtual void Awake () {
			// EventsManager.Instance must exist by the time this Awake runs.
			EventsManager.Instance.RegisterResponder(this, true);
		}

		protected virtual void OnDestroy () {
			if (EventsManager.Instance != null) {
				EventsManager.Instance.RegisterResponder(this, false);
			}
		}

		public virtual void HandleEvent (BaseEvent baseEvent) {
			switch (baseEvent) {
				case UIEvent_AppStart _:
					// Removes menus placed by hand before an optional launch menu is created, so
					// only the spawned clone remains.
					InitialClear();

					if (showAtLaunch) {
						Show(false);
					}
					break;
			}
		}

		/// <summary>
		/// Destroys UIMenus that were manually placed in editor
		/// </summary>
		protected virtual void InitialClear () {
			foreach (Transform child in transform) {
				Destroy(child.gameObject);
			}
		}
		#endregion

		#region EXTERNAL methods
		public void SetShowOnHideComplete () {
			showOnHideComplete = true;
		}

		/// <summary>
		/// Instantiates a new UIMenu off of the UIMenuSpanwer's UIMenuTemplate.
		/// This UIMenu will then be managed by that UIMenu's Transition component.
		/// </summary>
		public virtual void Show (bool animated = true) {
			// Only one clone per spawner; repeat calls do nothing while one exists.
			if (IsShown == true) { return; }

			// The clone is created as a child of this spawner; UIMenu_Veil relies on that parent.
			clone = Instantiate(menuTemplate.gameObject, transform).GetComponent<BaseMenu>();

			if (EventsManager.Instance != null) {
				EventsManager.Instance.RegisterResponder(clone, true);
			}

			clone.Configure();
			clone.Show(animated, null, this);
		}

		/// <summary>
		/// Destroys the UIMenu instantiated from that UIMenuSpawner's UIMenuTemplate.
		/// You can do additional behaviors in that UIMenu's OnHideComplete method.
		/// </summary>
		public virtual void Hide (bool animated = true) {
			if (IsShown == false) { return; }

			EventsManager.Instance.RegisterResponder(clone, false);
			// The clone is cleared before its hide starts, so IsShown is false while the hide
			// animation still plays, and a hide that completes at once can show a new clone.
			BaseMenu hiding = clone;
			clone = null;
			hiding.Hide(animated, OnHideComplete);
		}

		protected virtual void OnHideComplete () {
			if (showOnHideComplete == true) {
				// Show runs before the flag is cleared.
				Show(true);
				showOnHideComplete = false;
			}
		}
		#endregion

		#region GETTERS AND SETTERS
		public BaseMenu GetClone () {
			return clone;
		}
		#endregion

	}

}
