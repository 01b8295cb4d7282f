/*
 * Every frame, places this rect transform against a target rect transform, matching chosen anchor
 * points on each and adding an offset.
 */
using UnityEngine;

public class RectTransformBoundsFollow : MonoBehaviour
{
    public RectTransform target;
    private RectTransform thisTransform;
    public TransformExtensions.Anchors myAnchors;
    public TransformExtensions.Anchors targetAnchors;

    public Vector2 offset;

    private void Update() 
    {
        // Cached on the first Update; the as-cast gives null if this object has no RectTransform.
        if (thisTransform == null)
            thisTransform = transform as RectTransform;

        TransformExtensions.PositionRectTransformRelativeToRectTransform(thisTransform, myAnchors, target, targetAnchors, offset);
    }
}
