/*
 * Requests a battle room id from the server and keeps the room it returns. The caller sets
 * UserInventoryId, SubPartsNum, LargeInventoryId and Rule_Id first, and getNlibPostParameter sends
 * those four values. setParamExtensionParseBefore turns the response into a BattleRoomInfo.
 * OnDataStatus turns the server status into the IsNotFindRoom or IsError flag, and for error codes
 * it also shows a dialog whose text is looked up by the status name. BattleRoomInfo and
 * BattleUserData hold the parsed room and the inventory data used in it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 部屋のid（id管理の方）を取得する
/// </summary>
public class LoadJsons_GetRoomId : ILoadJsonUserNlib<JsonData, JsonData>
{
	/// <summary>
	/// Sent under the key "sub_pilot_id", not under a parts key.
	/// </summary>
	private int _UserInventoryId;
	private int _SubPartsNum;
	private int _LargeInventoryId;
	[SerializeField]
	private int _Rule_Id;
	
	/// <summary>
	/// OnDataStatus casts the raw int to this enum without checking it, so a code not listed here
	/// still reaches the default branch. There ToString gives its digits, so code 123 looks up the
	/// message key "GetRoomId.123".
	/// </summary>
	private enum DataStatus
	{
		Normality = 0,
		BattleActiveBattleRemain	= 800007,	// バトルに参加中です
		BattleJustBeforeMaintenance = 800100,	// メンテナンスまで8分です
		BattleReceivablableResult = 800011,		// 気になる未受け取り報酬があります、先に解消して下さい
		BattleNoinventory			= 800012,	// 使用在庫がありません
		BattleInventoryNotFound		= 800013,	// 使用在庫と所持在庫が合致しません
		BattleLargeInventoryNotfound= 800014,	// 帝国大型 所持在庫 レコードが見つかりません
		BattleSubPilotNotFound		= 800015,	// 使用在庫と所持在庫が合致しません
		BattlePhotonConnectionRemain= 800016,	// Photon通信障害
		BattleMatchingRuleAdjust	= 800021,	// マッチング設定調整中
		BattleNotEquipParts			= 800018,	// 装備していないパーツを装備しています

		MatchingIdNotFound			= 310007,	// マッチング設定が見つかりません

		/// <summary>
		/// This is the only non-zero code that raises no dialog and does not set IsError; it only
		/// sets the not-found flag.
		/// </summary>
		BattleRoomNotFound			= 800022,	// 入室しようとしていた部屋が見つかりません(既に入室している)
		
		//-イベント
		EventBattlePointNoNeedCost = 2000005,//必要スタミナ量不足	
	}

	/// <summary>
	/// Stays null until a response has been parsed.
	/// </summary>
	private BattleRoomInfo _RoomInfo;
	public BattleRoomInfo RoomInfo
	{
		get { return _RoomInfo; }
	}

	/// <summary>
	/// Once set, these flags stay set for the life of this instance, because this class has no code
	/// that clears them.
	/// </summary>
	[SerializeField]
	private bool _IsNotFind;
	public bool IsNotFindRoom
	{
		get { return _IsNotFind; }
	}
	[SerializeField]
	private bool _IsError;
	public bool IsError
	{
		get { return _IsError; }
	}
	
	public int UserInventoryId { get { return _UserInventoryId; } set { _UserInventoryId = value; } }
	public int SubPartsNum { get { return _SubPartsNum; } set { _SubPartsNum = value; } }
	public int LargeInventoryId { get { return _LargeInventoryId; } set { _LargeInventoryId = value; } }
	public int Rule_Id { get { return _Rule_Id; } set { _Rule_Id = value; } }

	#region ILoadJson
	public override string getMyApiName ()
	{
		return ApiTarget.Name.GetRoomId.ToString();
	}
	
	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		Dictionary<string, object> nd = new Dictionary<string, object>();
		nd.Add("user_inventory_id", this._UserInventoryId);
		nd.Add("sub_pilot_id", this._SubPartsNum);
		nd.Add("large_inventory_id", this._LargeInventoryId);
		nd.Add("rule_id", this._Rule_Id);
		return nd;
	}
	protected override void setParamExtensionParseBefore (ref JsonData val)
	{
		JsonData d = val;
		
		// friendMath is false, so only roomId, roomUserMaxCount and battleUserData are read;
		// teamId, teamUserMaxCount and password keep their defaults of 0 and null.
		this._RoomInfo = new BattleRoomInfo(d, false);
		
		// Assigns the same object back, so the response is passed on unchanged.
		val = d;
	}

	public override void OnDataStatus (int status)
	{
		DataStatus ds = (DataStatus)status;
		switch (ds) {
		// Status 0 returns before either flag is set.
		case DataStatus.Normality:
			return;
		case DataStatus.BattleRoomNotFound:
			_IsNotFind = true;
			break;
		default:
			_IsError = true;
			WarningMessage(ds);
			break;
		}
	}

	private void WarningMessage(DataStatus status)
	{
		Transform tf;
		// Uses the Lobby transform as the context for Messages.get when a Lobby exists, otherwise
		// the MatchingRoomLocation transform.
		if (LocationEntityBase<Lobby>.getInstance() != null)
		{
			tf = LocationEntityBase<Lobby>.getInstance().transform;
		}
		else
		{
			tf = LocationEntityBase<MatchingRoomLocation>.getInstance().transform;
		}

		bool isMessaged = false;
		string[] messages = null;
		
		// The message text is split on commas into title, body and button label. For example,
		// "A,B,OK" gives title A, body B and button OK. A text with fewer than three parts makes
		// messages[2] throw.
		messages = Messages.get(tf, StringExtension.Replacement("GetRoomId.{0}", status.ToString())).Split(',');
		isMessaged = true;
	
		if (messages != null)
		{
			if (isMessaged)
			{
				DialogController.setActive(new string[] { messages[0], messages[1] }, new Dictionary<DialogController.selector, DialogController.Customize> {
					{ DialogController.selector.OK, new DialogController.Customize { 
							text = messages[2], 
							action = () => { 
								// For an unreceived result, pressing OK also queues the boot frame
								// state before the dialog closes.
								if (status == DataStatus.BattleReceivablableResult)
								{
									BackGroundFrame.next_state = new LLState_BootFrame(true);
								}
								DialogController.setActive(false); 
							} 
						} 
					}
				}, DialogRequestManager.Request.RequestType.message);
			}
		}
	}

	#endregion ILoadJson
}

/// <summary>
/// 部屋情報
/// </summary>
public class BattleRoomInfo
{
	public string roomId;
	public int roomUserMaxCount;
	private BattleUserData battleUserData;
	public int teamId;
	public int teamUserMaxCount;
	public string password;

	/// <summary>
	/// Copies every field. battleUserData is a class reference, so the copy and the source share
	/// one BattleUserData.
	/// </summary>
	public BattleRoomInfo(BattleRoomInfo roomInfo)
	{
		roomId = roomInfo.roomId;
		roomUserMaxCount = roomInfo.roomUserMaxCount;
		teamId = roomInfo.teamId;
		teamUserMaxCount = roomInfo.teamUserMaxCount;
		password = roomInfo.password;
		battleUserData = roomInfo.battleUserData;
	}

	/// <summary>
	/// Missing keys or values of the wrong type make the LitJson casts fail. With friendMath false
	/// the team fields are never read.
	/// </summary>
	public BattleRoomInfo(JsonData v, bool friendMath)
	{
		roomId = (string)v["roomId"];
		roomUserMaxCount = (int)v["roomUserMaxCount"];
		battleUserData = new BattleUserData(v["battleUserData"]);
		if (!friendMath)
		{
			return;
		}
		teamId = (int)v["teamId"];
		teamUserMaxCount = (int)v["teamUserMaxCount"];
		password = (string)v["password"];
	}
}

/// <summary>
/// 部屋で使用する在庫情報
/// </summary>
public class BattleUserData
{
	private int useInventoryId;
	private int useLargeInventoryId;
	private int useSubPilotId;

	/// <summary>
	/// All three keys must be present as ints.
	/// </summary>
	public BattleUserData(JsonData v)
	{
		useInventoryId = (int)v["useInventoryId"];
		useLargeInventoryId = (int)v["useLargeInventoryId"];
		useSubPilotId = (int)v["useSubPilotId"];
	}
}
