// Stand-in for Unity's events (UnityEngine.Events): invokable listener lists, as a Button's onClick.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
		public int GetPersistentEventCount() { return listeners.Count; }
		public Object GetPersistentTarget(int index) { return listeners[index].Target as Object; }
		public string GetPersistentMethodName(int index) { return listeners[index].Method.Name; }

		// Instantiate keeps the calls wired to an object's method, as a prefab's persistent calls, pointed at the copies.
		internal void CopyTo(UnityEvent copy, Func<Object, Object> map)
		{
			foreach (UnityAction call in listeners)
			{
				if (call.Target is Object target) copy.listeners.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map(target), call.Method));
			}
		}
	}
}
