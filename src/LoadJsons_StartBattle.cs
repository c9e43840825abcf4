using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Text;
using System.Linq;

/// <summary>
/// バトル開始時。サーバーに通知する
/// </summary>
public class LoadJsons_StartBattle : ILoadJsonUserNlib<JsonData, BattleMemberList>
{
	/// <summary>
	/// Write-only. Set it before the request is built, or room_id goes out as null.
	/// </summary>
	private string _RoomId;
	/// <summary>
	/// 部屋id
	/// </summary>
	public string RoomId
	{
		set
		{
			_RoomId = value;
		}
	}

	public LoadJsons_StartBattle()
	{
	}

	/// <summary>
	/// Filled only by SetMemberIds and null until that is called.
	/// </summary>
	private string _RoomMemberIds;
	
	public override string getMyApiName ()
	{
		return ApiTarget.Name.StartBattle.ToString();
	}

	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		Dictionary<string, object> nd = new Dictionary<string, object>();
		nd.Add("room_member_ids", this._RoomMemberIds);
		nd.Add("room_id", _RoomId);
		return nd;
	}
	
	/// <summary>
	/// パーティメンバーのゲームユーザIDをセットする
	/// </summary>
	/// <param name="gameusesrIds">Gameusesr identifiers.</param>
	public void SetMemberIds(string[] gameusesrIds)
	{
		System.Text.StringBuilder builder = new StringBuilder();
		foreach (string id in gameusesrIds)
		{
			builder.Append(id);
			builder.Append('*');
		}
		// Drops the trailing '*' left by the loop. The guard stops an empty array from setting
		// Length to -1, which would throw.
		if (builder.Length > 0)
		{
			builder.Length -= 1;
		}
		this._RoomMemberIds = builder.ToString();
	}

	/// <summary>
	/// Only MemberDiscrepancies gets its own dialog; other nonzero codes go to base.OnDataStatus.
	/// </summary>
	private enum DataStatusKind
	{
		Normality = 0,		// 通常(通知時エラー文言なし処理のみ続行)
		MemberDiscrepancies = 800005,
	}

	/// <summary>
	/// 修復アイテムの回復量の種類
	/// </summary>
	public enum RepairItemType
	{
		absolute = 0,
		percent = 1,
	}

	#region IDataStatusOpen
	
	/// <summary>
	/// Normality continues silently. Unlike GetRoomId, unlisted codes are passed to the base
	/// handler instead of this class's dialog.
	/// </summary>
	public override void OnDataStatus (int status)
	{
		DataStatusKind datastatus = (DataStatusKind)status;
		switch (datastatus) {
		case DataStatusKind.Normality:
			break;
		case DataStatusKind.MemberDiscrepancies:
			WarningMessage(datastatus);
			break;
		default:
			base.OnDataStatus(status);
			break;
		}
	}
	
	/// <summary>
	/// The key is "StartBattle." plus the enum name. The text must split on commas into title, body
	/// and button label, and OK only closes the dialog.
	/// </summary>
	private void WarningMessage(DataStatusKind status)
	{
		Transform tf;
		// Lobby is used if present, otherwise MatchingRoomLocation.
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
		
		messages = Messages.get(tf, StringExtension.Replacement("StartBattle.{0}", status.ToString())).Split(',');
		isMessaged = true;
	
		if (messages != null)
		{
			if (isMessaged)
			{
				DialogController.setActive(new string[] { messages[0], messages[1] }, new Dictionary<DialogController.selector, DialogController.Customize> {
					{ DialogController.selector.OK, new DialogController.Customize { 
						text = messages[2], 
						action = () => { DialogController.setActive(false); } 
					} }
				}, DialogRequestManager.Request.RequestType.message);
			}
		}
	}
	
	#endregion IDataStatusOpen

	#region ILoadJson実装
	/// <summary>
	/// With no data it returns without calling base.OnLoad. Only the first entry is used.
	/// </summary>
	public override void OnLoad()
	{
		if (this.data == null
			|| this.data.Count() == 0)
		{
			return;
		}
		// Every member gets the same repairItem instance, not a copy.
		KeyValuePair<string, BattleMemberList> item = this.data.First();
		foreach (var i in item.Value.roomMemberList)
		{
			i._RepairItemData = item.Value.repairItem;
		}

		// Runs last, so whatever base.OnLoad triggers already sees _RepairItemData set on each
		// member.
		base.OnLoad();
	}
	#endregion ILoadJson
}
#region data
/// <summary>
/// Room-level battle setup returned by StartBattle; OnLoad shares repairItem with every member.
/// </summary>
[System.Serializable]
public class BattleMemberList : ISetting
{
	/// <summary>
	/// 出撃戦場ID
	/// </summary>
	public int fieldId;
	/// <summary>
	/// 勝敗判定方法
	/// </summary>
	public int judgementType;
	/// <summary>
	/// 制限時間
	/// </summary>
	public int timeLimit;
	/// <summary>
	/// true:協力ミッション, false:全チーム撃破
	/// </summary>
	public bool isCoop;
	/// <summary>
	/// ベースHP、大型パーツHP情報
	/// </summary>
	public List<TeamStatusInfo> teamStatusList;
	/// <summary>
	/// 修復アイテム
	/// </summary>
	public RepairItemData repairItem;
	/// <summary>
	/// 特殊効果（装備別）情報
	/// </summary>
	public List<EquipSpDamage> equipSpDamage;
	/// <summary>
	/// 部屋メンバー一覧
	/// </summary>
	public List<BattleMemberData> roomMemberList;
	/// <summary>
	/// 機体強化情報
	/// </summary>
	public BoostInfo boostInfo;

}

