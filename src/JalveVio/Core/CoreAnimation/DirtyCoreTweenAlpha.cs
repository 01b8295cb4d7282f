using UnityEngine;

namespace JalveVio.Core.CoreAnimation {

	/// <summary>
	/// Fades a CanvasGroup from startAlpha to endAlpha.
	/// </summary>
	public class DirtyCoreTweenAlpha : DirtyCoreTweener {

		[SerializeField] CanvasGroup canvasGroup = null;
		[SerializeField] float startAlpha = 0f;
		public float endAlpha = 1f;


		// ************************
		// Protected Methods

		protected override void Apply (float progress) {
			canvasGroup.alpha = Mathf.LerpUnclamped(startAlpha, endAlpha, progress);
		}

	}

}
