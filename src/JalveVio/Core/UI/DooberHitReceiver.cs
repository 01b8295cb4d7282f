/*
 * Marks a UI target that doobers fly to: each hit raises OnHit and, if a hit effect prefab is set,
 * spawns that effect under the given parent.
 */
using UnityEngine;

namespace JalveVio.Core.UI {
	
	public class DooberHitReceiver : MonoBehaviour {
		
		public delegate void Hit ();
		public event Hit OnHit;

		public GameObject hitFX;

		
		// **********************
		// Public Methods

		public void RecieveDooberHit (Vector2 screenSpacePosition, Transform dooberParent) {
			if (OnHit != null) {
				OnHit.Invoke();
			}

			if (hitFX != null) {
				GameObject fx = Instantiate(hitFX);
				// Parenting with worldPositionStays false comes before positioning, so the effect
				// is placed in screen pixels within the doober parent.
				fx.transform.SetParent(dooberParent, false);
				((RectTransform)fx.transform).SetPosition(screenSpacePosition, CoordinateSystem.ScreenSpacePixels);
			}
		}
		
	}

}
