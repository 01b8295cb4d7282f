// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour and the
// attributes src/ uses), written from what src/ calls. Host.cs runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent, Type requiredComponent2 = null) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static T Instantiate<T>(T original) where T : Object => Host.Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Instantiate(original, parent);

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) => Host.Destroy(obj);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Host.LiveComponents(false).OfType<T>().ToArray();

		/// <summary>
		/// This stub gives only the name, while Unity's Object.ToString adds the type in
		/// parentheses after the name.
		/// </summary>
		public override string ToString() => name;
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;

		public Transform transform { get; private set; }
		public GameObject gameObject => this;
		public string tag = "Untagged";
		public SceneManagement.Scene scene { get; internal set; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			scene = SceneManagement.SceneManager.GetActiveScene();
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			Host.roots.Add(transform);
			foreach (Type type in components.Where(t => t != typeof(RectTransform)))
			{
				AddComponent(type);
			}
		}

		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Sets the subtree's state first, then calls OnEnable or OnDisable in hierarchy order.</summary>
		public void SetActive(bool value)
		{
			if (value != activeSelfValue)
			{
				Host.ChangeHierarchy(this, () => activeSelfValue = value);
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
				{
					if (required != null && GetComponent(required) == null) { AddComponent(required); }
				}
			}
			if (type == typeof(RectTransform))
			{
				if (!(transform is RectTransform)) { transform = transform.ConvertToRect(); }
				return transform;
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			Host.FillEmptySerializedFields(component);
			components.Add(component);
			Host.QueueStart(component);
			if (activeInHierarchy) { Host.Activate(component); }
			return component;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => Host.Subtree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

		/// <summary>Calls the named method on every component of this object that has one.</summary>
		public void SendMessage(string methodName)
		{
			foreach (Component component in components.ToList())
			{
				Host.Call(component, methodName);
			}
		}
	}

	public class Component : Object
	{
		internal bool awoken, started, onEnableCalled;

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		/// <summary>
		/// The walk here checks every ancestor whether or not it is active, while Unity's
		/// GetComponentInParent with no argument skips inactive GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) { return found; }
			}
			return default;
		}
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				m_Enabled = value;
				if (value && awoken && !onEnableCalled && gameObject.activeInHierarchy) { onEnableCalled = true; Host.Call(this, "OnEnable"); }
				else if (!value && onEnableCalled) { onEnableCalled = false; Host.Call(this, "OnDisable"); }
			}
		}

		public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour { }
}
