using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Core.CoreAnimation {

	/// <summary>
	/// Watches this object's Animation and tells the object's IAnimationEventResponder_Ended
	/// components when a clip that was playing has stopped.
	/// </summary>
	[RequireComponent(typeof(Animation))]
	public class AnimationEventSender : MonoBehaviour {

		Animation animationPlayer;
		List<AnimationClip> playingClips = new List<AnimationClip>();


		// ************************
		// Protected Methods

		void Awake () {
			animationPlayer = GetComponent<Animation>();
		}

		void LateUpdate () {
			List<AnimationClip> endedClips = new List<AnimationClip>();
			foreach (AnimationClip clip in playingClips) {
				if (!animationPlayer.IsPlaying(clip.name)) {
					endedClips.Add(clip);
				}
			}

			playingClips.Clear();
			foreach (AnimationState state in animationPlayer) {
				if (animationPlayer.IsPlaying(state.name)) {
					playingClips.Add(state.clip);
				}
			}

			foreach (AnimationClip clip in endedClips) {
				foreach (IAnimationEventResponder_Ended responder in GetComponents<IAnimationEventResponder_Ended>()) {
					responder.OnAnimationEnded(clip);
				}
			}
		}

	}

}
