/*
 * Makes a JalveVioButton into a toggle with Off, On and Med states. A click flips between On and
 * Off and fires onChangeEvent. SetState can set any state, including Med, and fires
 * onValueDirectlyChanged instead. Both paths pass the state to an optional Animator as the integer
 * stateTrigger (0 Off, 1 On, 2 Med) together with the animateTrigger bool.
 */
using System;
using JalveVio.Core.CoreAnimation;
using UnityEngine;

namespace JalveVio.Core.UI
{
	[RequireComponent(typeof(JalveVioButton))]
	public class JalveVioThreeStateToggle : MonoBehaviour
	{
		[Serializable]
		public class ThreeStateToggleChangeEvent : UnityEngine.Events.UnityEvent<ThreeStateToggleState>
		{
		}

		public enum ThreeStateToggleState
		{
			Off,
			On,
			Med
		}

		[SerializeField]
		private string stateTrigger = "OnState";

		[SerializeField]
		private string animateTrigger = "Animate";

		public ThreeStateToggleChangeEvent onChangeEvent;

		/// <summary>
		/// Callback for if the value is changed without the user pressing on the toggle (e.g., SetState).
		/// </summary>
		public Action onValueDirectlyChanged;

		[SerializeField]
		private Animator animator;

		private JalveVioButton jalveVioButton;


		public ThreeStateToggleState CurrentState { get; protected set; }


		/// <summary>
		/// Every toggle starts On, and the button's clicks are routed to HandleClick.
		/// </summary>
		private void Awake()
		{
			jalveVioButton = gameObject.GetComponent<JalveVioButton>();
			jalveVioButton.onClick.AddListener(HandleClick);
			CurrentState = ThreeStateToggleState.On;
		}


		public void HandleClick()
		{
			// Any state other than On goes to On, so a click from Med gives On and a click from On
			// gives Off.
			if(CurrentState == ThreeStateToggleState.On)
			{
				CurrentState = ThreeStateToggleState.Off;
			}
			else
			{
				CurrentState = ThreeStateToggleState.On;
			}

			// Listeners are notified before the animator changes, and are still notified when
			// there is no animator.
			onChangeEvent.Invoke(CurrentState);

			if (animator == null)
			{
				return;
			}

			// A click always animates.
			animator.SetBool(animateTrigger, true);
			var val = 0;
			if (CurrentState == ThreeStateToggleState.On)
			{
				val = 1;
			}
			else if (CurrentState == ThreeStateToggleState.Med)
			{
				val = 2;
			}
			animator.SetInteger(stateTrigger, val);
		}


		public void SetState(ThreeStateToggleState state, bool animate)
		{
			// When the object is inactive, the call is ignored silently and the state does not
			// change.
			if(!gameObject.activeInHierarchy)
			{
				return;
			}

			// Setting the current state again does not update the animator and does not fire the
			// callback.
			if(CurrentState != state)
			{
				CurrentState = state;
				// As in HandleClick, a toggle may have no animator.
				if (animator != null)
				{
					animator.SetBool(animateTrigger, animate);
					int val = 0;
					if (CurrentState == ThreeStateToggleState.On)
					{
						val = 1;
					}
					else if (CurrentState == ThreeStateToggleState.Med)
					{
						val = 2;
					}
					animator.SetInteger(stateTrigger, val);

					if (animator.gameObject.activeInHierarchy)
					{
						// A zero-length update applies the new parameters in this frame.
						animator.Update(0);
					}
				}

				// onChangeEvent is not fired on this path.
				if (onValueDirectlyChanged != null)
				{
					onValueDirectlyChanged();
				}
			}
		}
	}
}
