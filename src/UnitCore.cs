/*
 * Runs the per-frame behaviour of one soldier unit that belongs to a CharacterUnit owner
 * (mUnitOwner, assigned in SetUp). UpdateMain first searches for a hostile player, then chooses an
 * attack target, checks how far the unit has strayed, moves, turns and attacks, in that order.
 * Each step reads the owner's unit state and the unit's own flags: ADJUST for walking to a
 * formation point, SIEGE for walking to the siege entry point, CHASE for pursuing a player and
 * RESTRAINT for walking back home. Target, damage and death changes are sent over Photon only by
 * the instance for which IsNetCommunicateSelfPlayer holds, and other instances apply them through
 * ReceiveSyncData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class UnitCore : CharacterCore
{
    #region Variables

    public string mMstId; // 使用するユニットのＩＤ
    public int mNumber; // 編成内の何番目に位置するか

    /// <summary>
    /// Cache behind the Transform property, filled on the first read of that property.
    /// </summary>
    private Transform mTransform;

    // 見つけた敵
    [SerializeField]
    protected PlayerCore mTargetPlayer;

    /// <summary>
    /// Used as a stack: IndicationMove appends, AdjustPos reads the last entry and AdjustMove
    /// removes it on arrival, so the newest point is visited first and AdjustPos is Vector3.zero
    /// once the list is empty.
    /// </summary>
    [SerializeField]
    private List<Vector3> mAdjustPositions = new List<Vector3>();

    // 攻城戦で突入位置になったポイント
    [SerializeField]
    private Vector3 mSiegePosition;

    //! シャドウ用パーティクル
    private ParticleController _ShadowEffect = null;
    //! ユニットの攻撃待機フラグ
    private bool _IsAttackWait = false; 
    #endregion

    #region Properties

    // 自分がどのタイプのキャラクターか
    public override CharacterType CharType { get { return CharacterType.Soldier; } }

    // 名前
    public string MstId { get { return mMstId; } set { mMstId = value; } }

    // 番号
    public int Number { get { return mNumber; } set { mNumber = value; } }

    // 座標
    public Transform Transform
    {
        // Lazily caches this.transform on first access, so later reads skip the component lookup.
        get
        {
            if(mTransform != null)
            {
                return mTransform;
            }
            mTransform = this.transform;
            return mTransform;
        }
        private set
        {
            mTransform = value;
        }
    }

    // プレイヤーをターゲットにしている場合のプレイヤーデータ
    public virtual PlayerCore TargetPlayer
    {
        get { return mTargetPlayer; }
        // Assigning a player starts a chase: restraint is cleared, CHASE is set and the owner is
        // switched to the CHASE state. Assigning null ends it and sends the unit home through
        // IndicationFeedBack.
        protected set
        {
            if (value != null)
            {
                mTargetPlayer = value;
                if (CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT))
                {
                    ClrChrFlag(ChrDefine.CHAR_BIT_RESTRAINT);
                }
                SetChrFlag(ChrDefine.CHAR_BIT_CHASE);

                mUnitOwner.SetUnitState(CharacterUnit.eUNITSTATE.CHASE, false);
            }
            else
            {
                // Clearing an already empty target returns here, so no SetTarget message is sent.
                // This also ends the nested call made when IndicationFeedBack sets TargetPlayer to
                // null again after mTargetPlayer is already cleared.
                if (mTargetPlayer == null) return;

                // 攻撃ターゲットになってるかチェック
                if (AttackTarget != null && AttackTarget.UniqueID == mTargetPlayer.UniqueID)
                {
                    AttackTarget = null;
                }

                mTargetPlayer = null;

                if (CheckChrFlag(ChrDefine.CHAR_BIT_CHASE))
                {
                    IndicationFeedBack();
                }
            }

            // Both assignment and clearing are broadcast. SendPhotonSyncData returns at once when
            // offline or on a non-owning instance, so setting this from ReceiveSyncData does not
            // echo back.
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.SetTarget, mTargetPlayer);
        }
    }

    // 調整位置
    public Vector3 AdjustPos { get { if (mAdjustPositions.Count <= 0) return Vector3.zero; return mAdjustPositions[mAdjustPositions.Count - 1]; } }

    // 攻城戦開始地点
    public Vector3 SiegePos { get { return mSiegePosition; } set { mSiegePosition = value; } }

    // 元の位置
    public Vector3 ReturnPos { get { return mUnitOwner.transform.position + UnitController.Instance.GetUnitTopPosition(OwnTeam, Number); } }

    #endregion

    #region MonoBehaviour Function

    #endregion

    #region Main Function

    protected override void UpdateMain()
    {
        // The order matters: UpdateTarget reads the TargetPlayer chosen here, UpdateRotate and
        // UpdateAttack read the AttackTarget chosen by UpdateTarget, and UpdateAttack sets
        // _IsAttackWait, which UpdateMove reads on the next frame.
        SearchHostilePlayer();

        UpdateTarget();

        CheckUnitRange();

        // UpdateMove returns true when the unit should be running. RUN is started only when it is
        // not already the current motion, so it is not restarted every frame.
        if (UpdateMove())
        {
            if( Motion.PlayMotionTag != MotionTag.RUN)
            {
                Motion.PlayMotion(MotionTag.RUN, false);                
            }
        }
        else
        {
            // BOW対策で止める場合の動作追加
            if( Motion.PlayMotionTag == MotionTag.RUN)
            {
                // Stops the run animation on any frame without movement, including frames held by
                // _IsAttackWait.
                Motion.StopMotion(MotionTag.RUN, false);
            }            
        }

        UpdateRotate();

        UpdateAttack();

        base.UpdateMain();
    }

    // 状態に応じたゾイド検索
    protected virtual void SearchHostilePlayer()
    {
        // Only the owning instance picks or drops targets here, and other clients receive the
        // result through the SetTarget sync.
        if (!IsNetCommunicateSelfPlayer()) return;

        float searchRange = SearchRadTelmerio;

        // Any state other than CHASE drops the player target, and through the setter this sends
        // the unit home if it was chasing.
        if (GetUnitState() != CharacterUnit.eUNITSTATE.CHASE && TargetPlayer != null)
        {
            TargetPlayer = null;
        }

        // ターゲットしているゾイドが効果範囲から出て行っていたら 
        if (TargetPlayer != null)
        {
            // Disturbance shrinks the range. For example, SearchRadTelmerio 10 with disturbance 0.3
            // gives 7.
            searchRange *= ( 1.0f - TargetPlayer.SearchTelmerioDisturbance );
            // Players flagged UNIT_1_NONE are dropped, and the same flag excludes them from the
            // search below.
            if (TargetPlayer.CheckChrFlag(ChrDefine.UNIT_1_NONE))
            {
                TargetPlayer = null;
            }
            else if (!FindRangeInTargetController.IsTargetInRange(Transform.position, TargetPlayer, searchRange))
            {
                TargetPlayer = null;
            }
        }

        // 移動、ゾイド待機中によるゾイド検索
        switch (GetUnitState())
        {
            // In these states no new player is searched for; only the drop checks above apply.
            case CharacterUnit.eUNITSTATE.START:
            case CharacterUnit.eUNITSTATE.FORM:
            case CharacterUnit.eUNITSTATE.SIEGE:
            case CharacterUnit.eUNITSTATE.BATTLE:
                break;

            default:
                // A unit that already has a target, or is chasing or walking home, does not look
                // for another one.
                if (TargetPlayer != null) return;
                if (CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT | ChrDefine.CHAR_BIT_CHASE)) return;

                // The filter returns true to reject a candidate: flagged UNIT_1_NONE, line of
                // sight blocked by the field layer, or out of range once that candidate's own
                // disturbance is applied.
                System.Func<PlayerCore, bool> onPreAddFunc = (player) =>
                {
                    // リストに追加する前のチェック
                    if (player.CheckChrFlag(ChrDefine.UNIT_1_NONE)) return true;
                    if (Physics.Linecast(Transform.position, player.transform.position, 1 << Define._layer_Field)) return true;
                    if (!FindRangeInTargetController.IsTargetInRange(Transform.position, player, SearchRadTelmerio * (1.0f - player.SearchTelmerioDisturbance))) return true;
                    return false;
                };

                // Position and Range are set on FindRangeInTargetController right before the
                // search. In this branch TargetPlayer is null, so searchRange is still the full
                // SearchRadTelmerio.
                FindRangeInTargetController.Position = Transform.position;
                FindRangeInTargetController.Range = searchRange;

                PlayerCore mate = null;
                // Searches only the owner's hostile team. The nearest player that passes the
                // filter becomes TargetPlayer, and the setter starts the chase.
                if (FindRangeInTargetController.FindNearestTargetInRange<PlayerCore>(ref mate, ObjectPlayer.Instance.GetPlayerList(mUnitOwner.HostileTeam), onPreAddFunc, null))
                {
                    TargetPlayer = mate;
                }
                
                break;
        }
    }

    // ターゲット更新
    protected virtual void UpdateTarget()
    {
        // AttackTarget is rebuilt from scratch every frame, so each early return below leaves the
        // unit with no attack target.
        AttackTarget = null;

        if (CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT)) return;
        
        switch (GetUnitState())
        {
            case CharacterUnit.eUNITSTATE.NONE:
            case CharacterUnit.eUNITSTATE.START:
            case CharacterUnit.eUNITSTATE.FINISH:
                return;

            case CharacterUnit.eUNITSTATE.SIEGE:
                       
                // While the SIEGE flag is still set the unit is walking to its entry point and
                // does not attack. After arrival it attacks the owner's TargetBase.
                if (CheckChrFlag(ChrDefine.CHAR_BIT_SIEGE)) return;
                
                AttackTarget = mUnitOwner.TargetBase;
                break;
                              
            case CharacterUnit.eUNITSTATE.BATTLE:

                // 隊列を組んだらチェックを外す
                if (CheckChrFlag(ChrDefine.CHAR_BIT_ADJUST))
                {
                    AttackTarget = null;
                    return;
                }

                // 攻撃対象動的変更処理
                if (mUnitOwner.TargetUnit != null)
                {
                    List<UnitCore> targetUnits = mUnitOwner.TargetUnit.GetUnitArray();

                    // A null unit array returns with no target, which also skips the player
                    // fallback below.
                    if (targetUnits == null) return;

                    // Pairs soldiers across the two formations: Number 1 faces enemy slot 2,
                    // Number 2 faces slot 1, and any other number faces slot 0. For example, if
                    // Number is 2 and the enemy array holds one unit, Count 1 <= 1, so the enemy
                    // LeaderChar is used instead.
                    int number = (Number == 1) ? 2 : (Number == 2) ? 1 : 0;

                    if (targetUnits.Count <= number || targetUnits[number] == null)
                    {
                        AttackTarget = mUnitOwner.TargetUnit.LeaderChar;
                    }
                    else
                    {
                        AttackTarget = targetUnits[number];
                    }
                }

                // 自分が戦っているユニットが見つからない場合 プレイヤーがターゲットなら攻撃
                if (AttackTarget == null && TargetPlayer != null)
                {
                    // With no enemy unit to fight, the chased player becomes the attack target.
                    AttackTarget = TargetPlayer;
                    break;
                }

                // ターゲットが無敵ならクリア
                if (AttackTarget != null && AttackTarget.CharType == CharacterType.Telmerio && AttackTarget.CheckChrFlag(ChrDefine.UNIT_1_NONE))
                {
                    AttackTarget = null;
                }
                break;
                
            case CharacterUnit.eUNITSTATE.CHASE:

                // While chasing, the attack target is the chased player.
                if (CheckChrFlag(ChrDefine.CHAR_BIT_CHASE))
                {
                    AttackTarget = TargetPlayer;
                    return;
                }

                break;
        }
    }

    // 所定の場所から離れているかチェック
    protected virtual void CheckUnitRange()
    {
        // 所定のステータスから離脱していたらリタイアさせる
        if (CheckChrFlag(ChrDefine.CHAR_BIT_CHASE))
        {
            // This is the chase leash. Once the unit is farther than SearchRadTelmerio from
            // ReturnPos, it gives up and walks back.
            if (!FindRangeInTargetController.IsInRange(ReturnPos, Transform.position, SearchRadTelmerio))
            {
                // The leash is measured from ReturnPos, which moves with the owner, not from where
                // the chase began.
                IndicationFeedBack();
            }
        }

        // リタイアした場合
        if (CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT))
        {            
            // Within 0.1 of home the unit snaps onto ReturnPos, faces forward and clears
            // RESTRAINT, which ends the return walk.
            if (FindRangeInTargetController.IsInRange(Transform.position, ReturnPos, 0.1f))
            {
                Transform.position = ReturnPos;
                Transform.localEulerAngles = Vector3.zero;
                ClrChrFlag(ChrDefine.CHAR_BIT_RESTRAINT);
            }
        }
    }

    // 回転方向制御
    protected virtual void UpdateRotate()
    {
        // Units flagged as sieging or unable to move keep their current facing.
        if (CheckChrFlag(ChrDefine.UNIT_1_SIEGE | ChrDefine.MODEL_1_NON_MOVE)) return;
        
        // Facing priority: formation point, then siege point, then attack target, then chased
        // player, then home, and otherwise straight ahead.
        if (CheckChrFlag(ChrDefine.CHAR_BIT_ADJUST))
        {
            Transform.LookAt(AdjustPos);
        }
        else if (CheckChrFlag(ChrDefine.CHAR_BIT_SIEGE))
        {
            Transform.LookAt(SiegePos);
        }
        else if (AttackTarget != null)
        {
            Transform.LookAt(AttackTarget.transform.position);
        }
        else if(TargetPlayer)
        {
            Transform.LookAt(TargetPlayer.transform.position);
        }
        else if (CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT))
        {
            Transform.LookAt(ReturnPos);
        }
        else
        {
            // 何もないとこ向くとか微妙なので正面向かせる
            Transform.localEulerAngles = Vector3.zero;
        }
    }

    //! 移動状態更新
    protected virtual bool UpdateMove()
    {
        if (CheckChrFlag(ChrDefine.UNIT_1_SIEGE | ChrDefine.MODEL_1_NON_MOVE))
            return false;

        if (_IsAttackWait) // 駆け寄った際に滑っているような移動になるので
            return false; // 攻撃のタイミングで止まるように条件追加

        // GS用ビット判定
        switch (GetUnitState())
        {
            case CharacterUnit.eUNITSTATE.NONE:
                break;

            case CharacterUnit.eUNITSTATE.START:
            case CharacterUnit.eUNITSTATE.FORM:
                if (!CheckChrFlag(ChrDefine.CHAR_BIT_ADJUST))
                    return false;
                break;

            case CharacterUnit.eUNITSTATE.FINISH:
            case CharacterUnit.eUNITSTATE.WAIT:
                return false;

            case CharacterUnit.eUNITSTATE.BATTLE:
                if (!CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT | ChrDefine.CHAR_BIT_CHASE))
                    return false;
                break;

            case CharacterUnit.eUNITSTATE.SIEGE:
                if (!CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT | ChrDefine.CHAR_BIT_SIEGE))
                    return false;
                break;

            case CharacterUnit.eUNITSTATE.CHASE:
                if (!CheckChrFlag(ChrDefine.CHAR_BIT_ADJUST | ChrDefine.CHAR_BIT_RESTRAINT | ChrDefine.CHAR_BIT_CHASE))
                    return false;
                break;
        }

        // ユニットアニメーション判定
        if (Motion.PlayMotionTag != MotionTag.RUN)
            return true;

        // Movement priority is returning home, then formation adjust, then siege, then chase. A
        // state of MOVE returns true without any position change made here.
        if (CheckChrFlag(ChrDefine.CHAR_BIT_RESTRAINT))
        {
            // リタイアルート1
            float calMove = Speed * TimeController.Instance.GetBattleDeltaTime();
            Transform.position = Vector3.MoveTowards(Transform.position, ReturnPos, calMove);
            return true;
        }

        if (CheckChrFlag(ChrDefine.CHAR_BIT_ADJUST))
        {
            // 陣形変更移動処理
            AdjustMove();
            return true;
        }

        if (CheckChrFlag(ChrDefine.CHAR_BIT_SIEGE))
        {
            // 攻城戦移動処理
            SiegeMove();
            return true;
        }

        if (CheckChrFlag(ChrDefine.CHAR_BIT_CHASE))
        {
            // ゾイド追跡処理
            ChaseMove();
            return true;
        }

        if (GetUnitState() == CharacterUnit.eUNITSTATE.MOVE)
            return true;

        return false;
    }

    // 行動修正を行う（スライド移動を抜いて）
    protected virtual void AdjustMove()
    {
        // Each arrival pops one point, so several queued points are walked through one per
        // arrival, from the newest back to the oldest.
        float calMove = Speed * TimeController.Instance.GetBattleDeltaTime();
        Transform.position = Vector3.MoveTowards(Transform.position, AdjustPos, calMove);

        // 到着したかチェック
        if (FindRangeInTargetController.IsInRange(Transform.position, AdjustPos, 0.1f))
        {
            Transform.position = AdjustPos;
            Transform.localEulerAngles = Vector3.zero;

            mAdjustPositions.RemoveAt(mAdjustPositions.Count - 1);

            // 戻り始めた位置の格納場所が空になっていたら戻り判定クリア
            if (mAdjustPositions.Count <= 0)
            {
                // ADJUST stays set until every queued point has been reached.
                ClrChrFlag(ChrDefine.CHAR_BIT_ADJUST);                
            }
        }
    }

    // 攻城戦移動処理
    protected virtual void SiegeMove()
    {
        float calMove = Speed * TimeController.Instance.GetBattleDeltaTime();
        // Uses the component transform directly; it is the same object that the cached Transform
        // property returns.
        transform.position = Vector3.MoveTowards(transform.position, SiegePos, calMove);

        // 到着したかチェック
        if (FindRangeInTargetController.IsTargetInRange(SiegePos, this, 0.1f))
        {
            transform.position = SiegePos;
            transform.localEulerAngles = Vector3.zero;

            ClrChrFlag(ChrDefine.CHAR_BIT_SIEGE);
        }
    }

    // ゾイド追跡処理
    protected virtual void ChaseMove()
    {
        if (Physics.Linecast(Transform.position, TargetPlayer.transform.position, 1 << Define._layer_Field))
        {
            // Only the owning instance drops a target whose line of sight is blocked. Other
            // instances just skip moving this frame and wait for the sync.
            if (IsNetCommunicateSelfPlayer())
            {
                TargetPlayer = null;
            }
            return;
        }

        if (TargetPlayer != null)
        {
            float calMove = Speed * TimeController.Instance.GetBattleDeltaTime();
            Transform.position = Vector3.MoveTowards(Transform.position, TargetPlayer.transform.position, calMove);
        }
    }

    // 攻撃更新
    protected virtual void UpdateAttack()
    {
        if (AttackTarget == null)
        {
            // With no target, the wait flag is cleared so that UpdateMove can move the unit again.
            _IsAttackWait = false;
            return;
        }
        if (!WeaponManager.HasInstance()) return;

        // These flags block attacking for this frame but leave _IsAttackWait unchanged.
        if (CheckChrFlag(ChrDefine.MODEL_1_NO_ATTACK | Define.CHR_BIT_ATTACK_COL | Define.CHR_FLAG_MOVE_STOP)) return;

        WeaponBase weapon = WeaponManager.Instance.GetValidityWeapon(this, AttackTarget);
        if (weapon == null)
        {
            _IsAttackWait = false;
            return;
        }
        // While the chosen weapon is reloading, the wait flag keeps its previous value, so a unit
        // that has already attacked stays still between shots.
        if (weapon.ReuseTime != 0f) return;

        // Stays true while a target and a usable weapon exist, which keeps UpdateMove returning
        // false and stops the unit from sliding into range.
        _IsAttackWait = true;
        CurrentWeapon = weapon;
        CurrentWeapon.Exec(AttackTarget);
    }

    // 武器の生成
    protected virtual void SetUpWeapon(string weaponIds)
    {
        // The ids are comma separated, and one weapon is created per id, in list order.
        string[] weapons = weaponIds.Split(',');
        WeaponStatus weaponStatus = null;

        for (int loop1 = 0; loop1 < weapons.Length; loop1++)
        {
            weaponStatus = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(weapons[loop1]);

            // キャラクター用攻撃力ボーナス設定
            int equipId = int.Parse(weaponStatus.index);

            if (SingletonByMonoBehaviour<BattleConfig>.HasInstance() &&
                SingletonByMonoBehaviour<BattleConfig>.Instance.EquipSpDamage != null)
            {
                // CharaRate takes the parameters of the first EquipSpDamage entry whose equipId
                // matches, and the type's default when there is none.
                weaponStatus.CharaRate = SingletonByMonoBehaviour<BattleConfig>.Instance.EquipSpDamage
                    .Where(e => e.equipId == equipId).Select(e => e.parameters).FirstOrDefault();            
            }

            CreateWeapon(weaponStatus, 1);
        }
    }

    protected void CreateShadowEffect()
    {
        // At most one shadow effect is held. A new one is created only after DestroyShadowEffect
        // has released the previous one.
        if (_ShadowEffect != null) return;
        // The effect name is built from the first four characters of Name.
        _ShadowEffect = ParticleManager.View(this.gameObject,StringExtension.Replacement("EHC_Shadow_{0}", Name.Remove(4)));
    }

    protected void DestroyShadowEffect()
    {
        if (_ShadowEffect == null) return;

        _ShadowEffect.StopImmediate();
        _ShadowEffect = null;
    }

    // ダウンチェック
    protected override void CheckDown(int damage)
    {
        // Damage accumulates in DownResistance, and this method does not reset it. For example,
        // with a maximum of 100, hits of 60 and then 50 reach 110 and trigger OnDown.
        DownResistance += damage;
        if (DownResistance >= MaxDownResistance)
        {
            OnDown(ChrDefine.DOWN_DURATION_TIME);
        }
    }

    #endregion

    #region Photon Sync Function

    //! 通信に使用する同期処理
    public override void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args)
    {
        // Messages go out only when online and only from the owning instance.
        if (!PhotonController.IsOnline) return;
        if (!IsNetCommunicateSelfPlayer()) return;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        // The payload is pipe-delimited and starts with the numeric type. A cleared target
        // therefore gives type|UniqueID|None, and a set target gives
        // type|UniqueID|CharType|targetId.
        builder.Append((int)_type).Append("|");

        switch (_type)
        {
            case PhotonSyncObject.SyncDataType.Damage:
                builder.Append(UniqueID).Append("|");
                builder.Append(args[0]).Append("|"); // Priority
                builder.Append(args[1]).Append("|"); // Damage
                builder.Append(args[2]).Append("|"); // HitFlag
                break;

            case PhotonSyncObject.SyncDataType.Death:
                builder.Append(UniqueID).Append("|");
                if (LastAttacker != null)
                    builder.Append(LastAttacker.UniqueID);
                break;

            // ユニットのみ(主に兵士)
            case PhotonSyncObject.SyncDataType.SetTarget:
                // 今はゾイドのみ対応
                builder.Append(UniqueID).Append("|");
                // When the setter passes a null PlayerCore, args holds one null element, so this
                // branch writes CharacterType.None.
                CharacterCore target = args[0] as CharacterCore;
                if (target == null)
                {
                    builder.Append(CharacterType.None);
                }
                else
                {
                    builder.Append(target.CharType).Append("|");
                    builder.Append(target.UniqueID);
                }
                break;

            // Types not handled here are not sent.
            default:
                return;
        }

        PhotonController.Instance.SendSyncData(PhotonSyncDataType.UnitSync, builder.ToString());
    }

    //! 通信データの受け取り
    public override void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, string[] parametar)
    {
        switch (_type)
        {
            case PhotonSyncObject.SyncDataType.Damage:
                SyncDamage(parametar);
                break;

            case PhotonSyncObject.SyncDataType.Death:
                // The attacker is reset first, so a message without an attacker id leaves
                // LastAttacker null.
                LastAttacker = null;
                if (parametar.Length >= 4 && !string.IsNullOrEmpty(parametar[3]) && ObjectPlayer.HasInstance())
                {
                    uint attacker = uint.Parse(parametar[3]);
                    LastAttacker = ObjectPlayer.Instance.GetPlayerCore(attacker);
                }
                HitPoint = 0; // 死んだ時は HP 0

                // 受け身が可能かチェック
                if (!CheckChrFlag(ChrDefine.UNIT_1_KNOCK))
                {
                    Motion.PlayMotion(MotionTag.DEATH, true);
                    StartCoroutine(DeathCoroutine(true));
                }
                else
                {
                    ClrChrFlag(ChrDefine.UNIT_1_KNOCK);
                    SetChrFlag(ChrDefine.MODEL_1_NON_MOVE);
                    StartCoroutine(DeathCoroutine(false));
                }
                break;

            case PhotonSyncObject.SyncDataType.SetTarget:
                {                    
                    // 並び順(Telmerio, Unit, Target)
                    CharacterType targetType = MyRefretion.parseEnum<CharacterType>(parametar[3]);
                    switch (targetType)
                    {
                        case CharacterType.Telmerio:
                            // Going through the setter applies the same chase flags and owner
                            // state change here as on the sender.
                            TargetPlayer = ObjectPlayer.Instance.GetPlayerCore(parametar[4]);
                            break;

                        case CharacterType.Soldier:
                        case CharacterType.General:
                        case CharacterType.Turret:
                            AttackTarget = UnitController.Instance.GetUnitCore(uint.Parse(parametar[4]));
                            break;

                        // A Base target needs no change on this side.
                        case CharacterType.Base:
                            break;

                        case CharacterType.None:
                            TargetPlayer = null;
                            break;
                    }
                }
                break;
        }
    }

    //! 移動処理の同期
    public virtual void SyncPosition(string[] _dataArray)
    {
        // Reads entries 1 to 3 as x, z and yaw. For example, entries of 3.5, -2 and 90 put the
        // unit at (3.5, 0, -2) facing 90 degrees; y is always set to 0, and pitch and roll are
        // kept.
        if (_dataArray.Length < 4) return;
        int index = 1;

        Vector3 sec = Vector3.zero;
        sec.x = float.Parse(_dataArray[index++]);
        sec.z = float.Parse(_dataArray[index++]);
        transform.position = sec;

        sec = Vector3.zero;
        sec.y = float.Parse(_dataArray[index++]);
        Vector3 angle = transform.eulerAngles;
        angle.y = sec.y;
        transform.eulerAngles = angle;
    }

    //! ダメージ処理を行います。
    public void SyncDamage(string[] _dataArray)
    {
        // Priority, damage and hit flag sit at entries 3, 4 and 5, so fewer than six entries are
        // rejected.
        if (_dataArray.Length < 6)
        {
            Debug.LogError("SyncData Erorr OnDamage. {0}", _dataArray);
            return;
        }

        int priority = int.Parse(_dataArray[3]);
        int damage = int.Parse(_dataArray[4]);
        // Only the value 1 counts as a hit.
        bool hitFlag = int.Parse(_dataArray[5]) == 1;

        OnDamage(priority, damage, hitFlag, true);
    }
    #endregion
    
    #region Other Function

    // 無効化
    protected override void OnDisable()
    {
        // Releases the shadow particle, so the next CreateShadowEffect call creates a fresh one.
        DestroyShadowEffect();
        base.OnDisable();
    }

    // キャラクターのセットアップ
    public virtual void SetUp(CharacterUnit unit, ChrDefine.UnitTeam team)
    {
        // Initialize runs before the owner and team are assigned. Members that read mUnitOwner
        // need SetUp to have been called first.
        Initialize();

        mUnitOwner = unit;
        OwnTeam = team;
    }

    // パラメータの設定
    public override void ParameterSetting(MstMonster mstData)
    {
        // AttackSetting is keyed by the first four characters of model_id and is set before the
        // base setup runs.
        AttackSetting = ILoadJsonUserDefault<AttackSetting>.GetInstance().Get(mstData.model_id.Substring(0, 4));

        base.ParameterSetting(mstData);

        // ウェポンの生成
        SetUpWeapon(mstData.main_equip_id);

        CreateShadowEffect();

        // Weapons and the shadow effect are created before the tolerances are added.
        AddTolerance(mstData);        
    }

    // キャラクター設定からの初期化
    public override void ParameterSetting(CharacterSetting setting)
    {
        AttackSetting = ILoadJsonUserDefault<AttackSetting>.GetInstance().Get(setting.model_id.Substring(0, 4));

        base.ParameterSetting(setting);

        // ウェポンの生成
        SetUpWeapon(setting.main_equip_id);

        CreateShadowEffect();

        AddTolerance(setting);        
    }

    // 索敵を元に戻す
    public void IndicationFeedBack()
    {
        // チェイスフラグがたってなければ何もしない
        if (!CheckChrFlag(ChrDefine.CHAR_BIT_CHASE)) return;

        // Swapping CHASE for RESTRAINT before clearing the target means the setter's nested
        // IndicationFeedBack check no longer sees CHASE, and the unit heads back to ReturnPos.
        ClrChrFlag(ChrDefine.CHAR_BIT_CHASE);
        SetChrFlag(ChrDefine.CHAR_BIT_RESTRAINT);
        AttackTarget = null;
        TargetPlayer = null;
    }

    // 移動指示
    public void IndicationMove(Vector3 position, bool forcing = false)
    {
        if(forcing)
        {
            // A forced point is queued without setting ADJUST and without any state or flag
            // checks.
            mAdjustPositions.Add(position);
            return;
        }

        // 攻城戦中は移動フラグをたてない
        if (GetUnitState() == CharacterUnit.eUNITSTATE.SIEGE) return;
        if (CheckChrFlag(ChrDefine.CHAR_BIT_ADJUST)) return;

        // ことごとく全員行動するので変な機会を虎視眈々と狙っていた場合チェイスビットをクリアして待たせる
        if (CheckChrFlag(ChrDefine.CHAR_BIT_CHASE | ChrDefine.CHAR_BIT_RESTRAINT))
        {
            // IndicationFeedBack does nothing unless CHASE is set. RESTRAINT is then cleared so
            // the unit heads to the new point instead of home.
            IndicationFeedBack();
            ClrChrFlag(ChrDefine.CHAR_BIT_RESTRAINT);
        }

        SetChrFlag(ChrDefine.CHAR_BIT_ADJUST);
        // The point is pushed onto the stack, so it becomes the next AdjustPos.
        mAdjustPositions.Add(position);
    }

    // 死亡指示
    public void IndicationDeath(bool sync = false)
    {
        // The death is sent only when asked to and only from the owning instance. Receivers run
        // the same handling in ReceiveSyncData.
        if (sync && IsNetCommunicateSelfPlayer())
        {
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.Death);
        }

        HitPoint = 0; // 死んだ時は HP 0

        // 受け身が可能かチェック
        if (!CheckChrFlag(ChrDefine.UNIT_1_KNOCK))
        {
            Motion.PlayMotion(MotionTag.DEATH, true);
            StartCoroutine(DeathCoroutine(true));
        }
        else
        {
            ClrChrFlag(ChrDefine.UNIT_1_KNOCK);
            SetChrFlag(ChrDefine.MODEL_1_NON_MOVE);
            StartCoroutine(DeathCoroutine(false));
        }
    }

    #endregion
}
