/*
 * Makes a JalveVioButton into an on/off toggle. A click flips isOn and fires onChangeEvent.
 * SetState sets isOn and fires onValueDirectlyChanged instead. When there is an Animator, both
 * paths set its onTrigger bool to isOn and its animateTrigger bool to choose whether the change
 * animates. SetDisabled passes interactability to the button.
 */
using System;
using JalveVio.Core.CoreAnimation;
using UnityEngine;

namespace JalveVio.Core.UI
{
	[RequireComponent(typeof(JalveVioButton))]
	public class JalveVioToggle : MonoBehaviour
	{
		[Serializable]
		public class ToggleChangeEvent : UnityEngine.Events.UnityEvent<bool>
		{
		}

		[SerializeField]
		private string onTrigger = "On";

		[SerializeField]
		private string animateTrigger = "Animate";

		public ToggleChangeEvent onChangeEvent;

		/// <summary>
		/// Callback for if the value is changed without the user pressing on the toggle (e.g., SetState).
		/// </summary>
		public Action onValueDirectlyChanged;

		[SerializeField]
		private Animator animator;

		private JalveVioButton jalveVioButton;


		/// <summary>
		/// Starts false, because Awake does not set it.
		/// </summary>
		public bool isOn { get; protected set; }


		private void Awake()
		{
			jalveVioButton = gameObject.GetComponent<JalveVioButton>();
			jalveVioButton.onClick.AddListener(HandleClick);
		}


		public void HandleClick()
		{
			isOn = !isOn;

			onChangeEvent.Invoke(isOn);

			if(animator == null)
			{
				return;
			}

			animator.SetBool(animateTrigger, true);
			animator.SetBool(onTrigger, isOn);
		}


		public void SetState(bool isOn, bool animate)
		{
			// When the toggle is inactive, the call only logs a warning and isOn stays unchanged.
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Attempting to set state on a toggle that is not active");
				return;
			}

			// Unlike the three-state toggle, the animator update and callback run even when the
			// value does not change.
			this.isOn = isOn;
			// As in HandleClick, a toggle may have no animator.
			if (animator != null)
			{
				animator.SetBool(animateTrigger, animate);
				animator.SetBool(onTrigger, isOn);
				if(animator.gameObject.activeInHierarchy)
				{
					animator.Update(0);
				}
			}
			if (onValueDirectlyChanged != null)
			{
				onValueDirectlyChanged();
			}
		}
		public void SetDisabled(bool disabled)
		{
			// Sets the button's desired interactable state, which is the reverse of disabled.
			jalveVioButton.desiredInteractableState = !disabled;
		}
	}
}
