// Stand-in for UnityEngine.Events: UnityEvents with runtime listeners (not copied by Instantiate)
// and persistent listeners, the calls a scene file wires in the inspector (copied, with their
// targets remapped).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
		[NonSerialized] protected List<Delegate> listeners = new List<Delegate>();

		/// <summary>The stand-in's own: wires a call as a scene file holds it, a method of the target by name.</summary>
		/// <summary>The stand-in's own: wires a call as a scene file holds it, a method of the target by
		/// name, given the event's arguments or the one argument set here.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null) => persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

		protected void InvokeAll(params object[] args)
		{
			foreach (PersistentCall call in persistentCalls.ToList())
			{
				if (call.target == null) { continue; }
				object[] callArgs = call.argument != null ? new[] { call.argument } : args;
				MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.First(m => m.Name == call.methodName && m.GetParameters().Length == callArgs.Length);
				method.Invoke(call.target, callArgs);
			}
			foreach (Delegate listener in listeners.ToList()) { listener.DynamicInvoke(args); }
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() => InvokeAll();
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
		public void Invoke(T0 arg0) => InvokeAll(arg0);
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) => listeners.Add(call);
		public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(arg0, arg1, arg2);
	}
}
