using UnityEngine;

/// <summary>
/// Fits its rect to the screen's safe area, so content stays clear of notches and rounded corners.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SafeArea : MonoBehaviour
{
	public void UpdateSafeArea()
	{
		// The anchors are the safe area as fractions of the screen, with zero offsets.
		RectTransform rectTransform = (RectTransform)transform;
		Rect safeArea = Screen.safeArea;
		rectTransform.anchorMin = new Vector2(safeArea.x / Screen.width, safeArea.y / Screen.height);
		rectTransform.anchorMax = new Vector2((safeArea.x + safeArea.width) / Screen.width, (safeArea.y + safeArea.height) / Screen.height);
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
	}
}
