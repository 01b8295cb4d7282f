using UnityEngine;

namespace JalveVio.Core.CoreAnimation {

	/// <summary>
	/// Told by the AnimationEventSender on the same object when a clip has finished.
	/// </summary>
	public interface IAnimationEventResponder_Ended {
		void OnAnimationEnded (AnimationClip clip);
	}

}
