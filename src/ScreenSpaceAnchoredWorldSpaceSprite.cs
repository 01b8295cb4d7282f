/*
 * Places a world-space object so that its sprite's bounds line up with an anchor point of a
 * camera's view, plus an offset, optionally inside the screen's safe area. The position is set
 * once in Start and can be applied again from the inspector context menu.
 */
using JalveVio.Core.Utility;
using UnityEngine;

public class ScreenSpaceAnchoredWorldSpaceSprite : MonoBehaviour
{
	[SerializeField]
	private Camera anchoredCamera = null;

	[SerializeField]
	private SpriteRenderer spriteRenderer = null;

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
		// Without a sprite there are no bounds to line up, so the object is left where it is.
		if (spriteRenderer == null)
			return;

		// Falls back to the main camera and keeps it in the field for later calls.
		if (anchoredCamera == null)
			anchoredCamera = Camera.main;

		this.transform.SetScreenSpaceAnchoredPosition(spriteRenderer.bounds, targetAnchors, offset, anchoredCamera, cameraAnchors, useSafeArea);
	}
}
