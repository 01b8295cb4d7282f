/*
 * At Start, updates the canvas scaler's match and then the safe area, in that order, and then
 * raises a static event so listeners can adjust after both.
 */
using UnityEngine;

namespace JalveVio.Core.UI {

	public class CanvasAdjustmentsLifecycleManager : MonoBehaviour {

		public delegate void CanvasAdjustmentsFinished ();
		public static event CanvasAdjustmentsFinished OnCanvasAdjustmentsFinished;


		[SerializeField] JalveVioCanvasScaler canvasScaler = null;
		[SerializeField] SafeArea safeArea = null;


		// ********************
		// Protected Methods

		protected void Start () {
			canvasScaler.UpdateMatch();
			safeArea.UpdateSafeArea();

			if (OnCanvasAdjustmentsFinished != null ) {
				OnCanvasAdjustmentsFinished.Invoke();
			}
		}
		
	}

}
