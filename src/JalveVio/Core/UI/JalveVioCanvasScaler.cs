/*
 * Sets the CanvasScaler's width-or-height match from whether the screen is narrower than the
 * reference resolution. Update repeats this whenever the aspect changes, in the editor always and
 * in play mode only when updateOnAnyResolutionChange is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalveVio.Core.UI {

	[ExecuteInEditMode]
	public class JalveVioCanvasScaler : MonoBehaviour {
		
		[SerializeField] bool defaultMatchHeight = true;
		[SerializeField] bool updateOnAnyResolutionChange = false;
		[SerializeField] CanvasScaler canvasScaler = null;

		float lastAspect;
		

		// *******************
		// Public Methods

		public void UpdateMatch () {
			float constrainedAspect = (canvasScaler.referenceResolution.x) / canvasScaler.referenceResolution.y;
			float screenAspect = (float)Screen.width / Screen.height;
			
			// Example: a 1080x1920 reference gives 0.5625 and a 1080x2400 screen gives 0.45, which
			// is narrower, so with defaultMatchHeight the match becomes 0 (width).
			if (screenAspect < constrainedAspect) {
				canvasScaler.matchWidthOrHeight = defaultMatchHeight ? 0.0f : 1.0f;
			} else {
				canvasScaler.matchWidthOrHeight = defaultMatchHeight ? 1.0f : 0.0f;
			}
		}


		// *******************
		// Protected Methods
		
		void Update () {
			if (canvasScaler == null) {
				return;
			}

			if (Application.isPlaying && updateOnAnyResolutionChange == false) {
				return;
			}

			float screenAspect = (float)Screen.width / Screen.height;
			if (screenAspect != lastAspect) {
				UpdateMatch();
				lastAspect = screenAspect;
			}
		}
		
	}

}