[System.Serializable]
public class BattleMemberData
{
	public string gameuserId = string.Empty;
	public int mstId; // ゾイドのID
	public int type; // カテゴリー
	public int level;
	/// <summary>
	/// スキンID
	/// </summary>
	public int skinId;
	/// <summary>
	/// ゾイド積み込みチューニング体力
	/// </summary>
	public int tuningHpValue;
	/// <summary>
	/// ゾイド積み込みチューニング攻撃力
	/// </summary>
	public int tuningAtValue;
	/// <summary>
	/// ゾイド積み込みチューニング防御力
	/// </summary>
	public int tuningDfValue;
	/// <summary>
	/// ゾイド積み込みチューニングエネルギー
	/// </summary>
	public int tuningEnValue;
	/// <summary>
	/// 体力
	/// </summary>
	public int hitPoint;
	/// <summary>
	/// 攻撃力
	/// </summary>
	public int attack;
	/// <summary>
	/// 防御力
	/// </summary>
	public int defence;
	/// <summary>
	/// エネルギー
	/// </summary>
	public int energy;
	/// <summary>
	/// 移動力補正値
	/// </summary>
	public float zSubA;
	/// <summary>
	/// AI操作時の攻撃頻度補正値
	/// </summary>
	public float zSubB;
	/// <summary>
	/// AI操作時の索敵範囲補正値
	/// </summary>
	public float zSubC;
	/// <summary>
	/// AI操作時の移動範囲
	/// </summary>
	public float zSubD;
	/// <summary>
	/// AI操作時の敵のダウン攻撃未使用の特徴
	/// </summary>
	public float zSubE;
	/// <summary>
	/// マッチング重さ値
	/// </summary>
	public int matchingWeight;
	/// <summary>
	/// 戦闘力
	/// </summary>
	public int spec;
	/// <summary>
	/// チーム内並び順
	/// </summary>
	public int teamSortWeight;

	private string _nickname;
	/// <summary>
	/// ユーザーニックネーム
	/// </summary>
	public string nickname
	{
		get
		{
			// Null, empty or the JSON null placeholder reads back as "ルーキー"; the setter stores the
			// raw value unchanged.
			return _nickname.IsNullOrEmpty() || _nickname == LoaderSetting_Method.JSON_NULL_PARAM ? "ルーキー" : _nickname;
		}
		set
		{
			_nickname = value;
		}
	}
	/// <summary>
	/// バトルランク
	/// </summary>
	public int rank;
	/// <summary>
	/// ユーザ称号ID
	/// </summary>
	public int titleId;
	/// <summary>
	/// 機体在庫id
	/// </summary>
	public int largeInventoryId;
	/// <summary>
	/// 機体レベル
	/// </summary>
	public int largeInventoryExlv;
	/// <summary>
	/// サブパイロットID
	/// </summary>
	public int subPilotId;
	/// <summary>
	/// サブパイロットレベル
	/// </summary>
	public int subPilotExlv;
	/// <summary>
	/// リーグポイント
	/// </summary>
	public int leaguePoint;
	/// <summary>
	/// リーグランク
	/// </summary>
	public int leagueRank;
	/// <summary>
	/// 搭乗修復アイテム
	/// </summary>
	public int repairItemNum;
	/// <summary>
	/// 所属チーム
	/// 1:統合軍
	/// 2:帝国軍
	/// </summary>
	public int team;
	/// <summary>
	/// ビッパー機かどうか
	/// </summary>
	public bool isVipper;
	/// <summary>
	/// 装備部位一覧
	/// </summary>
	public List<BattleMemberPartsData> parts;

	/// <summary>
	/// 戦闘力
	/// </summary>
	/// <value>The battle strength.</value>
	public int BattleStrength
	{
		// Same value as spec.
		get
		{
			return this.spec;
		}
	}

	/// <summary>
	/// Set in LoadJsons_StartBattle.OnLoad from the room's repairItem, shared by all members.
	/// </summary>
	public RepairItemData _RepairItemData;
}
[System.Serializable]
public class EquipSpDamage
{
	/// <summary>
	/// パーツID
	/// </summary>
	public int equipId;
	/// <summary>
	/// パラメータ
	/// </summary>
	public List<PartSpecialDamage> parameters;
}
public class PartSpecialDamage
{
	/// <summary>
	/// チームID
	/// </summary>
	public int target;
	/// <summary>
	/// ID
	/// </summary>
	public int id;
	/// <summary>
	/// 倍率
	/// </summary>
	public float param;
}

