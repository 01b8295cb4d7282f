/*
 * Drop target for UI elements, using event-system enter and exit to track the shared target and
 * raising events only while a drag is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDroppableUI : UIDroppable, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Set even when no drag is running, so a drag that starts over this element still finds it
        // as the target.
        enteredDroppable = this;
        if(UIDraggableContainer.dragInProgress && OnDroppableEntered != null)
           OnDroppableEntered();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(enteredDroppable == this)
            enteredDroppable = null;
        if(UIDraggableContainer.dragInProgress && OnDroppableExited != null)
           OnDroppableExited();
    }
}
