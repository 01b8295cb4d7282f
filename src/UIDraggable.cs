/*
 * Item moved by a UIDraggableContainer, which calls its handlers for potential drag, drag start,
 * each drag step, drag end and cancel. Each phase plays an optional animation clip by name on the
 * Animation component, and a click reported by the pointer event sender plays a click clip. During
 * a drag the rect transform is set to the pointer position in screen pixels.
 */
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.EventSystems;
using JalveVio.Core.Utility;

public class UIDraggable : MonoBehaviour
{
    [SerializeField]
    private PointerEventSender pointerEventSender;

    [SerializeField]
    private Animation animationController;

    [SerializeField]
    private AnimationClip potentialDragClip;
    [SerializeField]
    private AnimationClip dragBeginClip;
    [SerializeField]
    private AnimationClip dragEndClip;
    [SerializeField]
    private AnimationClip dragCancelClip;
    [SerializeField]
    private AnimationClip clickClip;
    
    private void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a disabled item ignores clicks and the
        // handler is never added twice.
        if(pointerEventSender != null)
            pointerEventSender.HandlePointerClick += PointerEventSender_OnPointerClick;
    }
    
    private void OnDisable()
    {
        if(pointerEventSender != null)
            pointerEventSender.HandlePointerClick -= PointerEventSender_OnPointerClick;    
    }

    public void HandlePotentialDragBegin()
    {
        // Clips are played by name, so each must also be in the Animation component's clip list.
        if(animationController != null && potentialDragClip != null)
            animationController.Play(potentialDragClip.name);
    }

    public void HandleDragBegin()
    {
        if(animationController != null && dragBeginClip != null)
            animationController.Play(dragBeginClip.name);
    }

    public void HandleDragged(PointerEventData eventData)
    {
        ((RectTransform)transform).SetPosition(eventData.position, CoordinateSystem.ScreenSpacePixels, true);
    }

    public void HandleDragEnd()
    {
        if(animationController != null && dragEndClip != null)
            animationController.Play(dragEndClip.name);
    }

    public void HandlePotentialDragCancel()
    {
        if(animationController != null && dragCancelClip != null)
            animationController.Play(dragCancelClip.name);
    }

    private void PointerEventSender_OnPointerClick(PointerEventData obj)
    {
        // Runs through the sender's click event, separate from the drag handlers the container
        // calls.
        if(animationController != null && clickClip != null)
            animationController.Play(clickClip.name);
    }
}