/// <summary>
/// パーツのステータス抜粋
/// ステータスは割合と総量で補正を行う
/// </summary>
[System.Serializable]
public class BattleMemberPartsData
{
	/// <summary>
	/// 装備部位インベントリID
	/// </summary>
	public int equipId;
	/// <summary>
	/// パーツレベル
	/// </summary>
	public int level;
	/// <summary>
	/// パーツ積み込みチューニング値
	/// </summary>
	public int tuningValue;
	/// <summary>
	/// 体力
	/// </summary>
	public int hitPoint;
	/// <summary>
	/// 消費エネルギー量
	/// </summary>
	public int energy;
	/// <summary>
	/// 使用エネルギー量
	/// </summary>
	public int energyCost;
	/// <summary>
	/// マガジン装着数
	/// </summary>
	public int magazineCnt;
	/// <summary>
	/// 弾数
	/// </summary>
	public int bulletCnt;
	/// <summary>
	/// 格闘属性攻撃力
	/// </summary>
	public float impactZAttack;
	/// <summary>
	/// 格闘属性防御力
	/// </summary>
	public float impactZDefence;
	/// <summary>
	/// エネルギー回復力
	/// </summary>
	public int energyRecovery;
	/// <summary>
	/// 攻撃力
	/// </summary>
	public int attack;
	/// <summary>
	/// 格闘属性攻撃力
	/// </summary>
	public int attackZ;
	/// <summary>
	/// 打撃属性攻撃力
	/// </summary>
	public int attackB;
	/// <summary>
	/// 防御力
	/// </summary>
	public int defence;
	/// <summary>
	/// 移動推力
	/// </summary>
	public float movingForce;
	/// <summary>
	/// 索敵推力
	/// </summary>
	public float searchForce;
	/// <summary>
	/// ダッシュ推力
	/// </summary>
	public float dashForce;
	/// <summary>
	/// 回避補正
	/// </summary>
	public float dodgeValue;
	/// <summary>
	/// 装備コスト
	/// </summary>
	public int cost;
	/// <summary>
	/// 建設力
	/// </summary>
	public float constructionValue;
	/// <summary>
	/// 使用可能時間
	/// </summary>
	public float lifeTime;
	/// <summary>
	/// 持続コスト
	/// </summary>
	public int durationCost;
	/// <summary>
	/// 移動速度補正値
	/// </summary>
	public float subA;
	/// <summary>
	/// 弾発射の間隔時間
	/// </summary>
	public float subB;
	/// <summary>
	/// 命中率（拡散率）
	/// </summary>
	public float subC;
	/// <summary>
	/// 再生補正値
	/// </summary>
	public float subD;
	/// <summary>
	/// ダッシュ補正値
	/// </summary>
	public float subE;
}
/// <summary>
/// 修復アイテムデータ
/// </summary>
[System.Serializable]
public class RepairItemData
{
	public int value;
	public string type;
	/// <summary>
	/// 半径
	/// </summary>
	public float r;
}
/// <summary>
/// ベースHP、大型パーツHP情報
/// </summary>
[System.Serializable]
public class TeamStatusInfo
{
	/// <summary>
	/// チーム番号
	/// </summary>
	public int team;
	/// <summary>
	/// 小隊データインベントリID
	/// </summary>
	public int soldierId;
	/// <summary>
	/// 拠点モデルインベントリID
	/// </summary>
	public int baseId;
	/// <summary>
	/// 本拠地HP
	/// </summary>
	public int homeId;
	/// <summary>
	/// 出撃間隔時間
	/// </summary>
	public float soldierInterval;
	/// <summary>
	/// 出撃間隔時間指数
	/// </summary>
	public float soldierIntervalB;
	/// <summary>
	/// 大型ゾイドインベントリID
	/// </summary>
	public int largeTelmerioId;
	/// <summary>
	/// 大型拠点インベントリID
	/// </summary>
	public int largeBaseId;
	/// <summary>
	/// 侵攻方角
	/// </summary>
	public int marchRouteId;
	/// <summary>
	/// 出撃時間
	/// </summary>
	public float largeTelmerioBornTiming;
}

/// <summary>
/// 機体強化情報
/// </summary>
[System.Serializable]
public class BoostInfo
{
	/// <summary>
	/// 1回目の機体突撃による敵を倒した際の報酬の増加率
	/// </summary>
	public int boostFirstUpRate;
	/// <summary>
	/// 1回目の機体突撃時に必要な獲得ポイント
	/// </summary>
	public int boostFirstNeedPoint;
	/// <summary>
	/// 2回目の機体突撃による敵を倒した際の報酬の増加率
	/// </summary>
	public int boostSecondUpRate;
	/// <summary>
	/// 2回目の機体突撃時に必要な獲得ポイント
	/// </summary>
	public int boostSecondNeedPoint;
}
#endregion data
