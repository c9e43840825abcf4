/*
 * Holds the battle's rules and per-team settings as a scene singleton and shares them between
 * online players. AdaptationResponse fills the fields once from a BattleMemberList and builds one
 * TeamConfigInfo per team. When online, it then joins the values into a '|'-separated string and
 * sends it. Other clients receive that string in InternalCall_AdaptationResponse, which Start
 * registers, and rebuild the same state. Large-unit data comes from LargeTelmerioInfoGetter keyed
 * by the rule ID, so RuleId must be set before either apply path runs. The getters index the
 * two-slot team array by team number minus one and fall back to fixed values when offline, in
 * tutorials, or without a playable character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using LitJson;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;


/// <summary>
/// バトル内設定情報
/// </summary>
public class BattleConfig : SingletonByMonoBehaviour<BattleConfig>
{
    /// <summary>
    /// Settings for one team, filled either from a TeamStatusInfo alone or from the rule's
    /// large-unit table filtered to that team.
    /// </summary>
    [Serializable]
    class TeamConfigInfo
    {
        [SerializeField]
        private int _SoldierId;
        [SerializeField]
        private int _BaseId;
        [SerializeField]
        private int _MasterBaseId;
        [SerializeField]
        private float _SoldierInterval;
        [SerializeField]
        private float _SoldierIntervalBreak;
        [SerializeField]
        private string[] _LargeInventoryId;
        [SerializeField]
        private Int32 _LargeBaseId;
        /// <summary>
        /// LargeInventoryId, MarchRouteId and LargeTelmerioBornTiming are parallel arrays: entry i
        /// of each describes the same large unit, and both fill paths rebuild all three together
        /// with equal lengths.
        /// </summary>
        [SerializeField]
        private Int32[] _MarchRouteId;
        [SerializeField]
        private Single[] _LargeTelmerioBornTiming;

        #region TeamConfigInfo:Accessor
        public int                                  SoldierId { get { return _SoldierId; } }
        public int                                  BaseId    { get { return _BaseId; } }
        public int                                  MasterBaseId      { get { return _MasterBaseId; } }
        public float                                SoldierInterval   { get { return _SoldierInterval; } }
        public float                                SoldierIntervalBreak   { get { return _SoldierIntervalBreak; } }
        public string[]                             LargeInventoryId  { get { return _LargeInventoryId; } }
        public Int32                                LargeBaseId       { get { return _LargeBaseId; } }
        public Int32[]                              MarchRouteId      { get { return _MarchRouteId; } }
        public Single[]                             LargeTelmerioBornTiming {get{return _LargeTelmerioBornTiming;}}
        #endregion

        #region TeamConfigInfo:GeneralMethod

        /// <summary>
        /// 値を適用
        /// </summary>
        public void AdaptationResponse(TeamStatusInfo info, LargeTelmerioInfo[]telmerioInfo)
        {
            // The IDs and intervals are copied straight from the status; only the large-unit
            // arrays depend on whether a rule table was passed.
            _SoldierId              = info.soldierId;
            _BaseId                 = info.baseId;
            _MasterBaseId           = info.homeId;
            _SoldierInterval        = info.soldierInterval;
            _SoldierIntervalBreak   = info.soldierIntervalB;

            _LargeBaseId            = info.largeBaseId;

            // Without a rule table the team gets exactly one large unit built from the status
            // fields, with its numeric ID stored as a string; otherwise the arrays are rebuilt
            // from the table rows for info.team.
            if (telmerioInfo == null) {
                _LargeInventoryId       = new string[]{info.largeTelmerioId.ToString()};

                _MarchRouteId           = new Int32[]{info.marchRouteId};
                _LargeTelmerioBornTiming   = new Single[]{info.largeTelmerioBornTiming};
            } else {
                LoadLargeTelmerioInfo(telmerioInfo, info.team);
            }
        }

        /// <summary>
        /// 大型ゾイドをロード
        /// </summary>
        public void LoadLargeTelmerioInfo(LargeTelmerioInfo[] telmerioInfo, Int32 team)
        {
            // Rows carry the team as a string, so the number is compared through ToString; for
            // example, team 2 matches rows whose team is "2". ToArray fixes the filtered set, so
            // the repeated Count() calls and the indexing all see the same rows.
            var info = telmerioInfo.Where(c => c.team == team.ToString()).ToArray();

            _LargeInventoryId       = new string[info.Count()];
            _MarchRouteId           = new Int32[info.Count()];
            _LargeTelmerioBornTiming   = new Single[info.Count()];

            // Route and timing strings are parsed row by row, and Int32.Parse or Single.Parse
            // throws on malformed text. If no row matches, all three arrays end up empty.
            for (Int32 i = 0; i < info.Count(); ++i)
            {
                _LargeInventoryId[i]        = info[i].largeTelmerioId;
                _MarchRouteId[i]            = Int32.Parse(info[i].marchRouteId);
                _LargeTelmerioBornTiming[i]    = Single.Parse(info[i].largeTelmerioBornTiming);
            }
        }

        #endregion
    };

    /// <summary>
    /// The enum travels as its int value in both apply paths, so member order defines the numbers:
    /// Normal is 0 and DefendOfOwnGeneralUnit is 4.
    /// </summary>
    public enum JudgementType
    {
        Normal,                     //特別注意事項なし
        DestoryOfMasterBase,        //主力プレイヤーの基地破壊で勝利
        DestoryOfGeneralUnit,       //大型ゾイド撃破で勝利
        DestoryOfALLBase,           //相手の全陣地破壊で勝利
        DefendOfOwnGeneralUnit,     //自軍の大型ゾイドを存続させる勝利
    }

    /// <summary>
    /// ルールID
    /// </summary>
    private Int32               _RuleId = 0;
    public Int32                RuleId
    {
        get { return _RuleId; }
        // Negative values are clamped; setting -3 stores 0. The stored value also keys the
        // large-unit lookup in LargeTelmerioInfo.
        set { _RuleId = value; if(_RuleId < 0) _RuleId = 0;}
    }

    /// <summary>
    /// バトル最大人数
    /// </summary>
    private Int32               _PlayerMax = 0;
    public Int32                PlayerMax
    {
        get { return _PlayerMax; }
        set { _PlayerMax = value; }
    }

    /// <summary>
    /// フィールドID
    /// </summary>
    [SerializeField]
    private Int32               _FieldId;

    /// <summary>
    /// バトル終了条件
    /// </summary>
    [SerializeField]
    private JudgementType       _Judgment;
    public JudgementType        Judgment            { get { return _Judgment; } }

    /// <summary>
    /// 制限時間
    /// </summary>
    [SerializeField]
    private float               _TimeLimit = 600.0f;
    /// <summary>
    /// This default of 600 is kept when an applied BattleMemberList carries a time limit of 0.
    /// </summary>
    public float                TimeLimit           { get { return _TimeLimit; } }

    /// <summary>
    /// チーム番号
    /// </summary>
    public int                  TeamIndex
    {
        get {
            // When the current rule has a large-unit table, the player's own team is used;
            // otherwise the hostile team is used. Teams are numbered from 1, so subtracting 1
            // gives the _TeamConfig slot; team 1 maps to slot 0.
            return (LargeTelmerioInfo != null) ? (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam - 1 : (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam - 1;
        }
    }

    /// <summary>
    /// 大型ゾイド出撃タイミング
    /// </summary>
    public float[]              GeneralBornTiming
    {
        get {
            // Without a playable character there is no team to index, so a placeholder is
            // returned. It holds one zero timing when the rule has no table, and otherwise one
            // zero per table row; three rows give {0, 0, 0}.
            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null) {
                if (LargeTelmerioInfo == null) {
                    return new float[1];
                }

                int count = LargeTelmerioInfo.Count();
                float[] timing = new float[count];
                
                for (int i = 0; i < count; ++i)
                {
                    timing[i] = 0;
                }

                return timing;
            }

            return _TeamConfig[TeamIndex].LargeTelmerioBornTiming;
        }
    }

    /// <summary>
    /// 大型ゾイドのマスターID
    /// </summary>
    public string[]             GeneralMasterId
    {
        get {
            // Uses the same placeholder shape as GeneralBornTiming with "0" as each ID; a rule
            // with two rows returns {"0", "0"}.
            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null) {
                if (LargeTelmerioInfo == null) {
                    return new string[1]{"0"};
                }

                int count = LargeTelmerioInfo.Count();
                string[] largeTelmerio = new string[count];
                
                for (int i = 0; i < count; ++i)
                {
                    largeTelmerio[i] = "0";
                }

                return largeTelmerio;
            }

            return _TeamConfig[TeamIndex].LargeInventoryId;
        }
    }

    /// <summary>
    /// 行軍ルートID
    /// </summary>
    public Int32[]              MarchRouteId
    {
        get {
            // Uses the same placeholder shape again, with route 0 for every entry.
            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null) {
                if (LargeTelmerioInfo == null) {
                    return new Int32[1];
                }

                int count = LargeTelmerioInfo.Count();
                Int32[] waypoint = new Int32[count];

                for (int i = 0; i < count; ++i)
                {
                    waypoint[i] = 0;
                }

                return waypoint;
            }

            return _TeamConfig[TeamIndex].MarchRouteId;
        }
    }

    /// <summary>
    /// すべての大型ゾイド情報
    /// </summary>
    public string[]             AllGeneralMasterId
    {
        get {
            // Unlike GeneralMasterId, this lists the IDs of every table row regardless of team.
            // Without a table it defers to GeneralMasterId, including that getter's placeholder
            // cases.
            if (LargeTelmerioInfo == null) {
                return GeneralMasterId;
            }

            return LargeTelmerioInfo.Select(c => c.largeTelmerioId).ToArray();
        }
    }

    /// <summary>
    /// 初期化されているかのフラグ
    /// </summary>
    private bool                _Initialized;
    public bool                 Initialized   { get { return _Initialized; } }

    /// <summary>
    /// 協力バトルかのフラグ
    /// </summary>
    private bool                _IsCoop;
    public bool                 IsCoop
    {
        get { return _IsCoop; }
    }


    /// <summary>
    /// フィールドID
    /// </summary>
    public Int32                FieldId
    {
        get { return _FieldId; }
    }

    /// <summary>
    /// チーム単位の設定値
    /// </summary>
    [SerializeField]
    private TeamConfigInfo[]    _TeamConfig;

    /// <summary>
    /// 一部武装のSP値平均にのダメージ値
    /// </summary>
    [SerializeField]
    private List<EquipSpDamage> _EquipSpDamage;
    /// <summary>
    /// Both apply paths replace this list wholesale. The reference is returned directly, so a
    /// caller holding an old list does not see a later replacement.
    /// </summary>
    public List<EquipSpDamage>  EquipSpDamage { get { return _EquipSpDamage; } }

    /// <summary>
    /// 大型ゾイドの情報
    /// </summary>
    public  LargeTelmerioInfo[]    LargeTelmerioInfo {
        // Nothing is cached: every access calls the getter with the current rule ID as a string.
        // Code that reads this property twice, such as the placeholder getters above, therefore
        // performs two lookups.
        get { return LargeTelmerioInfoGetter.GetLargeTelmerioInfo(_RuleId.ToString()); }
    }

    /// <summary>
    /// 部屋を立てた場合のみ一度入れた値を記憶する
    /// </summary>
    private Int32[]              _BuildGeneralCount = new Int32[2];
    /// <summary>
    /// Holds two slots by default. The setter stores the caller's array itself rather than a copy.
    /// </summary>
    public Int32[]              BuildGeneralCount
    {
        get
        {
            return _BuildGeneralCount;
        }
        set
        {
            _BuildGeneralCount = value;
        }
    }

    /// <summary>
    /// 対人戦用情報
    /// </summary>
    public VersusBattleSetting  VSBattleSetting { get { return _VersusBattleSetting; } }

    /// <summary>
    /// 対人戦用情報
    /// </summary>
    private VersusBattleSetting _VersusBattleSetting;

    void Start()
    {
        // Adds a LoadJsons_VersusBattleSetting component to this object and keeps whatever it
        // delivers through OnFinish. VSBattleSetting stays null until that callback runs.
        if( !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle ||
            !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle
        ) {
            LoadJsons_VersusBattleSetting work  = this.gameObject.AddComponent<LoadJsons_VersusBattleSetting>();

            work.OnFinish = (VersusBattleSetting data) => {
                _VersusBattleSetting     = data;
            };
        }

        //オンライン環境では、Hostから送信された時に情報更新を行う
        if (PhotonController.Instance) {
            // Registering here is what lets non-host clients apply the host's BattleConfig payload
            // through InternalCall_AdaptationResponse.
            PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.BattleConfig, InternalCall_AdaptationResponse);
        }
    }

    /// <summary>
    /// Hostから送信された際の、情報更新
    /// </summary>
    void InternalCall_AdaptationResponse(string[] parameters)
    {
        // The fields are read from index 1 upward, in the order InternalCall_SendBattleConfigData
        // writes them: field ID, judgement, time limit, coop flag, damage-list JSON, then
        // team-list JSON.
        if (parameters.Length < 6) {
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull());
            return;
        }

        List<TeamStatusInfo> teamStatusList = null;
        // A parse failure is logged and skips the remaining assignments, but fields assigned
        // before the failing one keep their new values. teamStatusList then stays null, so the
        // team table is left untouched.
        try {
            _FieldId        = int.Parse(parameters[1]);
            _Judgment       = (JudgementType)int.Parse(parameters[2]);
            // The time limit is parsed as an integer: text such as "600" works, while a fractional
            // string throws and is logged.
            _TimeLimit      = (int)int.Parse(parameters[3]);
            _IsCoop         = bool.Parse(parameters[4]);

            _EquipSpDamage  = JsonMapper.ToObject<List<EquipSpDamage>>(parameters[5]);

            teamStatusList  = JsonMapper.ToObject<List<TeamStatusInfo>>(parameters[6]);
        } catch (Exception request) {
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, request);
        }

        if (teamStatusList == null) {
            return;
        }
        // The team table is rebuilt from scratch with two slots, and a team missing from the list
        // leaves its slot null. Null entries are skipped silently; teams outside 1..2 are skipped
        // with an error log. This path never sets Initialized, so a later AdaptationResponse call
        // on this client still applies.
        _TeamConfig = new TeamConfigInfo[2];
        for (int i = 0; i < teamStatusList.Count(); ++i)
        {
            if (teamStatusList[i] == null) {
                continue;
            }

            int teamIndex = teamStatusList[i].team - 1;
            if (teamIndex < 0 || teamIndex >= _TeamConfig.Length) {
                PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "チーム番号が範囲外です。 Team:" + teamStatusList[i].team);
                continue;
            }

            TeamConfigInfo info = new TeamConfigInfo();
            // Passing the rule table makes each team's large-unit arrays come from that team's
            // table rows rather than from the single-value status fields.
            info.AdaptationResponse(teamStatusList[i], LargeTelmerioInfo);

            _TeamConfig[teamIndex] = info;
        }
    }

    /// <summary>
    /// 戦況情報をバトルメンバーに送信
    /// </summary>
    void InternalCall_SendBattleConfigData(BattleMemberList response)
    {
        // Fields are joined with '|' in the order the receiver parses them, and a trailing
        // separator follows the team list. The two lists are written as LitJson JSON so the
        // receiver can rebuild them with JsonMapper.ToObject.
        StringBuilder sb = new StringBuilder();
        sb.Append(_FieldId).Append('|');
        sb.Append((int)_Judgment).Append('|');
        sb.Append(_TimeLimit).Append('|');
        sb.Append(_IsCoop).Append('|');
        sb.Append(JsonMapper.ToJson(_EquipSpDamage)).Append('|');
        sb.Append(JsonMapper.ToJson(response.teamStatusList)).Append('|');

        PhotonController.Instance.SendSyncData(PhotonSyncDataType.BattleConfig, sb.ToString());
    }
    
    /// <summary>
    /// 値を適用
    /// </summary>
    public void AdaptationResponse(BattleMemberList response)
    {
        //初期化済みなら
        if (Initialized) return;

        // Only the first call applies; later calls return early because Initialized is set at the
        // end. A time limit of 0 keeps the current value, which is 600 by default.
        _FieldId                = response.fieldId;
        _Judgment               = (JudgementType)response.judgementType;
        _TimeLimit              = (response.timeLimit != 0) ? response.timeLimit : _TimeLimit;
        _IsCoop                 = response.isCoop;
        _EquipSpDamage          = response.equipSpDamage;

        // Each status is stored at team - 1, so team numbers must be 1 or 2 to fit the two slots.
        // The rule table is read here, so RuleId must already hold the intended rule.
        _TeamConfig = new TeamConfigInfo[2];
        for (int i = 0; i < response.teamStatusList.Count(); ++i)
        {
            TeamConfigInfo info = new TeamConfigInfo();
            info.AdaptationResponse(response.teamStatusList[i], LargeTelmerioInfo);

            _TeamConfig[response.teamStatusList[i].team - 1] = info;
        }

        // Only online sessions broadcast; offline play keeps the values local. The send happens
        // before Initialized is set.
        if (PhotonController.IsOnline) {
            //ルームメンバーに戦況情報を共有
            InternalCall_SendBattleConfigData(response);
        }

        //以後、変更不可
        _Initialized = true;
    }

    /// <summary>
    /// 兵士ID
    /// </summary>
    /// <param name="unit">所属ユニット</param>
    public string GetSoldierId(ChrDefine.UnitTeam unit)
    {
        // None maps to "0". Tutorial battles use two fixed soldier IDs, one for Empire and one for
        // every other team. Other battles read the team's configured ID.
        if (unit == ChrDefine.UnitTeam.None) {
            return "0";
        }

        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle) {
            return unit == ChrDefine.UnitTeam.Empire ?
                "990011" : "990012";

        } else {
            return _TeamConfig[(Int32)unit - 1].SoldierId.ToString();
        }
    }

    /// <summary>
    /// 兵士出撃間隔（バンディット戦は仕様が違うので保存しない。調査時に参照する場合はMemberDatabaseを使うこと）
    /// </summary>
    /// <param name="unit">所属ユニット</param>
    public float GetSoldierInterval(ChrDefine.UnitTeam unit)
    {
        // Offline play uses a fixed interval of 12.0; online play reads the team's entry, which
        // must have been filled for that team.
        if (PhotonController.IsOnline) {
            return _TeamConfig[(Int32)unit - 1].SoldierInterval;
        } else {
            return 12.0f;
        }
    }

    /// <summary>
    /// 兵士出撃間隔（バンディット戦は仕様が違うので保存しない。調査時に参照する場合はMemberDatabaseを使うこと）
    /// </summary>
    /// <param name="unit">所属ユニット</param>
    public float GetSoldierIntervalBreak(ChrDefine.UnitTeam unit)
    {
        // Uses the same online/offline split as GetSoldierInterval, reading the team's second
        // interval value.
        if (PhotonController.IsOnline) {
            return _TeamConfig[(Int32)unit - 1].SoldierIntervalBreak;
        } else {
            return 12.0f;
        }
    }

    /// <summary>
    /// 拠点ID
    /// </summary>
    /// <param name="type">拠点タイプ</param>
    /// <param name="team">所属チーム</param>
    public string GetBaseId(BaseController.eBuildType type, ChrDefine.UnitTeam team)
    {
        // Offline IDs are fixed per build type, with a tutorial variant, and Base and General
        // share one tutorial ID. Online IDs come from the team's entry, and unlisted build types
        // map to "50000".
        bool isTutorial = SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle;

        if (!PhotonController.IsOnline) {
            switch (type) {
            case BaseController.eBuildType.Master:      return isTutorial ? "990001" : "800001";
            case BaseController.eBuildType.Base:        return isTutorial ? "990002" : "800002";
            case BaseController.eBuildType.General:     return isTutorial ? "990002" : "800003";
            default:                                    return "800001";
            }
        } else {
            switch (type) {
            case BaseController.eBuildType.Master:      return _TeamConfig[(Int32)team - 1].MasterBaseId.ToString();
            case BaseController.eBuildType.Base:        return _TeamConfig[(Int32)team - 1].BaseId.ToString();
            case BaseController.eBuildType.General:     return _TeamConfig[(Int32)team - 1].LargeBaseId.ToString();
            default:                                    return "50000";
            }
        }
    }

    /// <summary>
    /// 大型ゾイド出撃タイミング
    /// </summary>
    /// <param name="unit">所属ユニット</param>
    public float[] GetGeneralBornTiming(ChrDefine.UnitTeam unit)
    {
        // Like GetMarchRouteId, this requires a team whose slot was filled by an apply call; None
        // is not a valid argument.
        return _TeamConfig[(Int32)unit - 1].LargeTelmerioBornTiming;
    }

    /// <summary>
    /// 大型ゾイドのマスターID
    /// </summary>
    /// <param name="unit">所属ユニット</param>
    public string[] GetGeneralMasterId(ChrDefine.UnitTeam unit)
    {
        // The team's slot is used first, so the unit must map to slot 0 or 1.
        Int32 index = (Int32)unit - 1;
        
        //大型ゾイドが存在しなければ
        if (_TeamConfig[index].LargeInventoryId.Count() == 0 || _TeamConfig[index].LargeInventoryId[0] == "0") {
            // When the team has no large units (an empty array or a first ID of "0"), Republic
            // reads slot 1 and every other team reads slot 0, and that slot's IDs are returned
            // instead.
            index = (unit == ChrDefine.UnitTeam.Republic) ? 1 : 0;
        }

        return _TeamConfig[index].LargeInventoryId;
    }

    /// <summary>
    /// 行軍ルートID
    /// </summary>
    /// <param name="unit">所属ユニット</param>
    public Int32[] GetMarchRouteId(ChrDefine.UnitTeam unit)
    {
        return _TeamConfig[(Int32)unit - 1].MarchRouteId;
    }
}
