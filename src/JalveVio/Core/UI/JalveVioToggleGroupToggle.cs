/*
 * One option in a JalveVioToggleGroup. A click is passed to the group, which decides the result
 * and calls back into SetState. SetState drives the animator and the optional text. Configure must
 * run before a click, or toggleGroup is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalveVio.Core.UI
{
	[RequireComponent(typeof(JalveVioButton))]
	public class JalveVioToggleGroupToggle : MonoBehaviour
	{
		[SerializeField]
		private string onTrigger = "On";

		[SerializeField]
		private string animateTrigger = "Animate";

		[SerializeField]
		private Animator animator;

		[SerializeField]
		private JalveVioToggleGroupToggleText text;

		private JalveVioToggleGroup toggleGroup;


		public void Awake()
		{
			// Keeps the animator's state while disabled, so a hidden toggle keeps its on/off look
			// when shown again.
			animator.keepAnimatorStateOnDisable = true;
		}

		public void Configure(JalveVioToggleGroup toggleGroup)
		{
			this.toggleGroup = toggleGroup;
		}

		
		public void HandleClick()
		{
			toggleGroup.HandleToggleClicked(this);
		}


		public void SetState(bool isOn, bool animate)
		{
			// Unlike the other toggles, this has no active check and needs an animator.
			animator.SetBool(animateTrigger, animate);
			animator.SetBool(onTrigger, isOn);
			if(animator.gameObject.activeInHierarchy)
			{
				animator.Update(0);
			}
			if (text != null)
			{
				text.UpdateText(isOn, animate);
			}
		}
	}
}
