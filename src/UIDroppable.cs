/*
 * Base drop target: holds the enter, exit and drop events, plus a static field for the target the
 * pointer is over now.
 */
using UnityEngine;

public class UIDroppable : MonoBehaviour
{
    public System.Action OnDroppableEntered;
    public System.Action OnDroppableExited;
    public System.Action OnDroppableDroppedOn;

    public static UIDroppable enteredDroppable;

    public void HandleDrop()
    {
        // The drop event is raised only during an actual drag, not after a mere press.
        if(UIDraggableContainer.dragInProgress && OnDroppableDroppedOn != null)
            OnDroppableDroppedOn();
    }
}
