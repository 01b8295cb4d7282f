/*
 * The veil menu. Configure sets its fade's end alpha from the parent veil spawner, and
 * UpdateTargetAlpha sets the canvas group's alpha directly.
 */
using JalveVio.Core.CoreAnimation;
using UnityEngine;

namespace JalveVio.Core.UI {

	public class UIMenu_Veil : BaseMenu {
		
		[SerializeField] DirtyCoreTweenAlpha tweenAlpha = null;
		[SerializeField] CanvasGroup canvasGroup = null;
		
		public override void Configure () {
			tweenAlpha.endAlpha = transform.parent.GetComponent<UIMenuSpawner_Veil>().desiredAlpha;
		}

		public void UpdateTargetAlpha (float a) {
			canvasGroup.alpha = a;
		}
	}

}
