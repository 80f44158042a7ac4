// Stand-in for Unity's message dispatch (UnityEngine): finds Awake, Update, Invoke and SendMessage targets by name, private and inherited ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
				}
			}
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		// Calls a lifecycle message with no arguments; a thrown exception is logged and the loop goes on.
		public static void Lifecycle(MonoBehaviour mb, string name)
		{
			MethodInfo method = Find(mb.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method == null) return;
			object result = Invoke(mb, method, new object[0]);
			// Any message that returns an IEnumerator is started as a coroutine in this stub.
			// Unity does this for Start, but not for Awake, Update or the other per-frame
			// messages.
			if (result is IEnumerator routine) mb.StartCoroutine(routine);
		}

		public static object Call(MonoBehaviour mb, string name, object[] args, bool logMissing = false)
		{
			MethodInfo method = Find(mb.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == args.Length);
			if (method == null)
			{
				if (logMissing) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Invoke(mb, method, args);
		}

		public static bool Send(MonoBehaviour mb, string name, object value)
		{
			foreach (MethodInfo method in Find(mb.GetType(), name))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 0)
				{
					Invoke(mb, method, new object[0]);
					return true;
				}
				if (parameters.Length == 1 && (value == null || parameters[0].ParameterType.IsInstanceOfType(value)))
				{
					object result = Invoke(mb, method, new[] { value });
					if (result is IEnumerator routine) mb.StartCoroutine(routine);
					return true;
				}
			}
			return false;
		}

		static object Invoke(MonoBehaviour mb, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return null;
		}
	}
}
