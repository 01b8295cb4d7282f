/*
 * Makes this object follow a target on selected axes, at the offset it had at Start, either
 * snapping to place or easing with SmoothDamp. Each axis can be clamped to optional bounds, and
 * SetDistance replaces the stored offset.
 */
using UnityEngine;

namespace JalveVio.Core.Utility {

	public class TargetFollow : MonoBehaviour {

		public bool track = true;
		public GameObject target;

		public bool trackX;
		public bool trackY;
		public bool trackZ;

		public Vector3 minPosition;
		public bool useMinPositionX;
		public bool useMinPositionY;
		public bool useMinPositionZ;

		public Vector3 maxPosition;
		public bool useMaxPositionX;
		public bool useMaxPositionY;
		public bool useMaxPositionZ;

		Vector3 distanceFromTarget;

		public bool smooth;
		public float smoothTime = 0.3f;
		Vector3 velocity = Vector3.zero;


		// ************************
		// Protected Methods

		void Start () {
			if (target != null) {
				// The offset is target minus self. With no target at Start it stays zero until
				// SetDistance sets it.
				distanceFromTarget = target.transform.position - transform.position;
			}
		}

		void Update () {
			// Skips the move while the current offset equals the stored one, using Vector3's
			// approximate equality.
			if (track && target != null && (target.transform.position - transform.position != distanceFromTarget)) {
				if (!smooth) {
					transform.position = GetNewTargetPosition();
				} else {
					// velocity persists between frames, so the object eases in over roughly
					// smoothTime seconds, 0.3 by default.
					transform.position = Vector3.SmoothDamp(transform.position, GetNewTargetPosition(), ref velocity, smoothTime);
				}
			}
		}

		public void SetDistance (Vector3 distance) {
			distanceFromTarget = distance;
		}

		Vector3 GetNewTargetPosition() {
			Vector3 newPosition = transform.position;

			if (trackX) {
				newPosition.x = target.transform.position.x - distanceFromTarget.x;
			}
			if (trackY) {
				newPosition.y = target.transform.position.y - distanceFromTarget.y;
			}
			if (trackZ) {
				newPosition.z = target.transform.position.z - distanceFromTarget.z;
			}

			// Minimums are applied before maximums, so the maximum wins if the two overlap.
			// Example: target x 10 with offset x 2 gives 8, and a minimum of 9 raises it to 9.
			if (useMinPositionX && newPosition.x < minPosition.x) {
				newPosition.x = minPosition.x;
			}
			if (useMinPositionY && newPosition.y < minPosition.y) {
				newPosition.y = minPosition.y;
			}
			if (useMinPositionZ && newPosition.z < minPosition.z) {
				newPosition.z = minPosition.z;
			}

			if (useMaxPositionX && newPosition.x > maxPosition.x) {
				newPosition.x = maxPosition.x;
			}
			if (useMaxPositionY && newPosition.y > maxPosition.y) {
				newPosition.y = maxPosition.y;
			}
			if (useMaxPositionZ && newPosition.z > maxPosition.z) {
				newPosition.z = maxPosition.z;
			}

			return newPosition;
		}

	}

}
