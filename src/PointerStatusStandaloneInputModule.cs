/*
 * Extends the standalone input module to report which canvas the left mouse pointer is over, and
 * whether that counts as UI. Canvases live in a dictionary keyed by their GameObject. They are
 * added from a serialized list when the module is enabled, by CanvasRenderModeRegister components,
 * or lazily when a raycast first hits an unregistered canvas. PointerIsOverUI builds on
 * GetCurrentPointerOverCanvas and can leave out world-space canvases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerStatusStandaloneInputModule : StandaloneInputModule
{
	/// <summary>
	/// Keyed by the canvas's GameObject, which is also the key the raycast lookup uses.
	/// </summary>
	private Dictionary<GameObject, Canvas> registeredCanvases = new Dictionary<GameObject, Canvas>();

	[SerializeField]
	private List<Canvas> preRegisterCanvases = new List<Canvas>();

	protected override void OnEnable()
	{
		base.OnEnable();
		foreach(Canvas canvas in preRegisterCanvases)
		{
			// Skips canvases that are already present, so re-enabling the module, or a canvas
			// registered earlier by its own component, gives no duplicate warning.
			if(registeredCanvases.ContainsKey(canvas.gameObject) == false)
			{
				RegisterCanvas(canvas);
			}
		}
	}

	public void RegisterCanvas(Canvas canvas)
	{
		if (registeredCanvases.ContainsKey(canvas.gameObject) == true)
		{
			Debug.LogWarning("Attempting to register an already registered canvas: " + canvas.gameObject.name);
			return;
		}

		registeredCanvases.Add(canvas.gameObject, canvas);
	}

	public void DeregisterCanvas(Canvas canvas)
	{
		if (registeredCanvases.ContainsKey(canvas.gameObject) == false)
		{
			Debug.LogWarning("Attempting to deregister an already registered canvas: " + canvas.gameObject.name);
			return;
		}

		registeredCanvases.Remove(canvas.gameObject);
	}

	public Canvas GetCurrentPointerOverCanvas()
	{
		// Reads only the left-mouse pointer data and returns null until that pointer has produced
		// an event.
		PointerEventData eventData = GetLastPointerEventData(PointerInputModule.kMouseLeftId);
		if (eventData == null)
			return null;

		RaycastResult raycast = eventData.pointerCurrentRaycast;
		if(raycast.gameObject == null)
			return null;
		
		// The raycaster's GameObject is used as the key, so this only matches when the raycaster
		// sits on the canvas itself.
		if(!registeredCanvases.ContainsKey(raycast.module.gameObject))
		{
			if(raycast.module.gameObject.name != "Blocker" && raycast.module.gameObject.name != "Dropdown List")
				Debug.LogWarning("Attempting to evaluate worldspace status of an unregistered canvas: " + eventData.pointerCurrentRaycast.module.gameObject.name);

			// An unregistered raycaster with a canvas is added on the spot, so later queries find
			// it directly.
			Canvas canvas = raycast.module.gameObject.GetComponent<Canvas>();
			// A raycaster that is not on a canvas, such as a physics one, is not over UI.
			if(canvas == null)
				return null;
			RegisterCanvas(canvas);
		}
		
		
		return registeredCanvases[raycast.module.gameObject];
	}

	public bool PointerIsOverUI(bool includeWorldSpaceUI)
	{
		Canvas canvas = GetCurrentPointerOverCanvas();
		if(canvas == null)
			return false;

		if(includeWorldSpaceUI)
			return true;

		// With world space excluded, only screen-space overlay and camera canvases count as UI.
		return (canvas.renderMode != RenderMode.WorldSpace);
	}
}
