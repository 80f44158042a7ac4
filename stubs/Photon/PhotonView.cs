// Stand-in for PUN's PhotonView, PunRPC, PhotonTargets, PhotonStream and PhotonMessageInfo: with one client, an RPC to everyone runs here and one to the others goes nowhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, AllBuffered }

public class PhotonView : UnityEngine.MonoBehaviour
{
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<(Type, string), MethodInfo[]> rpcCache = new Dictionary<(Type, string), MethodInfo[]>();

	// Not serialized fields, so a clone keeps what PhotonNetwork.Instantiate gave it in the constructor.
	int id;
	int ownerId;
	object[] data;

	public PhotonView()
	{
		PhotonNetwork.Claim(this);
	}

	public int viewID
	{
		get { return id; }
		set { id = value; }
	}

	internal void Assign(int viewId, int owner, object[] instantiationData)
	{
		id = viewId;
		ownerId = owner;
		data = instantiationData;
	}

	// A view PhotonNetwork.Instantiate made belongs to this client; a scene view belongs to the master client.
	public bool isMine
	{
		get { return ownerId != 0 ? ownerId == PhotonNetwork.player.ID : PhotonNetwork.isMasterClient; }
	}

	public object[] instantiationData
	{
		get { return data; }
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom && !PhotonNetwork.offlineMode)
		{
			Debug.LogWarning("Photon: RPC " + methodName + " not sent: the client is not in a room.");
			return;
		}
		if (target == PhotonTargets.Others) return;
		parameters = parameters ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo method = RpcMethods(mb.GetType(), methodName).FirstOrDefault(m => Fits(m, parameters));
			if (method == null) continue;
			found = true;
			try
			{
				if (method.Invoke(mb, parameters) is IEnumerator routine) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}
		if (!found) Debug.LogError("Photon: PhotonView " + id + " on " + name + " has no [PunRPC] method " + methodName + " taking these arguments.");
	}

	static MethodInfo[] RpcMethods(Type type, string name)
	{
		MethodInfo[] found;
		if (rpcCache.TryGetValue((type, name), out found)) return found;
		var list = new List<MethodInfo>();
		for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(Flags))
			{
				if (m.Name != name || m.GetCustomAttribute<PunRPC>() == null) continue;
				if (!list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			}
		}
		found = list.ToArray();
		rpcCache[(type, name)] = found;
		return found;
	}

	static bool Fits(MethodInfo method, object[] args)
	{
		ParameterInfo[] ps = method.GetParameters();
		if (ps.Length != args.Length) return false;
		for (int i = 0; i < ps.Length; i++)
		{
			Type p = ps[i].ParameterType;
			if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}
}

public class PhotonStream
{
	readonly List<object> values = new List<object>();
	int next;

	internal PhotonStream(bool write)
	{
		isWriting = write;
	}

	public bool isWriting { get; private set; }

	public void SendNext(object value)
	{
		values.Add(value);
	}

	public object ReceiveNext()
	{
		return next < values.Count ? values[next++] : null;
	}
}

public struct PhotonMessageInfo { }
