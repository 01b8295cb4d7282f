/*
 * Defines the events the UI sends through the events manager: app start and initial config
 * signals, modal spawn and despawn notices naming their spawner, indication start and end carrying
 * a selection set, and modal stack start and end.
 */
using JalveVio.Core.Events;
using UnityEngine;

namespace JalveVio.Core.UI {

	public abstract class OpenEvent : BaseEvent {}
	
	public class UIEvent_AppStart : BaseEvent {}

	public class UIEvent_AppInitialConfig : BaseEvent {}

	public class UIEvent_ModalSpawned : BaseEvent {
		public BaseMenuSpawner modalSpawner { get; }
		/// <summary>
		/// Stays null unless the menu supplied an override, in which case the veil uses 1.
		/// </summary>
		public float? overrideVeilAlpha { get; }

		public UIEvent_ModalSpawned (BaseMenuSpawner modalSpawner) {
			this.modalSpawner = modalSpawner;
		}

		public UIEvent_ModalSpawned (BaseMenuSpawner modalSpawner, float overrideVeilAlpha) {
			this.modalSpawner = modalSpawner;
			this.overrideVeilAlpha = overrideVeilAlpha;
		}
	}

	public class UIEvent_ModalDespawned : BaseEvent {
		public BaseMenuSpawner modalSpawner { get; }

		public UIEvent_ModalDespawned (BaseMenuSpawner modalSpawner) {
			this.modalSpawner = modalSpawner;
		}
	}

	public class UIEvent_BeginIndication : BaseEvent {
		public SelectionSet selectionSet { get; }

		public UIEvent_BeginIndication (SelectionSet selectionSet) {
			this.selectionSet = selectionSet;
		}
	}

	public class UIEvent_EndIndication : BaseEvent {
		public SelectionSet selectionSet { get; }
		
		public UIEvent_EndIndication (SelectionSet selectionSet) {
			this.selectionSet = selectionSet;
		}
	}

	/// <summary>
	/// The veil spawner sends these when the first modal brings the veil up and when the last one
	/// leaving takes it down.
	/// </summary>
	public class UIEvent_ModalStackStarted : BaseEvent {}
	public class UIEvent_ModalStackEnded : BaseEvent {}
}
