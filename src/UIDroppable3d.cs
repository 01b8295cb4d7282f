/*
 * Drop target for 3D objects: collider mouse enter and exit set the shared target and raise events
 * during a drag.
 */
using UnityEngine;

public class UIDroppable3d : UIDroppable
{
    private void OnMouseEnter()
    {
        enteredDroppable = this;
        if(UIDraggableContainer.dragInProgress && OnDroppableEntered != null)
           OnDroppableEntered();
    }

    private void OnMouseExit()
    {
        // Cleared only if it is still this target, so leaving an old target after entering a new
        // one keeps the new one.
        if(enteredDroppable == this)
            enteredDroppable = null;
        if(UIDraggableContainer.dragInProgress && OnDroppableExited != null)
           OnDroppableExited();
    }
}
