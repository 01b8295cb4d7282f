using EasyEditor;
using JalveVio.Core.CoreAnimation;
using UnityEngine;

namespace JalveVio.Core.UI
{
	public class UITargetFollow : MonoBehaviour
	{
		[SerializeField]
		public Transform target;
		[SerializeField]
		public Camera renderCamera;

		[SerializeField]
		public bool trackX;
		[SerializeField]
		public float xOffset;

		[SerializeField]
		public bool trackY;
		[SerializeField]
		public float yOffset;
		

		RectTransform rt;


		public void SetTarget(Transform target)
		{
			this.target = target;
		}


		private void Update()
		{
			if(target == null)
			{
				return;
			}

			if(renderCamera == null)
			{
				return;
			}

			if(rt == null)
			{
				// The cast requires this object to carry a RectTransform.
				rt = (RectTransform)transform;
			}

			//This if prevents the UI from drawing on top of the target when the target is directly behind the camera. This is the equivalent of doing the rendermode dance on the
			//canvas, but without the overhead of converting on rendermode change.
			if (renderCamera.transform.InverseTransformPoint(target.position).z < 0)
			{
				return;
			}

			Vector2 pos = RectTransformUtility.WorldToScreenPoint(renderCamera, target.position);

			// An untracked axis keeps its current screen position. A tracked axis follows the
			// target plus the offset in pixels, e.g. target at x 400 with xOffset 20 gives 420.
			if (!trackX)
			{
				pos.x = rt.GetPosition(CoordinateSystem.ScreenSpacePixels, true).x;
			}
			else
			{
				pos.x += xOffset;
			}

			if (!trackY)
			{
				pos.y = rt.GetPosition(CoordinateSystem.ScreenSpacePixels, true).y; 
			}
			else
			{
				pos.y += yOffset;
			}

			// Keeps its own z, so only the position in the screen plane changes.
			rt.SetPosition(new Vector3(pos.x, pos.y, transform.position.z), CoordinateSystem.ScreenSpacePixels, true);


		}
	}
}
