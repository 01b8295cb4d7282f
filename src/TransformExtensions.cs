using UnityEngine;

//All Position Methods From This Class only work when the canvas is set to Screen Space

public static class TransformExtensions //Allows for extended functionality off certain transform calls
{
    [System.Serializable]
    public enum AnchorPosition //Used to store the position of an anchor, 
    {
        Minimum,
        Center,
        Maximum
    }
    [System.Serializable]
    public struct Anchors //Used to store combinations on anchors
    {
        public AnchorPosition xAnchorPosition;
        public AnchorPosition yAnchorPosition;
        public Anchors(AnchorPosition xAnchorPosition, AnchorPosition yAnchorPosition)
        {
            this.xAnchorPosition = xAnchorPosition;
            this.yAnchorPosition = yAnchorPosition;
        }
    }
    public static void SetScreenSpaceAnchoredPosition(this Transform trans, Bounds myBounds, Anchors myBoundAnchors, Vector2 offsetInPixels, Camera cameraToAnchor, Anchors screenAnchors, bool useSafeArea) //Allows for positioning of an object relative to the screen and its bounds
													//Trans = The transform being anchored, myBounds = The bounds being anchored relative to the screen.
	{																																												//myBoundAnchors = The anchor of the anchored object, offsetInPixels = The amount that the object should be offset from the screens anchor (in pixels)
		Vector3 screenAnchor = Vector3.zero;																																		//cameraToAnchor = The camera that the objects should be anchored relative to,
		float widthOfCamera = cameraToAnchor.pixelWidth;																														//screenAnchor = The anchor state on the screen,
		float heightOfCamera = cameraToAnchor.pixelHeight;																														//useSafeArea = should the system take into account device notches etc.
		int xOffset = 0;
		int yOffset = 0;

		// The safe-area inset is split evenly between opposite edges. For example, a 1000 px
		// camera with a safe area 90% of the screen width gives 900 px and an xOffset of 50 px per
		// side.
		if (useSafeArea)
		{
			// These are ratios of the whole screen, scaled to the camera's pixel size, so they
			// still apply when the camera covers only part of the screen.
			float percentageWidth = Screen.safeArea.width / Screen.width;
			float percentageHeight = Screen.safeArea.height / Screen.height;

			int adjustedWidth = Mathf.RoundToInt(cameraToAnchor.pixelWidth * percentageWidth);
			int adjustedHeight = Mathf.RoundToInt(cameraToAnchor.pixelHeight * percentageHeight);

			xOffset = Mathf.RoundToInt((cameraToAnchor.pixelWidth - adjustedWidth) / 2f);
			yOffset = Mathf.RoundToInt((cameraToAnchor.pixelHeight - adjustedHeight) / 2f);
		}

		// At Minimum and Maximum a positive offset moves inward from that edge, and the safe-area
		// inset is added. At Center the offset moves right or up and no inset is added.
		switch (screenAnchors.xAnchorPosition)
		{
			case AnchorPosition.Minimum: //Left
				screenAnchor.x = cameraToAnchor.ScreenToWorldPoint(new Vector3(offsetInPixels.x + xOffset, 0, 0)).x;
				break;
			case AnchorPosition.Center: //Center
				screenAnchor.x = cameraToAnchor.ScreenToWorldPoint(new Vector3(widthOfCamera / 2 + offsetInPixels.x, 0, 0)).x;
				break;
			case AnchorPosition.Maximum: //Right
				screenAnchor.x = cameraToAnchor.ScreenToWorldPoint(new Vector3(widthOfCamera - offsetInPixels.x - xOffset, 0, 0)).x;
				break;
		}
		switch (screenAnchors.yAnchorPosition)
		{
			case AnchorPosition.Minimum: // Down
				screenAnchor.y = cameraToAnchor.ScreenToWorldPoint(new Vector3(0, offsetInPixels.y + yOffset, 0)).y;
				break;
			case AnchorPosition.Center: //Center
				screenAnchor.y = cameraToAnchor.ScreenToWorldPoint(new Vector3(0, heightOfCamera / 2 + offsetInPixels.y, 0)).y;
				break;
			case AnchorPosition.Maximum: //Up
				screenAnchor.y = cameraToAnchor.ScreenToWorldPoint(new Vector3(0, heightOfCamera - offsetInPixels.y - yOffset, 0)).y;
				break;
		}
		// Only x and y of this anchor are used below; the depth set here does not affect the
		// result.
		screenAnchor.z = cameraToAnchor.transform.position.z;

		Vector3 currentBoundsAnchor = Vector3.zero;
		switch (myBoundAnchors.xAnchorPosition)
		{
			case AnchorPosition.Minimum: //Left
				currentBoundsAnchor.x = myBounds.min.x;
				break;
			case AnchorPosition.Center: //Center
				currentBoundsAnchor.x = myBounds.center.x;
				break;
			case AnchorPosition.Maximum: //Right
				currentBoundsAnchor.x = myBounds.max.x;
				break;
		}
		switch (myBoundAnchors.yAnchorPosition)
		{
			case AnchorPosition.Minimum: // Down
				currentBoundsAnchor.y = myBounds.min.y;
				break;
			case AnchorPosition.Center: //Center
				currentBoundsAnchor.y = myBounds.center.y;
				break;
			case AnchorPosition.Maximum: //Up
				currentBoundsAnchor.y = myBounds.max.y;
				break;
		}
		currentBoundsAnchor.z = trans.position.z;

		// Moving the transform by this difference lands the chosen bounds point on the screen
		// point. This only holds if myBounds moves with trans, and depth is left unchanged.
		Vector3 difference = currentBoundsAnchor - screenAnchor;
		trans.position = new Vector3(trans.position.x - difference.x, trans.position.y - difference.y, trans.position.z);
	}
	public static void SetScreenSpaceAnchoredPosition(this Transform trans, Vector2 offsetInPixels, Camera cameraToAnchor, Anchors screenAnchors, bool useSafeArea) //Allows for positioning of an object relative to the screen
	{
		// Zero-size bounds at the transform's own position, so the transform's pivot is the point
		// that gets anchored.
		trans.SetScreenSpaceAnchoredPosition(new Bounds(trans.position, Vector3.zero), new Anchors(AnchorPosition.Center, AnchorPosition.Center), offsetInPixels, cameraToAnchor, screenAnchors, useSafeArea);
	}
	/// <summary>
	/// The offset is added straight to the target bounds, so it is in the same world units as the
	/// bounds.
	/// </summary>
	public static void PositionBoundsRelativeToBounds(this Transform trans, Bounds myBounds, Anchors myBoundAnchors, Vector2 offset, Bounds targetBounds, Anchors targetAnchors) //Provides similar functionality to SetScreenSpaceAnchoredPosition in trying to position the passed bounds
	{																																													//relative to the target bounds, using the 2D vector as an offset in pixels form the anchor point.
		Vector3 screenAnchor = Vector3.zero;
		switch (targetAnchors.xAnchorPosition)
		{
			case AnchorPosition.Minimum: //Left
				screenAnchor.x = targetBounds.min.x + offset.x;
				break;
			case AnchorPosition.Center: //Center
				screenAnchor.x = targetBounds.center.x + offset.x;
				break;
			case AnchorPosition.Maximum: //Right
				// At Maximum the offset is subtracted, so a positive offset always moves inward
				// from the target edge.
				screenAnchor.x = targetBounds.max.x - offset.x;
				break;
		}
		switch (targetAnchors.yAnchorPosition)
		{
			case AnchorPosition.Minimum: // Down
				screenAnchor.y = targetBounds.min.y + offset.y;
				break;
			case AnchorPosition.Center: //Center
				screenAnchor.y = targetBounds.center.y + offset.y;
				break;
			case AnchorPosition.Maximum: //Up
				screenAnchor.y = targetBounds.max.y - offset.y;
				break;
		}
		screenAnchor.z = trans.position.z;
		Vector3 currentBoundsAnchor = Vector3.zero;
		switch (myBoundAnchors.xAnchorPosition)
		{
			case AnchorPosition.Minimum: //Left
				currentBoundsAnchor.x = myBounds.min.x;
				break;
			case AnchorPosition.Center: //Center
				currentBoundsAnchor.x = myBounds.center.x;
				break;
			case AnchorPosition.Maximum: //Right
				currentBoundsAnchor.x = myBounds.max.x;
				break;
		}
		switch (myBoundAnchors.yAnchorPosition)
		{
			case AnchorPosition.Minimum: // Down
				currentBoundsAnchor.y = myBounds.min.y;
				break;
			case AnchorPosition.Center: //Center
				currentBoundsAnchor.y = myBounds.center.y;
				break;
			case AnchorPosition.Maximum: //Up
				currentBoundsAnchor.y = myBounds.max.y;
				break;
		}
		currentBoundsAnchor.z = trans.position.z;

		Vector3 difference = currentBoundsAnchor - screenAnchor;
		trans.position = new Vector3(trans.position.x - difference.x, trans.position.y - difference.y, trans.position.z);
	}
	/// <summary>
	/// The position from GetPosition is treated as the rect's lower-left corner, because size is
	/// added to reach Center and Maximum. Here the offset at Minimum is subtracted and at Center
	/// and Maximum added. For example, a target at x 100 with width 200, Maximum anchor and offset
	/// 10 gives 310. A 60-wide rect anchored at its Maximum is then placed at 250.
	/// </summary>
	public static void PositionRectTransformRelativeToRectTransform(this RectTransform myRectTransform, Anchors myAnchors, RectTransform targetRectTransform, Anchors targetAnchors, Vector2 offset)
	{
		Vector2 targetPosition = targetRectTransform.GetPosition(CoordinateSystem.AsChildOfCanvas);
		Vector2 targetSize = targetRectTransform.rect.size;

		Vector2 screenAnchor = targetPosition;
		switch (targetAnchors.xAnchorPosition)
		{
			case AnchorPosition.Minimum: //Left
				screenAnchor.x -= offset.x;
				break;
			case AnchorPosition.Center: //Center
				screenAnchor.x += targetSize.x / 2f;
				screenAnchor.x += offset.x;
				break;
			case AnchorPosition.Maximum: //Right
				screenAnchor.x += targetSize.x;
				screenAnchor.x += offset.x;
				break;
		}
		switch (targetAnchors.yAnchorPosition)
		{
			case AnchorPosition.Minimum: // Down
				screenAnchor.y -= offset.y;
				break;
			case AnchorPosition.Center: //Center
				screenAnchor.y += targetSize.y / 2f;
				screenAnchor.y += offset.y;
				break;
			case AnchorPosition.Maximum: //Up
				screenAnchor.y += targetSize.y;
				screenAnchor.y += offset.y;
				break;
		}

		Vector2 boundsSize = myRectTransform.rect.size;
		Vector2 adjustmentToPivot = Vector2.zero;
		switch (myAnchors.xAnchorPosition)
		{
			case AnchorPosition.Minimum: //Left
				break;
			case AnchorPosition.Center: //Center
				adjustmentToPivot.x += boundsSize.x / 2f;
				break;
			case AnchorPosition.Maximum: //Right
				adjustmentToPivot.x += boundsSize.x;
				break;
		}
		switch (myAnchors.yAnchorPosition)
		{
			case AnchorPosition.Minimum: // Down
                break;
			case AnchorPosition.Center: //Center
				adjustmentToPivot.y += boundsSize.y / 2f;
				break;
			case AnchorPosition.Maximum: //Up
				adjustmentToPivot.y += boundsSize.y;
				break;
		}

		// Turns the chosen point of this rect back into its lower-left corner before setting the
		// position.
		screenAnchor -= adjustmentToPivot;
		myRectTransform.SetPosition(screenAnchor, CoordinateSystem.AsChildOfCanvas);
	}
	public static void PositionBoundsRelativeToTransform(this Transform trans, Bounds myBounds, Anchors myBoundAnchors, Vector2 offset, Transform target)
	{
		// The target is reduced to a single point at its position, so its Center anchors are that
		// point.
		trans.PositionBoundsRelativeToBounds(myBounds, myBoundAnchors, offset, new Bounds(target.position, Vector3.zero), new Anchors(AnchorPosition.Center, AnchorPosition.Center));
	}
	public static void SetRTTop(this RectTransform transform, float top)
	{
		// offsetMax.y grows upward from the top anchor, so an inset of 20 from the top is stored
		// as -20.
		transform.offsetMax = new Vector2(transform.offsetMax.x, top * -1);
	}
	public static void SetRTRight(this RectTransform transform, float right)
	{
		transform.offsetMax = new Vector2(right * -1, transform.offsetMax.y);
	}
	public static void SetRTBottom(this RectTransform transform, float bottom)
	{
		transform.offsetMin = new Vector2(transform.offsetMin.x, bottom);
	}
	public static void SetRTLeft(this RectTransform transform, float left)
	{
		transform.offsetMin = new Vector2(left, transform.offsetMin.y);
	}
	public static void SetRTWidth(this RectTransform transform, float width)
	{
		// sizeDelta is size relative to the anchors; it equals the width only when both anchors
		// share one x.
		transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
	}
	public static void SetRTHeight(this RectTransform transform, float height)
	{
		transform.sizeDelta = new Vector2(transform.sizeDelta.x, height);
	}
}
