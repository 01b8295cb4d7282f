/*
 * Spawns one doober from a config. It pops in, starts at a randomly jittered screen position and
 * flies to the finish point along a path that bows sideways. It shrinks away before the flight
 * ends, then notifies the hit receiver and destroys itself. DooberConfig carries the required
 * parent, points and prefab, plus an optional receiver, delay, jitter and spawn effect.
 */
using DG.Tweening;
using UnityEngine;

namespace JalveVio.Core.UI {
	
	public static class DooberSpawner {
		
		public static void SpawnDoober (DooberConfig config) {
			GameObject doober = Object.Instantiate(config.dooberPrefab);
			RectTransform rt = (RectTransform)doober.transform;

			doober.transform.SetParent(config.dooberParent, false);

			doober.transform.localScale = Vector3.zero;
			// Both scale tweens are offset by the config delay. The doober grows over 0.15 s, then
			// at delay + 0.5 s shrinks for 0.15 s, so it has vanished by delay + 0.65 s, before
			// the 0.75 s flight ends.
			doober.transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.OutBounce).SetDelay(config.delay);
			doober.transform.DOScale(Vector3.zero, 0.15f).SetEase(Ease.InCirc).SetDelay(0.5f + config.delay);

			Vector2 offsetStart = config.screenSpaceStart;
			// Jitter is uniform in plus or minus spawnPositionRandom on each axis; the default 0
			// leaves the start unchanged.
			offsetStart.x += Random.Range(config.spawnPositionRandom * -1, config.spawnPositionRandom);
			offsetStart.y += Random.Range(config.spawnPositionRandom * -1, config.spawnPositionRandom);

			rt.SetPosition(offsetStart, CoordinateSystem.ScreenSpacePixels);
			rt.SetAnchorsPosition(Vector2.zero);

			if (config.spawnFX != null) {
				GameObject fx = Object.Instantiate(config.spawnFX);
				fx.transform.SetParent(config.dooberParent, false);
				((RectTransform)fx.transform).SetPosition(config.screenSpaceStart, CoordinateSystem.ScreenSpacePixels);
			}

			float time = 0.75f;
			float xMovement = Random.Range(-100f, -75f);
			// The tween moves in a straight line to the finish, and UpdateTweenPosition adds the
			// sideways bow before each write.
			DOTween.To(() => rt.GetPosition(CoordinateSystem.ScreenSpacePixels), x => UpdateTweenPosition(rt, config.screenSpaceStart, config.screenSpaceFinish, x, xMovement), config.screenSpaceFinish, time)
			.SetEase(Ease.InOutQuad)
			.SetDelay(config.delay)
			.OnComplete(() => {
				if (config.hitReceiver != null) {
					config.hitReceiver.RecieveDooberHit(config.screenSpaceFinish, config.dooberParent);
				}
				Object.Destroy(doober);
			});
		}

		static void UpdateTweenPosition (RectTransform rt, Vector2 start, Vector2 finish, Vector2 position, float xMovement) {
			// Progress is measured on y alone against the unjittered start. Example: with
			// xMovement -80, start y 0 and finish y 400, y 100 gives offset -40, y 200 gives -80,
			// y 300 gives -40 and y 400 gives 0.
			float lerp = Mathf.InverseLerp(start.y, finish.y, position.y);
			if (lerp <= 0.5f) {
				float firstHalf = Mathf.InverseLerp(0.0f, 0.5f, lerp);
				position.x += Mathf.Lerp(0, xMovement, firstHalf);
			} else { 
				float secondHalf = Mathf.InverseLerp(0.5f, 1.0f, lerp);
				position.x += Mathf.Lerp(xMovement, 0, secondHalf);
			}
			rt.SetPosition(position, CoordinateSystem.ScreenSpacePixels);
		}

	}

	public class DooberConfig {
		public Transform dooberParent;
		public Vector2 screenSpaceStart;
		public Vector2 screenSpaceFinish;
		public GameObject dooberPrefab;
		public DooberHitReceiver hitReceiver;
		public float delay;
		public float spawnPositionRandom;
		public GameObject spawnFX;
		
		public DooberConfig (Transform dooberParent, Vector2 screenSpaceStart, Vector2 screenSpaceFinish, GameObject dooberPrefab) {
			this.dooberParent = dooberParent;
			this.screenSpaceStart = screenSpaceStart;
			this.screenSpaceFinish = screenSpaceFinish;
			this.dooberPrefab = dooberPrefab;
		}
	}

}
