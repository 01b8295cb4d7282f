using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JalveVio.Core.Utility {

	/// <summary>
	/// Passes this object's pointer click and pointer up on to listeners in code.
	/// </summary>
	public class PointerEventSender : MonoBehaviour, IPointerClickHandler, IPointerUpHandler {

		public event Action<PointerEventData> HandlePointerClick;
		public event Action HandlePointerUp;


		// ************************
		// Public Methods

		public void OnPointerClick (PointerEventData eventData) {
			if (HandlePointerClick != null) {
				HandlePointerClick(eventData);
			}
		}

		public void OnPointerUp (PointerEventData eventData) {
			if (HandlePointerUp != null) {
				HandlePointerUp();
			}
		}

	}

}
