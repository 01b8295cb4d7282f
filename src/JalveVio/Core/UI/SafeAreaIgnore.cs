/*
 * Sizes a RectTransform to the full screen in pixels and places it at the pixel origin. This
 * happens on enable and again each time the canvas adjustments finish, until the component is
 * disabled.
 */
using JalveVio.Core.UI;
using UnityEngine;

namespace JalveVio.Core.UI {

	public class SafeAreaIgnore : MonoBehaviour {
		
		[SerializeField] RectTransform rectTransform = null;


		// *******************
		// Protected Methods

		void OnEnable () {
			CanvasAdjustmentsLifecycleManager.OnCanvasAdjustmentsFinished += Excecute;
			Excecute();
		}

		void OnDisable () {
			CanvasAdjustmentsLifecycleManager.OnCanvasAdjustmentsFinished -= Excecute;
		}

		void Excecute () {
			rectTransform.SetSize(new Vector2(Screen.width, Screen.height), CoordinateSystem.ScreenSpacePixels);
			rectTransform.SetPosition(Vector2.zero, CoordinateSystem.ScreenSpacePixels, false);
		}

	}

}
