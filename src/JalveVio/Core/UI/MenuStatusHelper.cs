/*
 * Finds the scene's BaseMenuSpawners once at Awake and answers whether any spawner of a given type
 * currently has a menu shown.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Core.UI {

	public class MenuStatusHelper : MonoBehaviour {

		static MenuStatusHelper _instance;
		public static MenuStatusHelper Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<MenuStatusHelper>();
				}
				return _instance;
			}
		}

		List<BaseMenuSpawner> allSpawners;
		

		// **********************
		// Public Methods

		public bool MenuIsShown <T> () where T : BaseMenuSpawner {
			foreach (BaseMenuSpawner spawner in allSpawners) {
				if (spawner is T) {
					if (spawner.IsShown == true) {
						return true;
					}
				}
			}
			return false;
		}


		// **********************
		// Protected Methods

		protected void Awake () {
			_instance = this;
			// Only spawners present when this Awake runs are listed; spawners created later are
			// not checked by MenuIsShown.
			allSpawners = FindObjectsOfType<BaseMenuSpawner>().ToList();
		}
		
	}

}
