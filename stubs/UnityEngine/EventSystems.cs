// Stand-in for UnityEngine.EventSystems: the EventSystem, whose input module processes the mouse
// each frame (raycast the graphics under it, pointer enter and exit up the hierarchy, press, drag
// past a threshold, release and click), the handler interfaces and the event data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// EventSystem.Update hands the mouse to the first active input module, whose Process raycasts
	/// every enabled raycaster and sends pointer events to the first handler up the hierarchy of
	/// the topmost hit.
	/// </summary>
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public int depth;
		public int sortingOrder;
	}

	/// <summary>
	/// Unity's PointerEventData also has button, clickCount, clickTime, scrollDelta and
	/// useDragThreshold; this one lacks them.
	/// </summary>
	public class PointerEventData
	{
		public Vector2 position, delta, pressPosition;
		public RaycastResult pointerCurrentRaycast;
		public GameObject pointerEnter, pointerPress, pointerDrag;
		public bool dragging, eligibleForClick;
		public List<GameObject> hovered = new List<GameObject>();
	}

	public abstract class BaseRaycaster : MonoBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public int pixelDragThreshold = 10;

		public BaseInputModule currentInputModule => GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);

		/// <summary>Topmost first: higher sorting order, then later in the hierarchy (drawn on top).</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster raycaster in FindObjectsOfType<BaseRaycaster>().Where(r => r.enabled)) { raycaster.Raycast(eventData, raycastResults); }
			// Unity's comparer also weighs camera depth, sorting layer and hit distance; here only
			// sortingOrder, then depth, decide the order.
			raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
		}

		void OnEnable() { current = this; }

		void OnDisable()
		{
			if (current == this) { current = null; }
		}

		void Update() => currentInputModule?.Process();
	}

	public abstract class BaseInputModule : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public abstract void Process();
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		protected PointerEventData GetLastPointerEventData(int id) => m_PointerData.TryGetValue(id, out PointerEventData data) ? data : null;

		/// <summary>Calls the handler on each enabled component of the object that has it.</summary>
		protected static bool Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
		{
			if (target == null) { return false; }
			List<T> handlers = target.components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
			handlers.ForEach(call);
			return handlers.Count > 0;
		}

		/// <summary>The first object up the hierarchy that handles T; it takes the event.</summary>
		protected static GameObject GetEventHandler<T>(GameObject target) where T : class, IEventSystemHandler
		{
			for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
			{
				if (t.gameObject.components.Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))) { return t.gameObject; }
			}
			return null;
		}

		protected void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnter)
		{
			if (newEnter == null || data.pointerEnter == null)
			{
				foreach (GameObject hovered in data.hovered.ToList()) { Execute<IPointerExitHandler>(hovered, h => h.OnPointerExit(data)); }
				data.hovered.Clear();
				data.pointerEnter = null;
				if (newEnter == null) { return; }
			}
			if (data.pointerEnter == newEnter) { return; }
			Transform common = null;
			for (Transform t = data.pointerEnter == null ? null : data.pointerEnter.transform; t != null && common == null; t = t.parent)
			{
				for (Transform n = newEnter.transform; n != null; n = n.parent)
				{
					if (n == t) { common = t; break; }
				}
			}
			for (Transform t = data.pointerEnter == null ? null : data.pointerEnter.transform; t != null && t != common; t = t.parent)
			{
				Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
				data.hovered.Remove(t.gameObject);
			}
			data.pointerEnter = newEnter;
			for (Transform t = newEnter.transform; t != null && t != common; t = t.parent)
			{
				Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
				data.hovered.Add(t.gameObject);
			}
		}
	}

	public class StandaloneInputModule : PointerInputModule
	{
		/// <summary>
		/// Only the left mouse button is handled; Unity's module also handles the other buttons,
		/// touches, scrolling and navigation.
		/// </summary>
		public override void Process()
		{
			if (!m_PointerData.TryGetValue(kMouseLeftId, out PointerEventData data))
			{
				data = m_PointerData[kMouseLeftId] = new PointerEventData { position = Input.mousePosition };
			}
			data.delta = (Vector2)Input.mousePosition - data.position;
			data.position = Input.mousePosition;
			List<RaycastResult> results = new List<RaycastResult>();
			GetComponent<EventSystem>().RaycastAll(data, results);
			data.pointerCurrentRaycast = results.FirstOrDefault();
			GameObject current = data.pointerCurrentRaycast.gameObject;

			if (Input.GetMouseButtonDown(0))
			{
				data.pressPosition = data.position;
				data.eligibleForClick = true;
				data.dragging = false;
				GameObject pressed = GetEventHandler<IPointerDownHandler>(current);
				Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
				data.pointerPress = pressed ?? GetEventHandler<IPointerClickHandler>(current);
				data.pointerDrag = GetEventHandler<IDragHandler>(current);
				Execute<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
			}
			if (Input.GetMouseButtonUp(0))
			{
				Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				if (data.pointerPress != null && data.pointerPress == GetEventHandler<IPointerClickHandler>(current) && data.eligibleForClick)
				{
					Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
				}
				// Unity sends a drop event to the object under the pointer before ending a drag;
				// this stub sends none.
				if (data.pointerDrag != null && data.dragging) { Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data)); }
				data.eligibleForClick = data.dragging = false;
				data.pointerPress = data.pointerDrag = null;
			}
			HandlePointerExitAndEnter(data, current);
			if (Input.GetMouseButton(0) && data.pointerDrag != null)
			{
				float threshold = GetComponent<EventSystem>().pixelDragThreshold;
				if (!data.dragging && (data.pressPosition - data.position).sqrMagnitude >= threshold * threshold)
				{
					Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
					data.dragging = true;
				}
				if (data.dragging)
				{
					// A drag taken by another object than the pressed one ends the press without a click.
					if (data.pointerPress != data.pointerDrag)
					{
						Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
						data.eligibleForClick = false;
						data.pointerPress = null;
					}
					Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
				}
			}
		}
	}
}
