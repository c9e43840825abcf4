/*
 * Confirms the start of a battle with the server. The caller sets RoomId and Rule_Id; the
 * parameters also carry the Photon ping, or -1 when offline, measured when they are built. The
 * returned status is stored in data_status for the caller to check.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// バトル開始時に任意のタイミングでサーバーに通知する
/// Photonでのルーム入室時にRTTを取得する
/// </summary>
public class LoadJsons_StartBattleUserConfirm : ILoadJsonUserNlib<JsonData, StartBattleUserConfirm>
{
	/// <summary>
	/// データステータス
	/// </summary>
	public int data_status;

	private string _RoomId;
	/// <summary>
	/// ルームID
	/// </summary>
	public string RoomId
	{
		set
		{
			this._RoomId = value;
		}
	}

	public enum DataStatus 
	{
		/// <summary>
		/// 2000005 is the same number as EventBattlePointNoNeedCost in GetRoomId's enum.
		/// </summary>
		data_missing = 2000005,
	}

	private int _Rule_Id;
	public int Rule_Id { get { return _Rule_Id; } set { _Rule_Id = value; } }

	#region ILoadJson 実装

	public override string getMyApiName ()
	{
		return ApiTarget.Name.StartBattleUserConfirm.ToString();
	}

	//---------- NLIBへPOSTするパラメータ ----------//	
	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		Dictionary<string, object> nd = new Dictionary<string, object>();
		nd.Add("room_id", this._RoomId);
		// GetPing is called when the parameters are built, so it gives the ping at send time.
		nd.Add("rtt", PhotonController.IsOnline ? PhotonNetwork.GetPing() : -1);
		nd.Add("rule_id", _Rule_Id);
		return nd;
	}

	public override void OnDataStatus (int status)
	{
		// Records the status without calling the base class handler.
		this.data_status = status;
	}

	#endregion ILoadJson 実装		
}

public class StartBattleUserConfirm : ISetting
{
}
