/*
 * Forwards pointer and drag events from one tree row to its tree view, and works out where the
 * mouse sits on the row during a drag. Every handler returns early when the row is not selectable.
 * Press and release pass the row's item, enter and exit pass this handler, and drag events pass
 * nothing. GetDragState turns the mouse height within the row into a drop position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TonicTreeViewClickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    /// <summary>
    /// When false, every forwarded event is dropped; TonicTreeViewItemView.SetSelectable sets it.
    /// </summary>
    public bool selectable = true;
    public TonicTreeViewItemView view;
    public TonicTreeView treeView;

    private RectTransform thisTransform;
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleDragStarted();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleDrag();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleDragEnded();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleItemClickStart(view.item);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleItemClickUp(view.item);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleItemPointerEnter(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(!selectable)
            return;

        treeView.HandleItemPointerExit(this);
    }

    public TonicTreeViewItemView.DragState GetDragState()
    {
        if (thisTransform == null)
            thisTransform = transform as RectTransform;

        Vector2 local;
        // A null camera maps screen points for a screen-space overlay canvas. The mouse position
        // is read from Input, not from the event data.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(thisTransform, Input.mousePosition, null, out local);

        float height = thisTransform.rect.size.y;
        // Row edges in local space come from the pivot: height 40 with pivot 0.5 gives a top of 20
        // and a bottom of -20.
        float topLimit = height * (1 - thisTransform.pivot.y);
        float bottomLimit = height * thisTransform.pivot.y * -1;

        // t runs from 0 at the top edge to 1 at the bottom and is clamped; in that row, local y 14
        // gives (14 - 20) / (-20 - 20) = 0.15.
        float t = Mathf.InverseLerp(topLimit, bottomLimit, local.y);
        
        //For expandable
        if(view is TonicTreeViewExpandableItemView)
        {
            // Expandable rows use the top 15% for Above, the bottom 15% for Below and the middle
            // for Insert; t of exactly 0.15 counts as Above.
            if (t <= .15f)
                return TonicTreeViewItemView.DragState.Above;
            if (t >= .85f)
                return TonicTreeViewItemView.DragState.Below;
            return TonicTreeViewItemView.DragState.Insert;
        }

        // Other rows offer only Above or Below, split at the midpoint.
        if (t <= .5f)
            return TonicTreeViewItemView.DragState.Above;
        return TonicTreeViewItemView.DragState.Below;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
