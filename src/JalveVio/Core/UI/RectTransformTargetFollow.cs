/*
 * Each frame, moves this RectTransform's world x, y or both to the target's plus a fixed offset,
 * and leaves the other axes as they are. It does nothing while no target is set.
 */
using UnityEngine;

namespace JalveVio.Core.UI {

	public class RectTransformTargetFollow : MonoBehaviour {

		[SerializeField] RectTransform target;
		[SerializeField] bool trackX;
		[SerializeField] float xOffset;
		[SerializeField] bool trackY;
		[SerializeField] float yOffset;
		
		RectTransform rt;
		


		// *********************
		// Protected Methods

		public void SetTarget (RectTransform target) {
			this.target = target;
		}

		protected void Update () {
			if (target == null) {
				return;
			}

			if (rt == null) {
				// Cached on first use; the cast requires this object to carry a RectTransform.
				rt = (RectTransform)transform;
			}

			if (trackX) {
				rt.position = new Vector3(target.position.x + xOffset, rt.position.y, rt.position.z);
			}

			if (trackY) {
				rt.position = new Vector3(rt.position.x, target.position.y + yOffset, rt.position.z);
			}
		}
		
	}

}
