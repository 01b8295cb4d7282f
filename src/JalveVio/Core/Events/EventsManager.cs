/*
 * Delivers events at once to every registered responder and remembers the most recent event of
 * each type. A caller sends an event; EventsManager copies the responder list into a dispatch,
 * calls each responder in turn, then notifies OnEventFinishedSending. Registration changes made
 * during a send are applied to every dispatch still running. On its first LateUpdate it sends the
 * app start event and then the initial config event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalveVio.Core.UI;
using UnityEngine;

namespace JalveVio.Core.Events
{
	public class EventsManager : MonoBehaviour
	{
		private static EventsManager _instance;
		/// <summary>
		/// Searches the scene with FindObjectOfType on first use and repeats the search while the
		/// result is null. It returns null if no EventsManager exists.
		/// </summary>
		public static EventsManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<EventsManager>();
				}
				return _instance;
			}
		}

		private List<IEventResponder> eventResponders = new List<IEventResponder>();
		private List<EventDispatch> eventDispatches = new List<EventDispatch>();
		private List<BaseEvent> sentEvents = new List<BaseEvent>();

		public Action<BaseEvent> OnEventFinishedSending;

		private bool startSent = false;


		/// <summary>
		/// Adds a responder only once and removes it only if present. The change is also applied to
		/// every send in progress. A responder registered during a send therefore receives the
		/// current event, even one that already handled it. A responder removed before its turn
		/// does not receive it.
		/// </summary>
		public void RegisterResponder(IEventResponder eventResponder, bool register)
		{
			if (register && !eventResponders.Contains(eventResponder))
			{
				eventResponders.Add(eventResponder);
			}
			else if (!register && eventResponders.Contains(eventResponder))
			{
				eventResponders.Remove(eventResponder);
			}

			if (eventDispatches.Count > 0)
			{
				foreach (EventDispatch eventDispatch in eventDispatches)
				{
					if (register)
					{
						eventDispatch.AddResponder(eventResponder);
					}
					else
					{
						eventDispatch.RemoveResponder(eventResponder);
					}
				}
			}
		}


		public void SendEvent(BaseEvent baseEvent)
		{
			// The copy lets the global list and this dispatch change separately. Registration
			// changes reach the dispatch through eventDispatches.
			EventDispatch eventDispatch = new EventDispatch(eventResponders.ToList(), baseEvent);
			eventDispatches.Add(eventDispatch);
			// Runs synchronously. A nested SendEvent inside a handler finishes before the outer
			// send continues.
			eventDispatch.Send();
			eventDispatches.Remove(eventDispatch);

			if(OnEventFinishedSending != null)
			{
				OnEventFinishedSending(baseEvent);
			}

			//Cache the event as the last event fired off of this type
			BaseEvent foundEvent = null;
			// Matches on the exact runtime type, so sentEvents holds at most one event per type.
			// The replacement is appended at the end.
			foreach (BaseEvent checkEvent in sentEvents)
			{
				if (checkEvent.GetType() == baseEvent.GetType())
				{
					foundEvent = checkEvent;
					break;
				}
			}

			if(foundEvent != null)
			{
				sentEvents.Remove(foundEvent);
			}
			sentEvents.Add(baseEvent);
		}

		/// <summary>
		/// The is test also matches subclasses of T. The earliest cached match wins, and the method
		/// returns null if no event of that kind was sent.
		/// </summary>
		public T GetLastSentEvent<T>() where T : BaseEvent
		{
			foreach (BaseEvent checkEvent in sentEvents)
			{
				if (checkEvent is T)
				{
					return checkEvent as T;
				}
			}
			return null;
		}


		private void LateUpdate()
		{
			//Send the initial data after all responders are instantiated.
			if (!startSent)
			{
				// App start is always sent before initial config.
				SendEvent(new UIEvent_AppStart());
				SendEvent(new UIEvent_AppInitialConfig());
				startSent = true;
			}
		}



		private class EventDispatch
		{
			public List<IEventResponder> respondersOutstanding;
			public BaseEvent baseEvent;

			public EventDispatch(List<IEventResponder> respondersOutstanding, BaseEvent baseEvent)
			{
				this.respondersOutstanding = respondersOutstanding;
				this.baseEvent = baseEvent;
			}

			public void Send()
			{
				// Handles the first outstanding responder, then drops it if it is still there. The
				// Contains check covers a handler that unregistered itself. Responders added
				// during the loop are appended and handled in the same loop.
				while (respondersOutstanding.Count > 0)
				{
					IEventResponder eventResponder = respondersOutstanding[0];
					eventResponder.HandleEvent(baseEvent);
					if (respondersOutstanding.Contains(eventResponder))
					{
						respondersOutstanding.Remove(eventResponder);
					}
				}
			}

			public void AddResponder(IEventResponder responder)
			{
				if (!respondersOutstanding.Contains(responder))
				{
					respondersOutstanding.Add(responder);
				}
			}

			public void RemoveResponder(IEventResponder responder)
			{
				if (respondersOutstanding.Contains(responder))
				{
					respondersOutstanding.Remove(responder);
				}
			}
		}
	}
}
