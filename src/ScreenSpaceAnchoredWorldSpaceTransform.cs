/*
 * Places this object at an anchor point of a camera's view plus an offset, optionally inside the
 * safe area, once in Start or again from the context menu.
 */
using JalveVio.Core.Utility;
using UnityEngine;

public class ScreenSpaceAnchoredWorldSpaceTransform : MonoBehaviour
{
	[SerializeField]
	private Camera anchoredCamera = null;

	[SerializeField]
	private TransformExtensions.Anchors targetAnchors = new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Center, TransformExtensions.AnchorPosition.Center);

	[SerializeField]
	private TransformExtensions.Anchors cameraAnchors = new TransformExtensions.Anchors(TransformExtensions.AnchorPosition.Center, TransformExtensions.AnchorPosition.Center);

	[SerializeField]
	private Vector2 offset = Vector2.zero;

	[SerializeField]
	private bool useSafeArea = false;

	private void Start()
	{
		SetPosition();
	}

	[ContextMenu("Set Position")]
	public void SetPosition()
	{
		// Unlike the sprite variant, this passes no bounds and hands the camera field over as set,
		// with no fallback to Camera.main.
		this.transform.SetScreenSpaceAnchoredPosition(offset, anchoredCamera, cameraAnchors, useSafeArea);
	}
}
