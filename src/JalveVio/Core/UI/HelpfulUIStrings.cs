/*
 * Holds two inline icon text strings set in the inspector and exposes them through a static
 * instance, which each Awake overwrites with the latest component.
 */
using UnityEngine;

namespace JalveVio.Core.UI {

	public class HelpfulUIStrings : MonoBehaviour {

		public static HelpfulUIStrings instance;

		[SerializeField] string pointIconTextInLine = string.Empty;
		[SerializeField] string currencyIconTextInLine = string.Empty;

		public string PointIconTextInLine => pointIconTextInLine;
		public string CurrencyIconTextInLine => currencyIconTextInLine;

		
		// ********************
		// Protected Methods

		void Awake () {
			instance = this;
		}

	}

}
