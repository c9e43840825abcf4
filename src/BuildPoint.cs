/*
 * Marks a spot where a team can build a base. SetParam reads its team, lane, link, build type and
 * medal reward from a comma-separated message, and Start registers it with BuildPointController
 * and adds a flat trigger box. While the point is unbuilt during the main battle, Update locks
 * onto the nearest eligible player from its team's list and tracks whether the local player stands
 * within 4 units, which decides whether ExecuteBuild sends a Photon sync. ExecuteBuild and
 * ExecuteBuildHost hand the build to BaseController and mark the point used, and DestroyBuildPoint
 * swaps the point for a destruction effect.
 */
using UnityEngine;

public class BuildPoint : MonoBehaviour
{
	/// <summary>
	/// The player Update has locked onto; CheckExecuteBuild compares against it.
	/// </summary>
	[SerializeField] private PlayerCore _CurrentPlayer;
	[SerializeField] private bool _AlreadyBuild = false;
    [SerializeField] private GameObject mDestroyBuildPoint;
    [SerializeField] private GameObject _MinimapIcon;
    public GameObject MinimapIcon { get { return _MinimapIcon; } }

    /// <summary>
    /// The local player while within mRadius; set only for players on this point's team.
    /// </summary>
    private CharacterCore mBuildChara = null;
    /// <summary>
    /// Cleared once the minimap icon has been removed, which ends the per-frame search.
    /// </summary>
    private bool _IsViewMinimapIcom = true;

    public ChrDefine.UnitTeam TeamTag { get; set; }
    public BaseController.eBuildType BuildType { get; set; }  //!< 拠点の種類

    public int LaneID { get; set; } //!< 拠点建造後にスポーンするキャラの引数用
    public int LinkID { get; set; } //!< 拠点に繋がっているリンクのインデックス
    public int MedalSupply { get; set; } //!< 勝利時、拠点登録時の報酬メダル
    /// <summary>
    /// Becomes false once a build starts; _AlreadyBuild stays set after a build.
    /// </summary>
    public bool CanBuild { get { return !_AlreadyBuild && !IsBuild; } }    //!< 建築が可能かどうか
    public bool IsBuild { get; set; } //!<　建築が行われているかどうか
    private float mRadius = 4.0f;


    #region === Public Method ===

    /// <summary>
    /// 拠点建築ポイント作成時のパラメータをセットする
    /// </summary>
    /// <param name="args"></param>
    public void SetParam(VALVORIASendMessageTelegram args)
    {
        // Format is team,lane,link,buildType with an optional medal count, e.g.
        // "Republic,2,5,Base,100". Fewer than four fields or non-numeric numbers throw, and
        // without a fifth field MedalSupply keeps its current value.
        string[] str = args.Parameter.ToString().Split(',');

        TeamTag = MyRefretion.parseEnum<ChrDefine.UnitTeam>(str[0]);
        LaneID = int.Parse(str[1]);
        LinkID = int.Parse(str[2]);
        BuildType = MyRefretion.parseEnum<BaseController.eBuildType>(str[3]);
        if (str.Length >= 5)
        {
            MedalSupply = int.Parse(str[4]);
        }
    }

    private void Initialize()
    {
        IsBuild = false;
        SystemBase<BuildPointController>.Instance.AddBuildPoint(this);

        var roundCollider = gameObject.AddComponent<BoxCollider>();
        // A flat 5×0.5×5 trigger; the build range check uses mRadius instead.
        roundCollider.size = new Vector3(5.0f, 0.5f, 5.0f); //サイズ大きくしすぎて区画外まで反応するように見えるのを修正
        roundCollider.isTrigger = true;                     //衝突しないように
    }

    /// <summary>
    /// 拠点建築
    /// </summary>
    /// <param name="_uniqueId">ユニークID</param>
    /// <param name="_laneid">レーンID</param>
    /// <param name="forcedBuild">建築に使用したポイントを限定しないかどうか</param>
    /// <param name="interval">拠点が建築終了したら生産開始するまでにかかるインターヴァル</param>
    public void ExecuteBuild(uint _uniqueId = 0, int _laneid = -999, bool forcedBuild = false, float interval = 12f)
    {
        // IsBuild being true already makes CanBuild false, so this returns only when IsBuild is
        // set.
        if (!CanBuild && IsBuild)
        {
            return;
        }

        var uniqueId = _uniqueId;
        // An id of 0 means none was given, so one is requested from BuildPointController.
        if (uniqueId == 0)
        {
            // マスタークライアントで処理する
            uniqueId = SystemBase<BuildPointController>.Instance.GetUnitUniqueID(this, TeamTag);
        }

        // -999 means keep the current LaneID.
        if (_laneid != -999)
            LaneID = _laneid;

        if (PhotonController.IsOnline)
        {
            // Online, the sync goes out only when the local builder belongs to this client or the
            // build is forced; uint.MaxValue is sent in place of a builder id when there is none.
            if ((null != mBuildChara && mBuildChara.IsNetCommunicateSelfPlayer()) || forcedBuild)
            {
                var index = SystemBase<BuildPointController>.Instance.GetBuildPointList(TeamTag).IndexOf(this);
                if (mBuildChara != null)
                {
                    BuildPointController.SendPhotonSyncData(
                        TeamTag, LaneID, index,
                        uniqueId, mBuildChara.UniqueID, BuildType);
                } else
                {
                    BuildPointController.SendPhotonSyncData(
                        TeamTag, LaneID, index,
                        uniqueId, uint.MaxValue, BuildType);
                }
            }
        }

        // IsBuild is set before BuildBase and _AlreadyBuild after it, so CanBuild is false from
        // here on.
        IsBuild = true;

        SystemBase<BaseController>.Instance.BuildBase(
            this, TeamTag, LaneID, BuildType, MedalSupply, uniqueId, interval);

        _AlreadyBuild = true;
    }

