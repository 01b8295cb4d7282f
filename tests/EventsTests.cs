/*
 * Checks EventsManager's start-up events, its dispatch to responders when registrations change
 * during a send, and its per-type memory of the last event sent. The assembly attribute turns off
 * parallel test runs for the whole test assembly, because the test classes share static state such
 * as Host, Input and singleton instances. Responder records the type name of each event it gets
 * and then runs an optional callback, which the test uses to register, remove and send from inside
 * a dispatch.
 */
using System.Collections.Generic;
using JalveVio.Core.Events;
using JalveVio.Core.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EventsTests
{
    class Ping : BaseEvent { }
    class Pong : BaseEvent { }

    class Responder : IEventResponder
    {
        public List<string> received = new List<string>();
        public System.Action<BaseEvent> onEvent;

        public void HandleEvent(BaseEvent baseEvent)
        {
            received.Add(baseEvent.GetType().Name);
            // The name is recorded before the callback runs, so an event sent from the callback is
            // listed after the one that caused it.
            if (onEvent != null) { onEvent(baseEvent); }
        }
    }

    [Fact]
    public void SendsTheStartEventsThenDispatchesToResponders()
    {
        Host.Reset();
        Canvas canvas = SceneBuilder.CreateCanvas();
        EventsManager manager = SceneBuilder.Create("EventsManager", canvas.transform, typeof(EventsManager)).GetComponent<EventsManager>();
        canvas.gameObject.SetActive(true);
        Responder first = new Responder(), late = new Responder(), removed = new Responder();
        manager.RegisterResponder(first, true);
        manager.RegisterResponder(removed, true);
        Host.Frame();
        // The first frame after activation sends UIEvent_AppStart and then
        // UIEvent_AppInitialConfig.
        Assert.Equal(new[] { "UIEvent_AppStart", "UIEvent_AppInitialConfig" }, first.received);
        Host.Frame();
        // A second frame sends no more start events; they go out once.
        Assert.Equal(2, first.received.Count);

        // During a send: one responder registered still gets it, one removed is skipped, and a
        // nested send completes inside.
        List<BaseEvent> finished = new List<BaseEvent>();
        manager.OnEventFinishedSending += finished.Add;
        first.onEvent = e =>
        {
            if (e is Ping)
            {
                manager.RegisterResponder(late, true);
                manager.RegisterResponder(removed, false);
                manager.SendEvent(new Pong());
            }
        };
        Ping ping = new Ping();
        manager.SendEvent(ping);
        Assert.Equal(new[] { "UIEvent_AppStart", "UIEvent_AppInitialConfig", "Ping", "Pong" }, first.received);
        // Late gets Pong from the nested send first, then Ping, the send it was registered during.
        Assert.Equal(new[] { "Pong", "Ping" }, late.received);
        Assert.DoesNotContain("Ping", removed.received);
        // The nested Pong finishes before the outer Ping, so the finished callbacks run innermost
        // first.
        Assert.Equal(new[] { "Pong", "Ping" }, finished.ConvertAll(e => e.GetType().Name));

        Ping newer = new Ping();
        manager.SendEvent(newer);
        // GetLastSentEvent returns the most recent instance of each type, and null for a type
        // never sent.
        Assert.Same(newer, manager.GetLastSentEvent<Ping>());
        Assert.IsType<UIEvent_AppStart>(manager.GetLastSentEvent<UIEvent_AppStart>());
        Assert.Null(manager.GetLastSentEvent<UIEvent_ModalSpawned>());
    }
}
