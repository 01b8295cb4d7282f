// Stand-in for Unity's Transform and RectTransform: parenting, sibling order, position and scale
// (no rotation), and RectTransform geometry as Unity documents it. A root overlay Canvas spans the
// screen, so its world units are screen pixels.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentValue;
		internal List<Transform> children = new List<Transform>();
		[SerializeField] internal Vector3 localPositionValue;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;

		public Transform parent { get => parentValue; set => SetParent(value, true); }
		public virtual Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}

		public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 scale = lossyScale;
			Vector3 d = point - position;
			return new Vector3(d.x / scale.x, d.y / scale.y, d.z / scale.z);
		}

		public void SetParent(Transform newParent) => SetParent(newParent, true);

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			Vector3 scale = lossyScale;
			Host.ChangeHierarchy(gameObject, () =>
			{
				Siblings.Remove(this);
				parentValue = newParent;
				Siblings.Add(this);
			});
			if (worldPositionStays)
			{
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
				position = world;
			}
		}

		internal List<Transform> Siblings => parent == null ? Host.roots : parent.children;

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public int GetSiblingIndex() => Siblings.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings;
			siblings.Remove(this);
			siblings.Insert(System.Math.Clamp(index, 0, siblings.Count), this);
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		internal RectTransform ConvertToRect()
		{
			RectTransform rect = new RectTransform { gameObject = gameObject, parentValue = parentValue, children = children, localScale = localScale };
			rect.localPosition = localPositionValue;
			List<Transform> siblings = Siblings;
			siblings[siblings.IndexOf(this)] = rect;
			children.ForEach(c => c.parentValue = rect);
			gameObject.components[gameObject.components.IndexOf(this)] = rect;
			return rect;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchoredPosition;
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

		public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
		public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
		public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
		public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

		bool IsScreenCanvas => parent == null && GetComponent<Canvas>() is Canvas canvas && canvas.renderMode != RenderMode.WorldSpace;
		Rect ParentRect => parent is RectTransform rectParent ? rectParent.rect : new Rect(0, 0, 0, 0);

		public Rect rect
		{
			get
			{
				// A root screen-space canvas always gets the full screen size in pixels here,
				// while Unity divides the screen size by the canvas scale factor, which a
				// CanvasScaler can change.
				Vector2 size = IsScreenCanvas ? new Vector2(Screen.width, Screen.height) : Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		/// <summary>The point in the parent's rect that anchoredPosition is measured from.</summary>
		Vector2 AnchorReference => ParentRect.min + Vector2.Scale(ParentRect.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));

		public override Vector3 localPosition
		{
			get
			{
				if (IsScreenCanvas) { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0); }
				Vector2 p = AnchorReference + anchoredPosition;
				return new Vector3(p.x, p.y, localPositionValue.z);
			}
			set
			{
				anchoredPosition = (Vector2)value - AnchorReference;
				localPositionValue.z = value.z;
			}
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
			set
			{
				Vector2 offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 delta = sizeDelta;
			int i = (int)axis;
			float parentSize = i == 0 ? ParentRect.width * (anchorMax.x - anchorMin.x) : ParentRect.height * (anchorMax.y - anchorMin.y);
			if (i == 0) { delta.x = size - parentSize; } else { delta.y = size - parentSize; }
			sizeDelta = delta;
		}
	}
}
