/*
 * Tests dragging, clicking and dropping through UIDraggableContainer, UIDraggable, the UI and 3D
 * droppables, and the pointer-status input module. BuildScene puts a container with its own
 * PointerEventSender on a fresh canvas. It records drag callbacks as text in happened, which
 * droppables made by Droppable also add to. Tests then compare that list to check event order.
 * Warnings and exceptions from the log go to separate lists. Draggables get an Animation with five
 * named clips so tests can check which phase played.
 */
using System.Collections.Generic;
using JalveVio.Core.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DragTests
{
    Canvas canvas;
    UIDraggableContainer container;
    List<string> happened = new List<string>();
    List<string> warnings = new List<string>();
    List<string> errors = new List<string>();

    /// <summary>A raycaster that is not on a canvas, as a physics raycaster on a camera is.</summary>
    class PhysicsHits : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { resultAppendList.Add(new RaycastResult { gameObject = gameObject, module = this }); }
    }

    UIDraggable Draggable(string name, float x, bool ownSender)
    {
        // Draggables are 100 × 100 at (x, 500), parented under the container rather than directly
        // on the canvas.
        GameObject gameObject = SceneBuilder.Create(name, container.transform, new Rect(x, 500, 100, 100), typeof(Image), typeof(Animation));
        UIDraggable draggable = gameObject.AddComponent<UIDraggable>();
        Animation animation = gameObject.GetComponent<Animation>();
        Host.SetField(draggable, "animationController", animation);
        foreach (string clip in new[] { "Potential", "Begin", "End", "Cancel", "Click" })
        {
            // Each clip lasts 5 s, long enough that one started during a test is still playing
            // when checked.
            AnimationClip animationClip = new AnimationClip { length = 5f };
            animation.AddClip(animationClip, clip);
            // Field names follow the clip: Potential goes to potentialDragClip, Click to
            // clickClip, and Begin, End and Cancel to dragBeginClip, dragEndClip and
            // dragCancelClip.
            Host.SetField(draggable, clip == "Potential" ? "potentialDragClip" : clip == "Click" ? "clickClip" : "drag" + clip + "Clip", animationClip);
        }
        // When ownSender is false the draggable has no sender of its own and depends on the
        // container's.
        if (ownSender) { Host.SetField(draggable, "pointerEventSender", gameObject.AddComponent<PointerEventSender>()); }
        return draggable;
    }

    UIDroppableUI Droppable(string name, float x)
    {
        // Droppables are 200 × 200 children of the canvas, outside the container.
        UIDroppableUI droppable = SceneBuilder.Create(name, canvas.transform, new Rect(x, 500, 200, 200), typeof(Image)).AddComponent<UIDroppableUI>();
        droppable.OnDroppableEntered = () => happened.Add("entered " + name);
        droppable.OnDroppableExited = () => happened.Add("exited " + name);
        droppable.OnDroppableDroppedOn = () => happened.Add("dropped on " + name);
        return droppable;
    }

    void BuildScene()
    {
        Host.Reset();
        canvas = SceneBuilder.CreateCanvas();
        GameObject containerObject = SceneBuilder.Create("Container", canvas.transform);
        Host.SetField(containerObject.AddComponent<UIDraggableContainer>(), "pointerEventSender", containerObject.AddComponent<PointerEventSender>());
        container = containerObject.GetComponent<UIDraggableContainer>();
        container.onDragStarted = d => happened.Add("started " + d.name);
        container.onDragEnded = (d, drop) => happened.Add("ended " + d.name + " on " + (drop == null ? "nothing" : drop.name));
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Warning) { warnings.Add(message); } else if (type == LogType.Exception) { errors.Add(message); } };
    }

    [Fact]
    public void DraggableIsDroppedOnADroppable()
    {
        BuildScene();
        UIDraggable draggable = Draggable("Card", 200, true);
        Droppable("Slot", 800);
        // The canvas is activated only once the draggable and droppable exist, so they all start
        // in the same activation.
        canvas.gameObject.SetActive(true);
        Host.Frame();
        Animation animation = draggable.GetComponent<Animation>();

        SceneBuilder.MoveMouse(new Vector2(200, 500));
        Input.SetMouseButton(0, true);
        Host.Frame();
        // Pressing on the card only starts the potential-drag clip; no drag has begun yet.
        Assert.True(animation.IsPlaying("Potential"));
        SceneBuilder.MoveMouse(new Vector2(400, 520));
        Assert.True(animation.IsPlaying("Begin"));
        // Moving after the press begins the drag, and the card follows the pointer exactly to
        // (400, 520).
        Assert.Equal(new Vector3(400, 520, 0), draggable.transform.position);
        SceneBuilder.MoveMouse(new Vector2(820, 480));
        Input.SetMouseButton(0, false);
        Host.Frame();

        Assert.True(animation.IsPlaying("End"));
        // Callbacks come in this order: drag start, droppable entered, droppable dropped on, then
        // the container's drag end naming the slot.
        Assert.Equal(new[] { "started Card", "entered Slot", "dropped on Slot", "ended Card on Slot" }, happened);
        Assert.False(UIDraggableContainer.dragInProgress);
        // The card stays where it was dropped; return-to-start was not enabled for this container.
        Assert.Equal(new Vector3(820, 480, 0), draggable.transform.position);
    }

    [Fact]
    public void UnsuccessfulDragReturnsAndClicksDoNotDrag()
    {
        BuildScene();
        container.returnToZeroOnUnsuccessfulDrag = true;
        container.returnToZeroTime = 0.3f;
        UIDraggable card = Draggable("Card", 200, true);
        UIDraggable plain = Draggable("Plain", 500, false);
        Droppable("Slot", 1200);
        canvas.gameObject.SetActive(true);

        // Released over nothing: back to the start over returnToZeroTime.
        SceneBuilder.Drag(new Vector2(200, 500), new Vector2(300, 700), new Vector2(1000, 900), new Vector2(1200, 500), new Vector2(900, 200));
        Assert.Equal(new[] { "started Card", "entered Slot", "exited Slot", "ended Card on nothing" }, happened);
        Host.RunFor(0.15f);
        // Halfway through the 0.3 s return the card is still moving.
        Assert.NotEqual(new Vector3(200, 500, 0), card.transform.position);
        Host.RunFor(0.2f);
        // At 0.35 s the return is done and the card is back at its starting position.
        Assert.Equal(new Vector3(200, 500, 0), card.transform.position);

        // A click reaches the draggable's own sender; on one without, the container's sender
        // gets the pointer up and cancels the potential drag.
        SceneBuilder.Click(new Vector2(200, 500));
        Assert.True(card.GetComponent<Animation>().IsPlaying("Click"));
        SceneBuilder.Click(new Vector2(500, 500));
        Assert.True(plain.GetComponent<Animation>().IsPlaying("Cancel"));
        // Neither click added a drag entry, so a plain click never starts a drag.
        Assert.Equal(4, happened.Count);

        // A 3D droppable gets the mouse through SendMessage.
        UIDroppable3d box = new GameObject("Box").AddComponent<UIDroppable3d>();
        box.OnDroppableDroppedOn = () => happened.Add("dropped on Box");
        SceneBuilder.MoveMouse(new Vector2(500, 500));
        Input.SetMouseButton(0, true);
        Host.Frame();
        SceneBuilder.MoveMouse(new Vector2(1600, 300));
        box.SendMessage("OnMouseEnter");
        Input.SetMouseButton(0, false);
        Host.Frame();
        // Plain has no sender of its own, yet it drags through the container's sender and ends on
        // the box.
        Assert.Equal(new[] { "started Plain", "dropped on Box", "ended Plain on Box" }, happened.GetRange(4, 3));
        box.SendMessage("OnMouseExit");
        // OnMouseExit clears the static enteredDroppable.
        Assert.True(UIDroppable.enteredDroppable == null);

        // While another container drags, a drag here from a spot with no draggable does nothing.
        SceneBuilder.Create("Label", container.transform, new Rect(1600, 300, 100, 100), typeof(Image));
        // The static flag makes it look as if another container is already dragging.
        UIDraggableContainer.dragInProgress = true;
        SceneBuilder.Drag(new Vector2(1600, 300), new Vector2(1700, 400));
        // The drag starts on an image with no UIDraggable and adds no entries and raises no
        // exception.
        Assert.Equal(7, happened.Count);
        Assert.Empty(errors);
    }

    [Fact]
    public void PointerStatusReportsTheCanvasUnderThePointer()
    {
        BuildScene();
        // A canvas enabled before there is an event system is left to be registered on demand.
        new GameObject("Early", typeof(RectTransform), typeof(Canvas), typeof(CanvasRenderModeRegister));
        Assert.Empty(errors);
        canvas.gameObject.SetActive(true);
        SceneBuilder.Create("Panel", canvas.transform, new Rect(200, 200, 200, 200), typeof(Image));
        // The cast assumes the scene's event system uses the pointer-status module.
        PointerStatusStandaloneInputModule module = (PointerStatusStandaloneInputModule)EventSystem.current.currentInputModule;

        // Registered through CanvasRenderModeRegister, unlike the world and blocker canvases
        // below.
        GameObject registered = new GameObject("Registered", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasRenderModeRegister));
        SceneBuilder.Create("Panel", registered.transform, new Rect(600, 200, 200, 200), typeof(Image));
        GameObject world = new GameObject("World", typeof(RectTransform));
        world.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        world.AddComponent<GraphicRaycaster>();
        ((RectTransform)world.transform).anchoredPosition = new Vector2(1500, 800);
        SceneBuilder.Create("Panel", world.transform, typeof(Image));
        // This canvas is never registered, yet it is still reported when the pointer is over it.
        GameObject blocker = new GameObject("Blocker", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        SceneBuilder.Create("Panel", blocker.transform, new Rect(1000, 200, 200, 200), typeof(Image));

        SceneBuilder.MoveMouse(new Vector2(200, 200));
        Assert.Same(canvas, module.GetCurrentPointerOverCanvas());
        Assert.True(module.PointerIsOverUI(false));
        SceneBuilder.MoveMouse(new Vector2(600, 200));
        Assert.Same(registered.GetComponent<Canvas>(), module.GetCurrentPointerOverCanvas());
        SceneBuilder.MoveMouse(new Vector2(1000, 200));
        Assert.Same(blocker.GetComponent<Canvas>(), module.GetCurrentPointerOverCanvas());
        SceneBuilder.MoveMouse(new Vector2(1500, 800));
        Assert.False(module.PointerIsOverUI(false));
        // The argument decides whether a world-space canvas counts as UI. The world canvas is
        // unregistered, so the check also logs the warning asserted next.
        Assert.True(module.PointerIsOverUI(true));
        Assert.Equal(new[] { "Attempting to evaluate worldspace status of an unregistered canvas: World" }, warnings);
        SceneBuilder.MoveMouse(new Vector2(1800, 100));
        // Over empty space no canvas is found and nothing counts as UI.
        Assert.Null(module.GetCurrentPointerOverCanvas());
        Assert.False(module.PointerIsOverUI(true));

        module.RegisterCanvas(registered.GetComponent<Canvas>());
        registered.SetActive(false);
        module.DeregisterCanvas(registered.GetComponent<Canvas>());
        // GetRange(1, 2) skips the world-canvas warning at index 0. The repeated register and the
        // deregister after deactivation each log one warning.
        Assert.Equal(new[] { "Attempting to register an already registered canvas: Registered", "Attempting to deregister an already registered canvas: Registered" }, warnings.GetRange(1, 2));

        // A hit from a raycaster that is not on a canvas is not over any canvas.
        new GameObject("Camera").AddComponent<PhysicsHits>();
        SceneBuilder.MoveMouse(new Vector2(1800, 100));
        Assert.Null(module.GetCurrentPointerOverCanvas());
    }
}
