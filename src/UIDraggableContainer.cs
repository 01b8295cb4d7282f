/*
 * Runs drags for UIDraggable items. A potential drag picks the draggable under the pointer and
 * records its start position; the first drag event starts the drag and every drag event moves it;
 * end drag drops it on whichever UIDroppable the pointer last entered. The static dragInProgress
 * flag is shared by every container and read by droppables to decide whether to raise their
 * events. An item not dropped on anything can tween back to its start position.
 */
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.EventSystems;
using JalveVio.Core.Utility;
using DG.Tweening;

public class UIDraggableContainer : MonoBehaviour, IInitializePotentialDragHandler, IDragHandler, IEndDragHandler
{
    public System.Action<UIDraggable> onDragStarted;
    public System.Action<UIDraggable> onDrag;
    public System.Action<UIDraggable, UIDroppable> onDragEnded;

    public bool returnToZeroOnUnsuccessfulDrag;
    public float returnToZeroTime;

    [SerializeField]
    private PointerEventSender pointerEventSender;

    private UIDraggable draggedDraggable;
    /// <summary>
    /// Static, so it is shared by all containers and droppables; OnEndDrag clears it.
    /// </summary>
    public static bool dragInProgress;

    /// <summary>
    /// Stored in world space, matching DOMove, which moves in world space.
    /// </summary>
    private Vector3 draggedStartPosition;

    private void OnEnable()
    {
        pointerEventSender.HandlePointerUp += PointerEventSender_HandlePointerUp;
    }

    private void OnDisable()
    {
        pointerEventSender.HandlePointerUp -= PointerEventSender_HandlePointerUp;
    }
    
    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        GameObject selected = eventData.pointerCurrentRaycast.gameObject;
        if(selected != null)
        {
            // Only the raycast hit object itself is checked, so a hit on a child graphic without
            // UIDraggable finds none.
            draggedDraggable = selected.GetComponent<UIDraggable>();
            if(draggedDraggable != null)
            {
                draggedDraggable.HandlePotentialDragBegin();
                draggedStartPosition = draggedDraggable.transform.position;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The start waits for the first drag event, so a press that never moves only plays the
        // potential-drag and cancel clips.
        if(dragInProgress == false && draggedDraggable != null)
        {
            dragInProgress = true;
            draggedDraggable.HandleDragBegin();
            
            if(onDragStarted != null)
                onDragStarted(draggedDraggable);
        }

        // The flag is shared, so another container's drag can set it while this one holds none.
        if(dragInProgress && draggedDraggable != null)
        {
            draggedDraggable.HandleDragged(eventData);
            if(onDrag != null)
                onDrag(draggedDraggable);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(draggedDraggable != null)
        {
            if(dragInProgress)
                draggedDraggable.HandleDragEnd();
            else
                draggedDraggable.HandlePotentialDragCancel();

            // Drop runs before onDragEnded; enteredDroppable is the droppable the pointer entered
            // last and has not left.
            if(UIDroppable.enteredDroppable != null)
                UIDroppable.enteredDroppable.HandleDrop();

            if(onDragEnded != null)
                onDragEnded(draggedDraggable, UIDroppable.enteredDroppable);
                
            // Returns home only when no droppable is entered; with returnToZeroTime 0.2 it eases
            // back over 0.2 seconds.
            if(returnToZeroOnUnsuccessfulDrag && UIDroppable.enteredDroppable == null)
                ReturnCurrentDraggableToNeutral();
        }
        
        // Both are reset on every end drag, even when no draggable was held.
        dragInProgress = false;
        draggedDraggable = null;
    }

    public void ReturnCurrentDraggableToNeutral()
    {
        // Needs draggedDraggable to be set, so it only works while an item is held.
        draggedDraggable.transform.DOMove(draggedStartPosition, returnToZeroTime).SetEase(Ease.OutQuad);
    }

    private void PointerEventSender_HandlePointerUp()
    {
        // Fires on any release while an item is held, so it can also run at the end of a real
        // drag.
        if(draggedDraggable != null)
            draggedDraggable.HandlePotentialDragCancel();
    }
}
