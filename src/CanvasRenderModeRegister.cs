using JalveVio.Core.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Canvas))]
public class CanvasRenderModeRegister : MonoBehaviour
{
	[SerializeField]
	private Canvas canvas;

	private void OnEnable()
	{		
		if(canvas == null)
		{
			canvas = gameObject.GetComponent<Canvas>();
		}
		

		// Only registers when the active input module is the pointer-status module; any other
		// module ignores the canvas. Before there is an event system, the module registers the
		// canvas when the pointer first reaches it.
		if (EventSystem.current != null && EventSystem.current.currentInputModule is PointerStatusStandaloneInputModule)
		{
			(EventSystem.current.currentInputModule as PointerStatusStandaloneInputModule).RegisterCanvas(canvas);
		}
	}

	private void OnDisable()
	{
		// The EventSystem can already be gone when objects are disabled during teardown, hence the
		// check here.
		if (EventSystem.current != null)
		{
			if (EventSystem.current.currentInputModule is PointerStatusStandaloneInputModule)
			{
				(EventSystem.current.currentInputModule as PointerStatusStandaloneInputModule).DeregisterCanvas(canvas);
			}
		}
	}
}
