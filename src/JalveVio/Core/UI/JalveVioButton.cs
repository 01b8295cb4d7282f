/*
 * A UI button that sends a click only when a press is released while the pointer is over it. It
 * plays submit and cancel triggers on its own animator and ignores new presses during a cooldown
 * after each accepted click. OnPointerUp decides whether a release counts and OnPointerClick
 * forwards that click once. Update runs the cooldown down and then applies
 * desiredInteractableState.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace JalveVio.Core.UI {
	public class JalveVioButton : Button {
		
		// Animator
		public Animator animationController;
		public string canceledTrigger = "Cancel";
		public string submittedTrigger = "Submit";
		public float delayBetweenAcceptClicks = 0.75f;
		public float delayBeforeSendClick;


		private bool isPressed;
		private bool isExited;
		public bool desiredInteractableState = true;
		private bool sendClick;
		private float timeToWaitForClick;
		private bool wasPressedThisFrame;

	
		// ********************
		// Public Methods

		public override void OnPointerDown (PointerEventData eventData) {
			// Presses during the cooldown are ignored entirely, so isPressed stays false and the
			// matching pointer up sends no click.
			if (timeToWaitForClick == 0) {
				base.OnPointerDown(eventData);
				isPressed = true;
				animationController.ResetTrigger(submittedTrigger);
				animationController.ResetTrigger(canceledTrigger);
			}
		}

		public override void OnPointerUp (PointerEventData eventData) {
			base.OnPointerUp(eventData);
			// A release counts only if the press began here and the pointer is inside at release;
			// leaving and re-entering clears isExited, so that release still counts.
			if (isPressed && !isExited) {
				animationController.SetTrigger(submittedTrigger);
				timeToWaitForClick = delayBetweenAcceptClicks;
				wasPressedThisFrame = true;
				sendClick = true;
			}
			isPressed = false;
			isExited = false;
		}

		public override void OnPointerClick (PointerEventData eventData) {
			// sendClick makes the base click fire at most once per accepted release and never for
			// a cancelled one.
			if (sendClick) {
				base.OnPointerClick(eventData);
				sendClick = false;
			}
		}

		public override void OnPointerEnter (PointerEventData eventData) {
			base.OnPointerEnter(eventData);
			if (isPressed) {
				animationController.ResetTrigger(canceledTrigger);
				animationController.SetTrigger(animationTriggers.pressedTrigger);
				isExited = false;
			}
		}

		public override void OnPointerExit (PointerEventData eventData) {
			base.OnPointerExit(eventData);
			if (isPressed) {
				animationController.SetTrigger(canceledTrigger);
				isExited = true;
			}
		}


		// ********************
		// Protected Methods

		protected void Update () {
			
			// Example: with the 0.75 s default at 60 frames per second, about 45 updates pass
			// before the timer is clamped to 0 and presses are accepted again.
			if (timeToWaitForClick > 0) {
				timeToWaitForClick -= Time.deltaTime;
				if (timeToWaitForClick <= 0) {
					timeToWaitForClick = 0;
					interactable = desiredInteractableState;
				}
			}
			else if (interactable != desiredInteractableState) {
				interactable = desiredInteractableState;
			}
		}

		protected void LateUpdate () {
			// Only whether delayBeforeSendClick is positive matters here. The button goes
			// non-interactable at the end of the frame of an accepted release, and Update restores
			// it when the cooldown ends.
			if (wasPressedThisFrame && delayBeforeSendClick > 0) {
				interactable = false;
				wasPressedThisFrame = false;
			}
		}
		
	}
}
