// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): lifecycle state, coroutines and Invoke by name.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		/// <summary>
		/// An undefined tag just gives false in this stub; Unity reports a tag that is not defined
		/// as an error.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return owner.tag == tag;
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && owner != null && owner.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal bool onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}
	}
}
