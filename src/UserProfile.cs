/*
 * Describes the user profile as the server sends it: a base with id, nickname, level, experience
 * and dates, and a full profile with points, battle counts, stamina, containers, friends, shop
 * flags and mission state. Dates arrive as MyDateTime or raw JsonData and are wrapped by DateTime
 * properties that fall back to DateTime.MinValue when missing. NowDateTime moves the server time
 * forward by the real time that has passed since it was set. The mission members merge the cleared
 * ids and drop those already saved as notified, producing the text that LoadJsons_OwnerProfile
 * shows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// ユーザーのプロフィールの基礎部分
/// </summary>
[Serializable]
public class UserProfileBase : ISetting
{
	/// <summary>
	/// ユーザーのID可逆圧縮
	/// </summary>
	public string gameuserId;

	/// <summary>
	/// ユーザーの名前
	/// </summary>
	private string _nickname;
	/// <summary>
	/// Returned by nickname in place of a value that is null or equals JSON_NULL_PARAM.
	/// </summary>
	public static readonly string MISSING_NICKNAME = "ルーキー";
	public string nickname
	{
		get
		{
			return _nickname == null || _nickname == LoaderSetting_Method.JSON_NULL_PARAM
				? MISSING_NICKNAME
				: _nickname;
		}
		set { _nickname = value; }
	}

	/// <summary>
	/// ユーザーのレベル
	/// </summary>
	public int level;

	/// <summary>
	/// 経験値
	/// </summary>
	public long exp;

	/// <summary>
	/// 次のレベルアップに必要な経験値
	/// </summary>
	public long nextExp;

	/// <summary>
	/// 最終ログイン
	/// </summary>
	public MyDateTime lastLoginDate;

    //プロフィール更新日（お気に入りモンスター・メダルの変更日時）
    public MyDateTime updateDate;
    //API_CreateUserにのみ含まれるプロフィールレコード作成日
    public MyDateTime createDate;

    //デッキ画面で使用するメインモンスターのJson
    public TrnMonster inventoryLeader;
}

/// <summary>
/// ユーザーのプロフィール
/// </summary>
[Serializable]
public partial class UserProfile : UserProfileBase
{
	public object userUid;
	public object ageLimit;

	/// <summary>
	/// Holds 1 until a value is assigned.
	/// </summary>
	public int leagueRank = 1;

	#region 称号
	public int titleId;
	#endregion

	#region リーグ(ランキング)
	public int leaguePoint;
	public int maxLeaguePoint;
	#endregion

	#region バトルカウント
	public int battleCompleteCnt;
	public int battleWinCnt;
	public int battleLoseCnt;
	public int battleDrawCnt;
	#endregion

	// レベル上限
	public int levelCap;

	#region ポイント
	public int paidPoint;
	public int freePoint;
	public int totalPaidPoint;
	public int rarePoint;
	public int maxRarePoint;
	#endregion

	#region memo アチーブ
	// state
	public string achieveState = string.Empty;
	/// <summary>
	/// Text with no comma gives an empty array, e.g. "5" gives no entries while "5,6" gives two.
	/// </summary>
	public string[] achieveStates
	{
		get
		{
			if (!achieveState.Contains(",")) return new string[0];
			else return achieveState.Split(',');
		}
	}
	#endregion

	#region スペシャルコンテナ
	public int spRemainingTime;
	public int spContainerInterval;
	public MyDateTime lastUpdateSpContainerDate;
	public int spContainerCnt;
	public int maxSpContainerCnt;
	#endregion

	#region インベントリ
	public int maxInventory;
	public int maxEquipment;

	public int mainInventoryId;
	public int useInventoryId;
	public int useLargeInventoryId;
	public int useSubPilotId;

    // 所持モンスター数
    public int InventryNum { get { return MonsterManager.TrnMonsterCount(); } }
    #endregion

    #region ボーナス

    // ログイン数
    public int loginCount;
	/// <summary>
	/// Falls back to DateTime.MinValue when boostLimitDate is null.
	/// </summary>
	public DateTime BoostLimitDate
	{
		get
		{
			DateTime mydateTime;
			if (boostLimitDate != null)
			{
				mydateTime = boostLimitDate.datetime;
			}
			else
			{
				mydateTime = new DateTime();
			}
			return mydateTime;
		}
	}
	#endregion

	#region 現在の日付情報
	private MyDateTime _nowDataTime;
	private float _realtime;
	public MyDateTime nowDataTime
	{
		get { return _nowDataTime; }
		// Setting it also records Time.realtimeSinceStartup, which NowDateTime uses as the start
		// of the elapsed time.
		set
		{
			_nowDataTime = value;
			_realtime = Time.realtimeSinceStartup;
		}
	}
	/// <summary>
	/// 現在の日付
	/// </summary>
	public DateTime NowDateTime
	{
		// Needs nowDataTime to be set; e.g. if it was set at 100 seconds of real time and is read
		// at 160, it returns the server time plus 60 seconds.
		get { return _nowDataTime.datetime.AddSeconds(Time.realtimeSinceStartup - _realtime); }
	}

    //プレミアムポイント購入再開手続き時の再開日
    public MyDateTime boostLimitDate;

	/// <summary>
	/// サーバで取得した現在の日付
	/// </summary>
	public DateTime StartDateTime
	{
		// Unlike NowDateTime, it returns the server time without moving it forward, or
		// DateTime.MinValue when none has been set.
		get
		{
			DateTime mydateTime;
			if (_nowDataTime != null)
			{
				mydateTime = _nowDataTime.datetime;
			}
			else
			{
				mydateTime = new DateTime();
			}
			return mydateTime;
		}
	}
	#endregion

	#region ログインボーナスの日付
	public MyDateTime normalNextLoginBonusDate;
	public MyDateTime eventNextLoginBonusDate;

	/// <summary>
	/// Each of these falls back to DateTime.MinValue when its MyDateTime is null.
	/// </summary>
	public DateTime NormalNextLoginBonusDate
	{
		get
		{
			DateTime mydateTime;
			if (normalNextLoginBonusDate != null)
			{
				mydateTime = normalNextLoginBonusDate.datetime;
			}
			else
			{
				mydateTime = new DateTime();
			}
			return mydateTime;
		}
	}

	public DateTime EventNextLoginBonusDate
	{
		get
		{
			DateTime mydateTime;
			if (eventNextLoginBonusDate != null)
			{
				mydateTime = eventNextLoginBonusDate.datetime;
			}
			else
			{
				mydateTime = new DateTime();
			}
			return mydateTime;
		}
	}
	#endregion

	/// <summary>
	/// 残り行動回数
	/// </summary>
	public int stamina;

    public System.DateTime stamina_attime;

	/// <summary>
	/// 前回行動回数回復日付
	/// </summary>
	public JsonData lastUpdateStaminaDate;
    public MyDateTime getLastUpdateStaminaDate
    {
        get {
            // The JSON date is used only when it is present, non-empty and not the JSON null
            // marker; it is then turned back into JSON and mapped to MyDateTime, and otherwise
            // nowDataTime is returned.
            string timestring = lastUpdateStaminaDate == null ? null : lastUpdateStaminaDate.ToString();

            Func<bool> isValidDateStr = () => 
                (lastUpdateStaminaDate != null) &&
				!string.IsNullOrEmpty(timestring) &&
				(timestring != LoaderSetting_Method.JSON_NULL_PARAM);

			return isValidDateStr() ? JsonMapper.ToObject<MyDateTime>(lastUpdateStaminaDate.ToJson()) : nowDataTime;
	    }
    }

	public string mainCharacter;
	
	/// <summary>
	/// スタミナ最大数
	/// </summary>
	public int maxStamina;

	/// <summary>
	/// 所持金額
	/// </summary>
	public int money;

	/// <summary>
	/// フレンドポイント
	/// </summary>
	public int friendPoint;

	/// <summary>
	/// 最大デッキコスト
	/// </summary>
	public int maxDeckCost;

	/// <summary>
	/// メインデッキID
	/// </summary>
	public int mainDeckId;

	/// <summary>
	/// 前回からの経過時間
	/// </summary>
	public int recoverElapsedTime;

	/// <summary>
	/// 回復時間
	/// </summary>
	public int recoverTime;

	/// <summary>
	/// フレンドリクエスト数
	/// </summary>
	public int FriendRequest;

	/// <summary>
	/// 最大所持金額
	/// </summary>
	public int maxMoney;

    /// <summary>
    /// Looked up from inventoryLeader's inventoryId on first read and cached, so later changes to
    /// inventoryLeader do not refresh it.
    /// </summary>
    private MstMonster _mainCharacterData;
    public MstMonster mainCharacterData
	{
		get
		{
			if (_mainCharacterData == null)
			{
				_mainCharacterData = MonsterManager.getMonster(inventoryLeader.inventoryId.ToString());
			}
			return _mainCharacterData;
		}
	}
	/// <summary>
	/// Both read through mainCharacterData, so reading either one triggers its lookup.
	/// </summary>
	public string mainCharacterCode { get { return mainCharacterData.image; } }
	public string mainCharacterBundle { get { return mainCharacterData.bundle; } }

	#region ギルド
	/// <summary>
	/// ギルド
	/// </summary>
	public int guildId;
	public MyDateTime lastGuildCheckDate;
	#endregion

	#region フレンド
	public int friendsNum;
	public int maxFriend;
	public int waitingFriendsNum;
	public int requestFriendsNum;
	public int friendRequestNum;
	#endregion

	#region ホーム画面に表示する重要告知情報
	public string home_notice;
	#endregion

	#region 未読
	public int lastNewsId;
	public bool isNewInfo;
	#endregion

	public int deleteFlg;
	public string stampSetting;

	//クラスごとのバナー
	public string battlePvpImg;
	public string battleCoopImg;
	public string battleTrainingImg;

	#region ショップのセール情報

	public int periodPaymentPrice;

	public int shopSaleFlag;
	// ショップの申請判定
	public int shopNewDisplayFlag;

	//プレミアムセールの対象ショップ
    public int shopBundleFlag;

	#endregion

	/// <summary>
	/// LoadJsons_OwnerProfile.OnLoad reads unlockRemainingTime from this object, so it must be
	/// present when the profile loads.
	/// </summary>
	public BattleContainerData battleContainer;

	public int remainBattleRewardPaidPointNum;
	public bool matchingRegulation;

	//インベントリをjsonではなくApiDataAOから取得するようにするフィールド
	public GetItemUserData[] userItemList;

	public JsonData lastPaymentDate;

	public JsonData gachaPoint;

	/// <summary>
	/// Pads to 12 digits when userUid holds an integer, e.g. a boxed 123 gives 000000000123.
	/// </summary>
	public string userUidD12 { get { return string.Format("{0:D12}", userUid); } }

	#region バンドルガチャ
	public List<BuyShopItemResult.BundleGachaData> bundleGachaTickets = new List<BuyShopItemResult.BundleGachaData>();
	#endregion バンドルガチャ

	/// <summary>
	/// プレゼント
	/// </summary>
	public int presentNum;

	/// <summary>
	/// ミッションクリア
	/// </summary>
	public int clearStateMissionNum;

	// ["1","2","3","660","661","5667"]
	public int[] clearStateMissionIds = new int[0];
	/// <summary>
	/// clearStateNormalMissionIds is overwritten with clearStateMissionIds whenever
	/// clearStateMissionList is read.
	/// </summary>
	public int[] clearStateNormalMissionIds = new int[0];
	public int[] clearStateLimitMissionIds = new int[0];

	/// <summary>
	/// Lists the normal ids first and then the limited ids, keeping duplicates, e.g. [1,2] and
	/// [2,9] give [1,2,2,9].
	/// </summary>
	public List<int> clearStateMissionMerge
	{
		get
		{
			var merge = clearStateMissionIds.Concat(clearStateLimitMissionIds);
			return merge.ToList();
		}
	}

	/// <summary>
	/// クリアしていない場合はfalseを返す
	/// </summary>
	public bool IsClearNormalMission
	{
		// True only for a non-null array that has at least one id.
		get { return (null != clearStateNormalMissionIds) && 0 < clearStateNormalMissionIds.Length; }
	}

	/// <summary>
	/// クリアしていない場合はfalseを返す
	/// </summary>
	public bool IsClearSpecialMission
	{
		get { return (null != clearStateLimitMissionIds) && 0 < clearStateLimitMissionIds.Length; }
	}

	/// <summary>
	/// Each line is two spaces, a circle mark and the mission's content.
	/// </summary>
	static string ClearStateMissionStringFormat = "  ○{0}";
	public string getClearStateMissionString()
	{
		// Lines are joined with newlines; with no pending missions the result is an empty string,
		// which checkClearMission treats as nothing to show.
		List<string> texts = clearStateMissionList;
		return String.Join("\n", texts.ToArray());
	}

	public List<string> clearStateMissionList
	{
		get
		{
			// The normal ids are copied before merging, so IsClearNormalMission reflects
			// clearStateMissionIds once this has been read.
			clearStateNormalMissionIds = clearStateMissionIds;
			return checkClearStateMissionExcept(clearStateNormalMissionIds.Concat(clearStateLimitMissionIds).ToArray());
		}
	}

	/// <summary>
	/// One line ("  ○" and the mission text) for each id not notified yet, that is, not among the
	/// ids saved when the last notice closed (SaveData_Mission and SaveData_DailyMission).
	/// </summary>
	public static List<string> checkClearStateMissionExcept(int[] ids)
	{
		// Both saved lists are combined, and a missing save instance or a missing list counts as
		// no notified ids.
		List<int> notified = new List<int>();
		SaveData_Mission normal = LoadJsons_OwnerProfile.MissinSaveRead();
		if (normal != null && normal.clearStateMissionIds != null) notified.AddRange(normal.clearStateMissionIds);
		SaveData_DailyMission daily = LoadJsons_OwnerProfile.DailyMissinSaveRead();
		if (daily != null && daily.clearStateMissionIds != null) notified.AddRange(daily.clearStateMissionIds);

		// Except also drops repeated ids and keeps first-seen order, e.g. ids [1,2,2,9] with [2]
		// notified give lines for 1 and 9; every remaining id needs a mission detail, because its
		// content is read directly.
		return ids.Except(notified)
			.Select(id => string.Format(ClearStateMissionStringFormat, MissionDetailGetter.GetMissionDetail(id.ToString()).content))
			.ToList();
	}
}