    /// <summary>
    /// ホスト専用の拠点建築処理
    /// </summary>
    public void ExecuteBuildHost()
    {
        if (!CanBuild && IsBuild)
        {
            return;
        }

        // マスタークライアントで処理する
        var uniqueId = SystemBase<BuildPointController>.Instance.GetUnitUniqueID(this, TeamTag);

        // Unlike ExecuteBuild, this always draws a fresh id, uses a 12-second interval, builds
        // before syncing, and names eBuildType.Base in the sync.
        IsBuild = true;

        SystemBase<BaseController>.Instance.BuildBase(this, TeamTag, LaneID, BuildType, MedalSupply, uniqueId, 12f);

        _AlreadyBuild = true;


        if (PhotonController.IsOnline)
        {
            var index = SystemBase<BuildPointController>.Instance.GetBuildPointList(TeamTag).IndexOf(this);
            BuildPointController.SendPhotonSyncData(
            TeamTag, LaneID, index,
            uniqueId, uint.MaxValue, BaseController.eBuildType.Base);
        }
    }

    #endregion=========================================================================================================
    #region === Private Method ===


    /// <summary>
    /// 処理すべき陣営なら
    /// </summary>
    /// <param name="_teamtag"></param>
    /// <returns></returns>
    private bool CheckSameTeam(ChrDefine.UnitTeam _teamtag)
    {
        return TeamTag == _teamtag;
    }

    /// <summary>
    /// ビルド範囲内に入っているなら
    /// </summary>
    /// <returns></returns>
    private bool CheckInSide(Vector3 _chrpos)
    {
        var length = Vector3.Distance(transform.position, _chrpos);

        return (length < mRadius);
    }

    /// <summary>
    /// 建築ポイントに入った時に
    /// 実行するか判定する
    /// </summary>
    /// <returns></returns>
    public bool CheckExecuteBuild(PlayerCore core)
    {
		if (null == _CurrentPlayer)
		{
			return false;
		}
		// True only for the player Update has locked onto.
		if(_CurrentPlayer.UniqueID == core.UniqueID)
		{
			return true;
		}
        return false;
    }
    #endregion

    #region === MonoBehaviour Event Handling Method ===
    private void Start()
    {
        Initialize();
    }

    private void Update()
    {
        // For General points the minimap child is searched each frame until found, then removed
        // once.
        if (_IsViewMinimapIcom)
        {
            if (BuildType == BaseController.eBuildType.General)
            {
                _MinimapIcon = GameObjectExtension.FindDeepest(gameObject, "minimap");
                if (_MinimapIcon != null && BuildType == BaseController.eBuildType.General)
                {
                    _MinimapIcon.RemoveSelfImmediate();
                    _IsViewMinimapIcom = false;
                }
            }
        }

        if (!BattleProcessController.IsBattleMain)
        {
            return;
        }

        if (IsBuild)
        {
            return;
        }

        // FindRangeInTargetController holds position and range as shared state, so they are set
        // right before each query.
        FindRangeInTargetController.Position = this.gameObject.transform.position;
        FindRangeInTargetController.Range = BattleDefine.BUILD_LOCK_RANGE;

        // ロックオンしているプレイヤー
        if (_CurrentPlayer == null)
        {
            // 敵プレイヤーの取得と、攻撃対象の存在
            PlayerCore[] target_player = ObjectPlayer.Instance.GetPlayerList(TeamTag);
            // The callback returns true to skip a candidate, so null, dead or inactive players are
            // never chosen.
            FindRangeInTargetController.FindNearestTargetInRange(
                ref _CurrentPlayer,
                target_player,
                (player) =>
                {
                    if (player == null)
                    {
                        return true;
                    }
                    if (player.IsDeath)
                    {
                        return true;
                    }
                    if (!player.gameObject.activeSelf)
                    {
                        return true;
                    }
                    return false;
                });
        }
        else if (_CurrentPlayer == null || _CurrentPlayer.IsDeath)
        {
            // A dead or out-of-range lock is dropped, and a new one is searched on the next frame.
            _CurrentPlayer = null;
        }
        else if (!FindRangeInTargetController.IsTargetInRange(_CurrentPlayer))
        {
            _CurrentPlayer = null;
        }

        // 操作対象プレイヤーがビルド建築可能なのかチェック
        PlayerCore play = ObjectPlayer.Instance.PlayableChar;
        if (play == null)
        {
            return;
        }
        if (!CheckSameTeam(play.OwnTeam))
        {
            return;
        }
        // The distance must be strictly under 4: a player at 3.9 becomes the builder, one at 4.0
        // does not.
        if (CheckInSide(play.transform.position))
        {
            mBuildChara = play;
        }
        else
        {
            mBuildChara = null;
        }
    }

    #endregion === MonoBehaviour Event Handling Method ===

    /// <summary>
    /// BuildPointポリゴンの破壊演出生成
    /// </summary>
    public void DestroyBuildPoint()
    {
        // The effect is created under the same parent and placed at this point, named after it
        // with _OnDestroy, and then the point hides itself.
        mDestroyBuildPoint = FactoryPrefab.Create(SystemBase<BaseController>.Instance.prefabDestroyBuildPoint, transform.parent, "Destroy", true);
        mDestroyBuildPoint.name = string.Format("{0}_{1}", name, "OnDestroy");
        mDestroyBuildPoint.transform.parent = transform.parent;
        mDestroyBuildPoint.transform.position = transform.position;
        gameObject.SetActive(false);
    }

}
