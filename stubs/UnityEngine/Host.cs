// The stand-in's own host: it does the engine's part that Unity's player would do. It keeps the
// scene's root objects, runs frames (Start, Update, tweens, Animation time, LateUpdate, layout,
// OnGUI, end of frame), calls lifecycle methods by name, and copies hierarchies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Host keeps the root transforms, a start queue, a deferred-destroy queue and a cache of
	/// lifecycle methods by type and name. Frame drains the start queue, calls Update, steps tweens
	/// and Animations, calls LateUpdate, rebuilds layout, calls OnGUI and then destroys what was
	/// queued. Instantiate builds the copy inactive, copies serialized fields with references into
	/// the copy remapped, then sets its active state so that, when active, Awake and OnEnable run.
	/// </summary>
	public static class Host
	{
		internal static List<Transform> roots = new List<Transform>();
		static List<Component> startQueue = new List<Component>();
		static List<Object> destroyQueue = new List<Object>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Destroys every object and sets the engine back to a new player with one open scene.</summary>
		public static void Reset(string sceneName = "Main")
		{
			foreach (Transform root in roots.ToList()) { DestroyNow(root.gameObject); }
			roots.Clear();
			startQueue.Clear();
			destroyQueue.Clear();
			DG.Tweening.DOTween.KillAllForReset();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			GUI.drawnLabels.Clear();
			SceneManagement.SceneManager.Reset(sceneName);
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			foreach (Component component in startQueue.ToList())
			{
				if (component.destroyed) { startQueue.Remove(component); }
				else if (component is Behaviour behaviour && behaviour.isActiveAndEnabled && component.awoken)
				{
					startQueue.Remove(component);
					component.started = true;
					Call(component, "Start");
				}
			}
			CallAll("Update");
			DG.Tweening.DOTween.Step(Time.deltaTime);
			foreach (Animation animation in LiveComponents(true).OfType<Animation>().ToList()) { animation.Step(Time.deltaTime); }
			CallAll("LateUpdate");
			foreach (Transform root in roots.ToList()) { UI.LayoutRebuilder.Rebuild(root); }
			GUI.drawnLabels.Clear();
			CallAll("OnGUI");
			foreach (Object obj in destroyQueue.ToList()) { DestroyNow(obj); }
			destroyQueue.Clear();
			Input.EndFrame();
			Time.frameCount++;
		}

		/// <summary>Runs frames of Time.deltaTime until the given seconds have passed.</summary>
		public static void RunFor(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4);
			for (int i = 0; i < frames; i++) { Frame(); }
		}

		/// <summary>The stand-in's own: sets a serialized field, as a scene file holds it.</summary>
		public static void SetField(object target, string name, object value) => FindField(target.GetType(), name).SetValue(target, value);

		/// <summary>The stand-in's own: reads a field, as the inspector shows it.</summary>
		public static T GetField<T>(object target, string name) => (T)FindField(target.GetType(), name).GetValue(target);

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (field != null) { return field; }
			}
			throw new MissingFieldException(type.Name, name);
		}

		static void CallAll(string method)
		{
			foreach (Component component in LiveComponents(true).ToList())
			{
				if (component.started && component is Behaviour behaviour && behaviour.isActiveAndEnabled) { Call(component, method); }
			}
		}

		/// <summary>Components of active objects, in hierarchy order.</summary>
		internal static IEnumerable<Component> LiveComponents(bool enabledOnly)
		{
			return roots.ToList().SelectMany(r => Subtree(r.gameObject))
				.Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components.ToList())
				.Where(c => !c.destroyed && (!enabledOnly || !(c is Behaviour b) || b.enabled));
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			foreach (Transform child in root.transform.children.ToList()) { list.AddRange(Subtree(child.gameObject)); }
			return list;
		}

		/// <summary>Calls a parameterless method found by name on the class chain, private ones too,
		/// the most derived once. An exception is logged, as Unity does, and the frame goes on.</summary>
		internal static void Call(Component component, string name)
		{
			Type type = component.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo method))
			{
				for (Type t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
				}
				methods[(type, name)] = method;
			}
			try
			{
				// A lifecycle method that returns IEnumerator runs none of its body here, since
				// calling an iterator method only builds the enumerator; Unity would start it as a
				// coroutine.
				method?.Invoke(component, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void QueueStart(Component component) => startQueue.Add(component);

		internal static void Activate(Component component)
		{
			if (!component.awoken)
			{
				component.awoken = true;
				Call(component, "Awake");
			}
			if (component is Behaviour behaviour && behaviour.enabled && !component.onEnableCalled && component.gameObject.activeInHierarchy)
			{
				component.onEnableCalled = true;
				Call(component, "OnEnable");
			}
		}

		static void Deactivate(Component component)
		{
			if (component.onEnableCalled)
			{
				component.onEnableCalled = false;
				Call(component, "OnDisable");
			}
		}

		/// <summary>Makes a change to the hierarchy, then calls Awake/OnEnable or OnDisable, in
		/// hierarchy order, on the objects whose active state it changed.</summary>
		internal static void ChangeHierarchy(GameObject root, Action change)
		{
			List<GameObject> nodes = Subtree(root);
			bool[] before = nodes.Select(n => n.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < nodes.Count; i++)
			{
				bool after = nodes[i].activeInHierarchy;
				if (after == before[i]) { continue; }
				foreach (Component component in nodes[i].components.ToList())
				{
					if (after && nodes[i].activeInHierarchy) { Activate(component); }
					else if (!after) { Deactivate(component); }
				}
			}
		}

		internal static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !destroyQueue.Contains(obj)) { destroyQueue.Add(obj); }
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) { return; }
			if (obj is Component single && !(obj is Transform))
			{
				Deactivate(single);
				if (single.awoken) { Call(single, "OnDestroy"); }
				single.destroyed = true;
				single.gameObject.components.Remove(single);
				return;
			}
			GameObject root = obj as GameObject ?? ((Component)obj).gameObject;
			List<GameObject> nodes = Subtree(root);
			foreach (Component component in nodes.SelectMany(n => n.components).ToList()) { Deactivate(component); }
			foreach (Component component in nodes.SelectMany(n => n.components).ToList())
			{
				if (component.awoken) { Call(component, "OnDestroy"); }
			}
			foreach (GameObject node in nodes)
			{
				node.destroyed = true;
				node.components.ForEach(c => c.destroyed = true);
			}
			root.transform.Siblings.Remove(root.transform);
		}

		internal static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneObjects(source, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map.ToList())
			{
				if (pair.Key is Component) { CopyFields(pair.Key, pair.Value, map, typeof(Component)); }
			}
			if (parent != null) { clone.transform.SetParent(parent, false); }
			ChangeHierarchy(clone, () => clone.activeSelfValue = source.activeSelf);
			return (T)map[original];
		}

		/// <summary>Builds the copy, inactive, with new component instances whose fields are still empty.</summary>
		static GameObject CloneObjects(GameObject source, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			clone.activeSelfValue = false;
			clone.tag = source.tag;
			map[source] = clone;
			map[source.transform] = clone.transform;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.gameObject = clone;
				clone.components.Add(copy);
				QueueStart(copy);
				map[component] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = CloneObjects(child.gameObject, map);
				childClone.activeSelfValue = child.gameObject.activeSelf;
				roots.Remove(childClone.transform);
				childClone.transform.parentValue = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
		{
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
						&& IsSerializable(field.FieldType))
					{
						yield return field;
					}
				}
			}
		}

		static bool IsSerializable(Type type)
		{
			if (typeof(Delegate).IsAssignableFrom(type)) { return false; }
			if (type.IsArray) { return IsSerializable(type.GetElementType()); }
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) { return IsSerializable(type.GetGenericArguments()[0]); }
			// Any value type, fields typed object and nested lists or arrays pass here; Unity's
			// serializer takes only primitives, enums, its own structs and [Serializable] structs,
			// and skips object fields and nested collections.
			return type.IsValueType || type == typeof(string) || type == typeof(object) || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, Type stopAt)
		{
			foreach (FieldInfo field in SerializedFields(source.GetType(), stopAt))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), map));
			}
		}

		/// <summary>References to objects inside the copied hierarchy point at the copies.</summary>
		static object CopyValue(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null:
					return null;
				case Object obj:
					return map.TryGetValue(obj, out object mapped) ? mapped : obj;
				case string _:
					return value;
				case Array array:
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++) { newArray.SetValue(CopyValue(array.GetValue(i), map), i); }
					return newArray;
				case IList list:
					IList newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) { newList.Add(CopyValue(item, map)); }
					return newList;
			}
			if (value.GetType().IsValueType) { return value; }
			object copy = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, copy, map, typeof(object));
			return copy;
		}

		/// <summary>Null serialized arrays, lists, strings and [Serializable] classes get an empty
		/// value, as Unity's serializer gives them.</summary>
		internal static void FillEmptySerializedFields(object target)
		{
			foreach (FieldInfo field in SerializedFields(target.GetType(), typeof(Component)))
			{
				if (field.GetValue(target) != null || field.FieldType.IsValueType || field.FieldType == typeof(object) || typeof(Object).IsAssignableFrom(field.FieldType)) { continue; }
				object empty;
				if (field.FieldType == typeof(string)) { empty = ""; }
				else if (field.FieldType.IsArray) { empty = Array.CreateInstance(field.FieldType.GetElementType(), 0); }
				else
				{
					empty = Activator.CreateInstance(field.FieldType, true);
					if (!(empty is IList)) { FillEmptySerializedFields(empty); }
				}
				field.SetValue(target, empty);
			}
		}
	}
}
