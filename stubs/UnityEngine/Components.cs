// Stand-in for Unity's built-in components that src/ uses: Camera (orthographic), Canvas,
// CanvasGroup, Animator (keeps its parameters), Animation (plays named clips for their length as
// frames run), AnimationClip and SpriteRenderer.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	/// <summary>Orthographic, looking along +z without rotation.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		float UnitsPerPixel => orthographicSize * 2f / pixelHeight;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			return new Vector3(d.x / UnitsPerPixel + pixelWidth / 2f, d.y / UnitsPerPixel + pixelHeight / 2f, d.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (position.y - pixelHeight / 2f) * UnitsPerPixel, c.z + position.z);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					root = t.GetComponent<Canvas>() ?? root;
				}
				return root;
			}
		}

		/// <summary>Screen pixels of a world point on this canvas.</summary>
		internal Vector2 WorldToScreen(Vector3 world) => renderMode == RenderMode.ScreenSpaceOverlay || worldCamera == null ? (Vector2)world : (Vector2)worldCamera.WorldToScreenPoint(world);
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> integers = new Dictionary<string, int>();

		public bool keepAnimatorStateOnDisable { get; set; }

		public void SetBool(string name, bool value) => bools[name] = value;
		/// <summary>Also reads a trigger: true while it is set.</summary>
		public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
		public void SetTrigger(string name) => bools[name] = true;
		public void ResetTrigger(string name) => bools[name] = false;
		public void SetInteger(string name, int value) => integers[name] = value;
		public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;

		/// <summary>Evaluates the controller; the stand-in has no states to evaluate.</summary>
		public void Update(float deltaTime) { }
	}

	public class AnimationClip : Object
	{
		/// <summary>Setter: the stand-in's own, for clips the host makes.</summary>
		public float length { get; set; }
	}

	public class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name => clip.name;
	}

	/// <summary>Plays one clip at a time: Play stops the others, as Unity's default play mode does.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		readonly Dictionary<string, float> playing = new Dictionary<string, float>();

		public void AddClip(AnimationClip clip, string newName)
		{
			clip.name = newName;
			clips.Add(clip);
		}

		public IEnumerator GetEnumerator() => clips.Select(c => new AnimationState { clip = c }).ToList().GetEnumerator();

		public AnimationClip GetClip(string name) => clips.FirstOrDefault(c => c.name == name);

		public bool Play(string name)
		{
			if (GetClip(name) == null || !isActiveAndEnabled) { return false; }
			if (!playing.ContainsKey(name)) { playing.Clear(); playing[name] = 0f; }
			return true;
		}

		public bool IsPlaying(string name) => playing.ContainsKey(name);

		public void Rewind(string name)
		{
			if (playing.ContainsKey(name)) { playing[name] = 0f; }
		}

		internal void Step(float deltaTime)
		{
			foreach (string name in playing.Keys.ToList())
			{
				playing[name] += deltaTime;
				if (playing[name] >= GetClip(name).length) { playing.Remove(name); }
			}
		}
	}

	public class SpriteRenderer : Component
	{
		/// <summary>The stand-in's own: the sprite's size in local units.</summary>
		public Vector2 spriteSize = Vector2.one;

		public Bounds bounds => new Bounds(transform.position, Vector3.Scale((Vector3)spriteSize, transform.lossyScale));
	}
}
