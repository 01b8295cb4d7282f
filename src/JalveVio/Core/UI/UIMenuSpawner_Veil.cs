/*
 * Shows the veil behind modal menus. It tracks which modal spawners are active, shows the veil for
 * the first one and hides it after the last one leaves. While several modals are active, it moves
 * itself among its siblings to sit just before the newest modal.
 */
using System.Collections.Generic;
using JalveVio.Core.Events;
using UnityEngine;

namespace JalveVio.Core.UI {

	public class UIMenuSpawner_Veil : BaseMenuSpawner {
		
		int startingIndex;
		List<BaseMenuSpawner> activeModalSpawners = new List<BaseMenuSpawner>();
		public float desiredAlpha = 1.0f;

		
		// *******************
		// Protected Methods

		protected override void Awake () {
			base.Awake();
			// Restored when one or no modal remains.
			startingIndex = transform.GetSiblingIndex();
		}
		
		public override void HandleEvent (BaseEvent baseEvent) {
			base.HandleEvent(baseEvent);

			switch (baseEvent) {
				case UIEvent_ModalSpawned modalStarted:
					// Every spawn resets the alpha, so a modal without an override sets it back to
					// 1.
					if (modalStarted.overrideVeilAlpha != null) {
						desiredAlpha = modalStarted.overrideVeilAlpha.Value;
					} else {
						desiredAlpha = 1.0f;
					}
					if (activeModalSpawners.Contains(modalStarted.modalSpawner) == false) {
						activeModalSpawners.Add(modalStarted.modalSpawner);
					}
					
					// Show calls clone.Configure, which reads the desiredAlpha set above.
					if (activeModalSpawners.Count == 1 && IsShown == false) {
						Show();
						EventsManager.Instance.SendEvent(new UIEvent_ModalStackStarted());
					}
					else if (activeModalSpawners.Count == 1) {
						// A repeat spawn of the only modal keeps the veil and takes its alpha.
						(clone as UIMenu_Veil).UpdateTargetAlpha(desiredAlpha);
					}
					else {
						// Example: a second modal at sibling index 5 moves the veil to 4, directly
						// before it, so the veil draws beneath the new modal.
						transform.SetSiblingIndex(modalStarted.modalSpawner.transform.GetSiblingIndex() - 1);

						if (clone != null) {
							(clone as UIMenu_Veil).UpdateTargetAlpha(desiredAlpha);
						}
					}
					break;
				case UIEvent_ModalDespawned modalEnded:
					if (activeModalSpawners.Contains(modalEnded.modalSpawner)) {
						activeModalSpawners.Remove(modalEnded.modalSpawner);
					}

					// The end of the list is the most recently added modal that remains, so the
					// veil moves back beneath it.
					if (activeModalSpawners.Count > 1) {
						transform.SetSiblingIndex(activeModalSpawners[activeModalSpawners.Count - 1].transform.GetSiblingIndex() - 1);
					}
					else {
						transform.SetSiblingIndex(startingIndex);
					}

					if (activeModalSpawners.Count == 0) {
						if (IsShown == true) {
							Hide();
							EventsManager.Instance.SendEvent(new UIEvent_ModalStackEnded());
						}
					}
					break;
			}
		}

	}

}
