// Stand-in for UnityEngine.UI (Graphic, Image, Selectable, Button, the vertical layout group with
// its content size fitter and LayoutRebuilder, CanvasScaler, GraphicRaycaster) and
// RectTransformUtility, written from what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			localPoint = rect.InverseTransformPoint(world);
			// This always returns true, while Unity returns false when the ray from the camera
			// through the point misses the rectangle's plane.
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic { }

	[Serializable]
	public class AnimationTriggers
	{
		public string pressedTrigger = "Pressed";
	}

	public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public AnimationTriggers animationTriggers => m_AnimationTriggers;

		/// <summary>
		/// These four handlers do nothing here, while Unity's Selectable uses them to track press
		/// and hover state and to run its colour or animation transition.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick => m_OnClick;

		/// <summary>Raises onClick while the button is active and interactable.</summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// No check is made on which pointer button clicked, while Unity's Button responds only
			// to the left button.
			if (isActiveAndEnabled && interactable) { onClick.Invoke(); }
		}
	}

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		[SerializeField] RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get => m_Padding; set => m_Padding = value; }

		internal abstract float Arrange(RectTransform rect);
	}

	/// <summary>Stacks the active children top down, each at its own height and the group's inner
	/// width, with padding.</summary>
	public class VerticalLayoutGroup : LayoutGroup
	{
		internal override float Arrange(RectTransform rect)
		{
			float y = padding.top;
			float width = rect.rect.width - padding.left - padding.right;
			List<RectTransform> rows = rect.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();
			foreach (RectTransform row in rows)
			{
				row.anchorMin = row.anchorMax = new Vector2(0, 1);
				row.sizeDelta = new Vector2(width, row.sizeDelta.y);
				float height = LayoutRebuilder.Rebuild(row) ?? row.rect.height;
				row.sizeDelta = new Vector2(width, height);
				row.anchoredPosition = new Vector2(padding.left + row.pivot.x * width, -(y + (1 - row.pivot.y) * height));
				y += height;
			}
			return y + padding.bottom;
		}
	}

	/// <summary>Fits its rect's height to its layout group's preferred height.</summary>
	public class ContentSizeFitter : MonoBehaviour
	{
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) => Rebuild(layoutRoot);

		/// <summary>Lays out the subtree; returns the preferred height where an enabled group sets one.</summary>
		internal static float? Rebuild(Transform root)
		{
			if (!root.gameObject.activeInHierarchy) { return null; }
			LayoutGroup group = root.GetComponent<LayoutGroup>();
			if (group == null || !group.enabled || !(root is RectTransform rect))
			{
				foreach (Transform child in root.children.ToList()) { Rebuild(child); }
				return null;
			}
			float height = group.Arrange(rect);
			ContentSizeFitter fitter = root.GetComponent<ContentSizeFitter>();
			// Any enabled fitter sets the height here, while Unity's ContentSizeFitter has a fit
			// mode per axis that starts as Unconstrained and then leaves the size alone.
			if (fitter != null && fitter.enabled)
			{
				rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			}
			return height;
		}
	}

	/// <summary>
	/// Only the two fields are held here, while Unity's CanvasScaler also sets its canvas's scale
	/// factor, for example from referenceResolution in Scale With Screen Size mode.
	/// </summary>
	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
	}

	/// <summary>Finds the graphics of its canvas under a screen point.</summary>
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			List<GameObject> nodes = Host.Subtree(gameObject);
			for (int depth = 0; depth < nodes.Count; depth++)
			{
				Graphic graphic = nodes[depth].GetComponent<Graphic>();
				if (graphic == null || !graphic.isActiveAndEnabled || !graphic.raycastTarget || graphic.GetComponentInParent<Canvas>() != canvas) { continue; }
				RectTransform rt = graphic.rectTransform;
				Vector2 min = canvas.WorldToScreen(rt.TransformPoint(rt.rect.min));
				Vector2 max = canvas.WorldToScreen(rt.TransformPoint(rt.rect.max));
				if (eventData.position.x >= min.x && eventData.position.x <= max.x && eventData.position.y >= min.y && eventData.position.y <= max.y)
				{
					resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this, depth = depth, sortingOrder = canvas.sortingOrder });
				}
			}
		}
	}
}
