/*
 * Selection highlight that plays its show or hide transition only when the selected state actually
 * changes. When matching is on, each LateUpdate copies a target rect's horizontal position and
 * width, keeping its own vertical position and height.
 */
using UnityEngine;
using JalveVio.Core.Transitionable;

public class TonicTreeViewSelection : MonoBehaviour
{
    public RectTransform myRectTransform;
    public RectTransform targetTransform;
    public bool matchTargetSizeAndPosition = true;
    public TransitionableObject transition;

    private bool selected;
    
    public void SetSelected(bool animated = true)
    {
        // Repeated calls while already selected do nothing, so the show transition does not
        // restart.
        if(!selected)
            transition.Show(animated);
        selected = true;
    }

    public void SetUnselected(bool animated = true)
    {
        if(selected)
        {
            transition.IgnoreNextSetInactive();
            transition.Hide(animated);
        }
        selected = false;
    }
    
    /// <summary>
    /// LateUpdate runs after every Update, so target moves made in Update are picked up this frame.
    /// </summary>
    private void LateUpdate() 
    {
        if(matchTargetSizeAndPosition)
            UpdateSizeAndPosition();
    }

    private void UpdateSizeAndPosition()
    {
        if (myRectTransform == null)
            myRectTransform = transform as RectTransform;

        // Only x follows the target; y and z stay, so the highlight keeps its own vertical place.
        myRectTransform.position = new Vector3(targetTransform.position.x, myRectTransform.position.y, myRectTransform.position.z);

        Vector2 size = myRectTransform.sizeDelta;
        // Width goes into sizeDelta, which equals the actual width only when the x anchors
        // coincide.
        size.x = targetTransform.rect.size.x;
        myRectTransform.sizeDelta = size;
    }
}
