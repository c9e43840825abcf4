// Stand-in for the Photon networking client (PUN): PhotonView, its RPCs and serialization, and the message info.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Who sent a message, and through which view.
/// </summary>
public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
	{
		sender = player;
		photonView = view;
	}
}

/// <summary>
/// The values an observed component writes (SendNext) or reads (ReceiveNext) in OnPhotonSerializeView.
/// </summary>
public class PhotonStream
{
	readonly bool _Write;
	readonly List<object> _Data;
	int _ReadIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		_Write = write;
		_Data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return _Write; } }
	public int Count { get { return _Data.Count; } }

	public void SendNext(object obj)
	{
		if (_Write) _Data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (_Write || _ReadIndex >= _Data.Count) return null;
		return _Data[_ReadIndex++];
	}

	public object[] ToArray() { return _Data.ToArray(); }
}

/// <summary>
/// Identifies a networked object. RPCs run the named method on the components of this
/// GameObject on this machine; messages to other machines have nowhere to go here.
/// </summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;

	/// <summary>
	/// Actor number of the owner; 0 for a scene object, which the master client controls.
	/// </summary>
	public int ownerId;

	public object[] instantiationData;

	public List<Component> ObservedComponents = new List<Component>();

	public PhotonPlayer owner { get { return PhotonNetwork.GetPlayer(ownerId); } }

	public bool isMine
	{
		get
		{
			if (ownerId == 0) return PhotonNetwork.isMasterClient;
			return PhotonNetwork.player.ID == ownerId;
		}
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (PhotonNetwork.room == null)
		{
			Debug.LogWarning("RPC " + methodName + " was called while not in a room.");
			return;
		}
		bool runsHere;
		switch (target)
		{
			case PhotonTargets.Others:
			case PhotonTargets.OthersBuffered:
				runsHere = false;
				break;
			case PhotonTargets.MasterClient:
				runsHere = PhotonNetwork.isMasterClient;
				break;
			default:
				runsHere = true;
				break;
		}
		if (runsHere)
			ExecuteRpc(methodName, PhotonNetwork.player, parameters);
	}

	/// <summary>
	/// Runs an RPC on this machine as if the given player had sent it (for tests that play the
	/// other clients of a room).
	/// </summary>
	public void RpcFrom(PhotonPlayer sender, string methodName, params object[] parameters)
	{
		ExecuteRpc(methodName, sender, parameters);
	}

	void ExecuteRpc(string methodName, PhotonPlayer sender, object[] parameters)
	{
		if (parameters == null) parameters = new object[0];
		PhotonMessageInfo info = new PhotonMessageInfo(sender, this);
		bool found = false;
		foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
		{
			if (behaviour == null) continue;
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name != methodName) continue;
				object[] args = MatchArguments(method.GetParameters(), parameters, info);
				if (args == null) continue;
				method.Invoke(behaviour, args);
				found = true;
				break;
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" that takes " + parameters.Length + " argument(s).");
	}

	// The call's arguments, with the message info appended when the method takes one; null if they do not fit.
	static object[] MatchArguments(ParameterInfo[] formal, object[] actual, PhotonMessageInfo info)
	{
		bool withInfo = formal.Length == actual.Length + 1 && formal[formal.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		if (formal.Length != actual.Length && !withInfo) return null;
		for (int i = 0; i < actual.Length; i++)
		{
			Type type = formal[i].ParameterType;
			if (actual[i] == null ? type.IsValueType : !type.IsInstanceOfType(actual[i])) return null;
		}
		if (!withInfo) return actual;
		object[] args = new object[formal.Length];
		Array.Copy(actual, args, actual.Length);
		args[actual.Length] = info;
		return args;
	}

	// Lets each observed component write its state; called by the network loop while others are in the room.
	internal void Serialize()
	{
		PhotonStream stream = new PhotonStream(true, null);
		PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, this);
		foreach (Component component in ObservedComponents)
		{
			if (component == null) continue;
			MethodInfo method = component.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
			if (method != null)
				method.Invoke(component, new object[] { stream, info });
		}
	}

	public override string ToString()
	{
		return "View (" + viewID + ") on " + (gameObject != null ? gameObject.name : "null") + (isMine ? " mine" : "");
	}
}

namespace Photon
{
	/// <summary>
	/// A MonoBehaviour with quick access to the PhotonView of its GameObject.
	/// </summary>
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView _PhotonView;

		public PhotonView photonView
		{
			get
			{
				if (_PhotonView == null) _PhotonView = GetComponent<PhotonView>();
				return _PhotonView;
			}
		}
	}
}
