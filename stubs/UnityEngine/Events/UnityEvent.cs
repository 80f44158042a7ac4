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
	}
}
