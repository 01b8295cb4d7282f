using UnityEngine;

/// <summary>
/// The space that RectTransformExtensions positions and sizes are given in.
/// </summary>
public enum CoordinateSystem
{
	ScreenSpacePixels, // pixels from the lower-left corner of the screen
	AsChildOfCanvas // local units of the root canvas
}

/// <summary>
/// Positions and sizes rects in screen pixels or root canvas units. A position is the rect's
/// lower-left corner, or its pivot when asked.
/// </summary>
public static class RectTransformExtensions
{
	public static Vector2 GetPosition(this RectTransform rectTransform, CoordinateSystem coordinateSystem, bool pivot = false)
	{
		Vector3 world = ReferencePoint(rectTransform, pivot);
		Canvas canvas = RootCanvas(rectTransform);
		if (coordinateSystem == CoordinateSystem.ScreenSpacePixels)
		{
			return RectTransformUtility.WorldToScreenPoint(CanvasCamera(canvas), world);
		}
		return canvas == null ? world : canvas.transform.InverseTransformPoint(world);
	}

	public static void SetPosition(this RectTransform rectTransform, Vector2 position, CoordinateSystem coordinateSystem, bool pivot = false)
	{
		Vector3 difference = ToWorld(rectTransform, position, coordinateSystem) - ReferencePoint(rectTransform, pivot);
		rectTransform.position += new Vector3(difference.x, difference.y, 0);
	}

	/// <summary>
	/// Resizes around the pivot, keeping the anchors.
	/// </summary>
	public static void SetSize(this RectTransform rectTransform, Vector2 size, CoordinateSystem coordinateSystem)
	{
		Vector3 worldSize = ToWorld(rectTransform, size, coordinateSystem) - ToWorld(rectTransform, Vector2.zero, coordinateSystem);
		Vector3 scale = rectTransform.lossyScale;
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, worldSize.x / scale.x);
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, worldSize.y / scale.y);
	}

	/// <summary>
	/// Moves both anchors to one point of the parent (0 to 1 on each axis) and keeps the rect
	/// where it is.
	/// </summary>
	public static void SetAnchorsPosition(this RectTransform rectTransform, Vector2 anchor)
	{
		Vector3 corner = ReferencePoint(rectTransform, false);
		Vector2 size = rectTransform.rect.size;
		rectTransform.anchorMin = anchor;
		rectTransform.anchorMax = anchor;
		rectTransform.sizeDelta = size;
		Vector3 difference = corner - ReferencePoint(rectTransform, false);
		rectTransform.position += new Vector3(difference.x, difference.y, 0);
	}

	static Vector3 ReferencePoint(RectTransform rectTransform, bool pivot)
	{
		return pivot ? rectTransform.position : rectTransform.TransformPoint(rectTransform.rect.min);
	}

	static Canvas RootCanvas(RectTransform rectTransform)
	{
		Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
		return canvas == null ? null : canvas.rootCanvas;
	}

	// An overlay canvas has no camera: its world units are screen pixels.
	static Camera CanvasCamera(Canvas canvas)
	{
		return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
	}

	static Vector3 ToWorld(RectTransform rectTransform, Vector2 position, CoordinateSystem coordinateSystem)
	{
		Canvas canvas = RootCanvas(rectTransform);
		if (canvas == null)
		{
			return new Vector3(position.x, position.y, rectTransform.position.z);
		}
		if (coordinateSystem == CoordinateSystem.ScreenSpacePixels)
		{
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)canvas.transform, position, CanvasCamera(canvas), out local);
			position = local;
		}
		return canvas.transform.TransformPoint(position);
	}
}
