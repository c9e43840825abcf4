using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 同期オブジェクト. Every player instantiates one ("PhotonSyncObject") when joining a battle room.
/// The owner queues its messages ("type|data") with SetSendData and they go out with the next
/// serialization; on the other machines each received message is handed to PhotonController.
/// </summary>
public class PhotonSyncObject2 : Photon.MonoBehaviour
{
	private List<string> _SendData = new List<string>();	// 送信待ちデータ

	/// <summary>
	/// 送信待ちデータ数
	/// </summary>
	public int SendDataCount
	{
		get { return _SendData.Count; }
	}

	/// <summary>
	/// 送信データを積む
	/// </summary>
	public void SetSendData(string data)
	{
		_SendData.Add(data);
	}

	/// <summary>
	/// 他のプレイヤーの同期オブジェクトでメソッドを実行する
	/// </summary>
	public void RPC(string methodName, params object[] parameters)
	{
		photonView.RPC(methodName, PhotonTargets.Others, parameters);
	}

	private void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		PhotonController.Instance.InstantiateByPhotonSyncObject(this, info);
	}

	/// <summary>
	/// The owner writes the count and then every queued message, oldest first, and empties the
	/// queue; a receiver reads them back in the same order.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(_SendData.Count);
			foreach (string data in _SendData)
			{
				stream.SendNext(data);
			}
			_SendData.Clear();
		}
		else
		{
			int count = (int)stream.ReceiveNext();
			for (int i = 0; i < count; i++)
			{
				PhotonController.Instance.OnPhotonReceiveData((string)stream.ReceiveNext());
			}
		}
	}

	/// <summary>
	/// 即時送信されたデータの受信
	/// </summary>
	private void OnSendSyncDataOnRPC(PhotonSyncDataType syncDataType, string sendData)
	{
		PhotonController.Instance.OnPhotonReceiveData((int)syncDataType + "|" + sendData);
	}
}
