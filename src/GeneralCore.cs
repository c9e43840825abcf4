/*
 * Runs one general inside a CharacterUnit, the owning unit held in mUnitOwner. It picks targets
 * (SearchHostilePlayer, UpdateTarget), turns, fires weapons, and takes damage through OnDamage,
 * then CheckDown, then DamageCoroutine and finally a death coroutine. When online, only the
 * instance for which IsNetCommunicateSelfPlayer is true decides targets, attacks, damage and
 * death. That instance sends '|'-joined strings through SendPhotonSyncData, and other clients
 * apply them in ReceiveSyncData. On those clients, attacks without a target are parked in
 * _ReservationWeapon and fired once the motion is NONE or RUN. Shared state is mTargetPlayer,
 * AttackTarget, the character flags, mDamegaStateEffect and _ReservationWeapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GeneralCore : UnitCore {

    //! 回転しない状態
    private const uint ROTATE_DISABLE_FLAGS = 611846u;
    //! 攻撃しない状態
    private const uint ATTACK_DISABLE_FLAGS = 1074353670u;
    //! ダメージを受けない状態
    private const uint DAMAGE_DISABLE_FLAGS = 270540806u;

    //! ダメージ追加エフェクト
    private ParticleController mDamegaStateEffect = null;
    //! 羽
    private ParticleController mEffectBody = null;

    /// <summary>
    /// Fan effect created in ParameterSetting for models whose id starts with "DTSR"; it stays null
    /// for every other model, so callers must check it first, as the death coroutines do.
    /// </summary>
    public ParticleController EffectBody
    {
        get { return mEffectBody; }
    }

    /// <summary>
    /// Throttles position broadcasts in UpdateMain; created in Awake, so it is null until then.
    /// </summary>
    private IntervalController _PositionSyncInterval = null;

	/// <summary>
	/// Clears the owner and target before base.Awake runs, so base code never sees stale
	/// references.
	/// </summary>
	protected override void Awake() {
        mUnitOwner = null;
        AttackTarget = null;
        _PositionSyncInterval = new IntervalController();
        // With a 2.0 interval, UpdateTime is expected to fire roughly every two seconds, so the
        // position is broadcast about that often.
        _PositionSyncInterval.Interval = 2.0f;

        base.Awake();
	}

    public override CharacterType CharType
    {
        get { return CharacterType.General; }
    }

    /// <summary>
    /// Setting a player puts the owner into BATTLE and clears the return and chase flags. Setting
    /// null also drops AttackTarget if it pointed at the same player. Both paths end by
    /// broadcasting the new target.
    /// </summary>
    public override PlayerCore TargetPlayer
    {
        get { return base.TargetPlayer; }
        protected set {
            if(value != null) {
                mTargetPlayer = value;
                if(CheckChrFlag(Flags.ReturnFlag) == true) { ClrChrFlag(Flags.ReturnFlag); }
                ClrChrFlag(Flags.ChaseFlag);
                // mUnitOwner must already be set (by SetUp), or this throws.
                mUnitOwner.SetUnitState(CharacterUnit.eUNITSTATE.BATTLE, false);
            }
            else {
                // Clearing an already empty target returns before the broadcast, so repeated nulls
                // send nothing.
                if(mTargetPlayer == null) { return; }
                if(AttackTarget != null && AttackTarget.UniqueID == mTargetPlayer.UniqueID) {
                    AttackTarget = null;
                }
                mTargetPlayer = null;
            }
            // On a remote copy this call returns at once inside SendPhotonSyncData, so applying a
            // received SetTarget does not echo it back.
            SendPhotonSyncData( PhotonSyncObject.SyncDataType.SetTarget, mTargetPlayer );
        }
    }

    /// <summary>
    /// Recomputes AttackTarget from scratch each call from the owner's state; any early return
    /// leaves it null.
    /// </summary>
    protected override void UpdateTarget() {
        AttackTarget = null;

        // CheckChrFlag is given both flags combined; the return covers whatever that helper
        // reports for the combined mask.
        if(CheckChrFlag(Flags.ReturnFlag | Flags.BattleFlag) == true) { return; }
        if(GetUnitState() == CharacterUnit.eUNITSTATE.WAIT || GetUnitState() == CharacterUnit.eUNITSTATE.NONE || GetUnitState() == CharacterUnit.eUNITSTATE.FINISH) { return; }

        switch(GetUnitState())
        {
        case CharacterUnit.eUNITSTATE.SIEGE:
            // While SiegeFlag is set the target stays null; SiegeMove clears the flag, after which
            // the owner's TargetBase becomes the target.
            if(CheckChrFlag(Flags.SiegeFlag) == true) { break; }
            AttackTarget = mUnitOwner.TargetBase;
            break;
        case CharacterUnit.eUNITSTATE.BATTLE:
            if(CheckChrFlag(Flags.BattleFlag) == true) { AttackTarget = null; break; }

            if(mUnitOwner.TargetUnit != null) {
                List<UnitCore> units = mUnitOwner.TargetUnit.GetUnitArray();
                if(units == null) { break; }
                // Maps this general's Number to the opposing slot it faces: 1 gives index 2, 2
                // gives index 1, and any other value gives index 0.
                int number = (Number == 1 ? 2 : (Number == 2 ? 1 : 0));
                // If that slot is missing or empty, e.g. Number 1 against a unit with only two
                // members (Count 2, index 2 out of range), the enemy leader is attacked instead.
                if(units.Count <= number || units[number] == null) {
                    AttackTarget = mUnitOwner.TargetUnit.LeaderChar;
                }
                else {
                    AttackTarget = units[number];
                }
            }

            // A player target is used only when no enemy unit member was found.
            if(AttackTarget == null && TargetPlayer != null) {
                AttackTarget = TargetPlayer;
                break;
            }

            // A Telmerio that is currently attack-disabled is dropped even if it was chosen above.
            if(AttackTarget != null
               && AttackTarget.CharType == CharacterType.Telmerio
               && AttackTarget.CheckChrFlag(PlayerCore.ATTACK_DISABLE) == true) {
                AttackTarget = null;
            }

            break;
        case CharacterUnit.eUNITSTATE.CHASE:
            // While chasing, the target player becomes the attack target; with ChaseFlag clear the
            // target stays null.
            if(CheckChrFlag(Flags.ChaseFlag) == true) { AttackTarget = TargetPlayer; }
            break;
        }
    }

    /// <summary>
    /// Runs only on the instance that owns the network decisions. It first drops a current player
    /// target that is attack-disabled, behind, or out of range. It then searches for the nearest
    /// valid hostile player, but only in states other than WAIT, FORM, SIEGE and BATTLE, and only
    /// when no target is held.
    /// </summary>
    protected override void SearchHostilePlayer() {
        if(IsNetCommunicateSelfPlayer() == false) { return; }

        float telmerioRange = this.SearchRadTelmerio;
        if(TargetPlayer != null) {
            // The search radius shrinks by the target's disturbance: a radius of 20 with
            // SearchTelmerioDisturbance 0.25 gives 15.
            telmerioRange *= (1.0f - TargetPlayer.SearchTelmerioDisturbance);
            if(TargetPlayer.CheckChrFlag(PlayerCore.ATTACK_DISABLE) == true) { TargetPlayer = null; }
            else if(IsPlayerForward(TargetPlayer) == false) { TargetPlayer = null; }
            else if(FindRangeInTargetController.IsTargetInRange(this.Transform.position, TargetPlayer, telmerioRange) == false)
            { TargetPlayer = null; }
        }

        // Validation above still runs in these states; only the search for a new player is
        // skipped.
        if(GetUnitState() == CharacterUnit.eUNITSTATE.WAIT) { return; }
        if(GetUnitState() == CharacterUnit.eUNITSTATE.FORM) { return; }
        if(GetUnitState() == CharacterUnit.eUNITSTATE.SIEGE) { return; }
        if(GetUnitState() == CharacterUnit.eUNITSTATE.BATTLE) { return; }
        if(TargetPlayer != null) { return; }

        // Writes the shared position and range into the static FindRangeInTargetController before
        // the search call below.
        FindRangeInTargetController.Position = this.transform.position;
        FindRangeInTargetController.Range = telmerioRange;

        // Returns true for a candidate that is null, attack-disabled, outside its own
        // disturbance-reduced radius, or behind the owner. Each candidate is checked against the
        // base SearchRadTelmerio scaled by its own disturbance, not the current target's.
        System.Func<PlayerCore, bool> isTarget = (PlayerCore target) => {
            return (target == null
                || target.CheckChrFlag(PlayerCore.ATTACK_DISABLE) == true
                || FindRangeInTargetController.IsTargetInRange(this.Transform.position, target, this.SearchRadTelmerio * (1.0f - target.SearchTelmerioDisturbance)) == false
                || IsPlayerForward(target) == false);
        };

        PlayerCore nearestTarget = null;
        // TargetPlayer is set only when the search reports success, and then through the setter,
        // which also enters BATTLE and broadcasts.
        if(FindRangeInTargetController.FindNearestTargetInRange(
                ref nearestTarget,
                SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(mUnitOwner.HostileTeam),
                isTarget) == true) {
            TargetPlayer = nearestTarget;
        }
    }

    /// <summary>
    /// Uses the owning unit's forward, not this general's own, so the test holds while the general
    /// itself turns. A player at exactly 90 degrees to the side still counts as forward, and one
    /// directly behind (180) does not.
    /// </summary>
    protected bool IsPlayerForward(CharacterCore player ) {
        Vector3 direction = player.transform.position - this.Transform.position;
        Vector3 forward = mUnitOwner.transform.TransformDirection( Vector3.forward );
        float angle = Vector3.Angle( forward, direction );
        return (angle <= 90.0f);
    }

    /// <summary>
    /// Clearing SiegeFlag here is what lets UpdateTarget pick the siege base as the target.
    /// </summary>
    protected override void SiegeMove()
    {
        ClrChrFlag( Flags.SiegeFlag );
    }

    /// <summary>
    /// Turns only when there is no attack or player target, choosing among return, siege and
    /// battle-adjust positions by flag order; with none of those flags the local rotation is reset.
    /// </summary>
    protected override void UpdateRotate() {
        if(CheckChrFlag(ROTATE_DISABLE_FLAGS) == true) { return; }
        if(AttackTarget != null) { return; }
        // Returns when a player target is set, the same check as TargetPlayer != null written as a
        // double negation.
        if(!!TargetPlayer) { return; }

        if(CheckChrFlag(Flags.ReturnFlag) == true) {
            Transform.LookAt(ReturnPos);
        }
        else if(CheckChrFlag(Flags.SiegeFlag) == true) {
            Transform.LookAt(SiegePos);
        }
        else if(CheckChrFlag(Flags.BattleFlag) == true) {
            Transform.LookAt(AdjustPos);
        }
        else {
            Transform.ResetLocalEulerAngles();
        }
    }

    protected override void UpdateAttack() {
        // Remote copies never choose attacks; they only retry a reserved weapon each update.
        if(IsNetCommunicateSelfPlayer() == false) {
            PlayReservationAttack();
            return;
        }

        if(AttackTarget == null) { return; }
        if(mUnitOwner.CheckAdjust() == true) { return; }
        if(mUnitOwner.CheckSiege() == true) { return; }
        if(GetUnitState() == CharacterUnit.eUNITSTATE.WAIT) { return; }
        if(GetUnitState() == CharacterUnit.eUNITSTATE.FORM) { return; }

        if(CheckChrFlag(ATTACK_DISABLE_FLAGS) == true) { return; }

        //攻撃タイプ取得
        WeaponBase weapon;
        // Weapon slot 1 is used against a Base, slot 0 against everything else.
        if(AttackTarget.CharType == CharacterType.Base) {
            weapon = GetWeaposData( 1 );
        } else {
            weapon = GetWeaposData( 0 );
        }
        // Firing waits until the cooldown has fully reached zero.
        if(weapon == null) { return; }

        // クールタイム確認
        if(weapon.ReuseTime != 0.0f) { return; }

        // 撃つ
        CurrentWeapon = weapon;
        // Base attacks are sent with the target, so receivers can look it up and set the owner's
        // target base. Other attacks are sent with the slot index only and are fired on receivers
        // through the reservation path.
        if(AttackTarget.CharType == CharacterType.Base) {
            CurrentWeapon.Exec(AttackTarget);
            SendPhotonSyncData( PhotonSyncObject.SyncDataType.Weapon, 1, AttackTarget );
        }
        else {
            CurrentWeapon.Exec(null);
            SendPhotonSyncData( PhotonSyncObject.SyncDataType.Weapon, 0 );
        }
    }

    /// <summary>
    /// While broken, a further hit plays the repeated down performance. Otherwise the call tries to
    /// show the half-damage effect, which only happens once. The damage value is not read in this
    /// override.
    /// </summary>
    protected override void CheckDown(int damage) {
        if(CheckChrFlag(Flags.BreakFlag) == true) {
            //ブレイク中再度やられるなら蜂の巣演出
            AgainDamageToDown();
            return;
        }

        //ダメージ追加エフェクトチェック
        if(ViewDamegaStateEffect() == true) { return; }

        if(HitPoint <= 0) { return; }
    }

    /// <summary>
    /// 死亡コルーチン
    /// </summary>
    protected override IEnumerator DeathCoroutine(bool playAnime)
    {
        // 死亡処理チェック	
        if(IsDeath == true) { yield break; }

        // ユニット撃破ゲット
        uint uniqueID = mUnitOwner.UniqueId;
        // The owner's id is recorded once, even though the unit's members may each die.
        if(!SystemBase<UnitController>.Instance.DestroyGeneralUnitUniqueIDList.Contains(uniqueID))
            SystemBase<UnitController>.Instance.DestroyGeneralUnitUniqueIDList.Add(uniqueID);

        // 死亡ステート
        SetChrFlag( Flags.DestroyFlag );

        // 2体撃破されたか?
        if(!SystemBase<UnitController>.Instance.IsAliveGeneralUnit)
        {
            // 再生できないBGM再生されていたら再生中のBGM止めておく
            SingletonByMonoBehaviour<AudioManager3D>.Instance.PlayAfterStopBGM(SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleBGMName, 1.0f);
        }
        // A Telmerio that landed the last hit is given the break-general recovery amount.
        if(LastAttacker != null && LastAttacker.CharType == CharacterType.Telmerio) {
            LastAttacker.OnRecoveryFB(BattleDefine.CHARGE_FB_BREAK_GENERAL);
        }

        // Stops an attack in progress so the weapon does not keep running on a dying unit.
        if(CheckChrFlag( Flags.AttackFlag ) && CurrentWeapon != null ) {
            CurrentWeapon.Terminate();
        }

        // 魔法解除
        Status.RemoveEnchantAll();

        // 死亡モーションの再生
        Motion.PlayMotion(MotionTag.DEATH, true);

        // Stops the fan effect at once rather than letting it fade.
        if(EffectBody != null) { EffectBody.StopImmediate(); }

        //破壊エフェクト再生
        if(mDamegaStateEffect == null) {
            // The death flag and removal from the unit wait until this break effect finishes
            // playing, so the unit still lists this general while the effect runs.
            ParticleController eff = ParticleManager.View( base.gameObject, "EHC_MajorDamage" );
            ParticleManager.View( base.gameObject, "EHC_MajorDamageEnd" );
            eff.IsParent = false;
            eff.UseAnimator = false;
            // Yields one frame per loop until the effect stops playing.
            while(eff.isPlaying) { yield return 0; }

            //destroyフラグ
            SetChrFlag( Flags.DeathFlag );

            // Removal happens only after the DeathFlag is set.
            mUnitOwner.RemoveUnit( this );
            DestroyShadowEffect();
        }
        else {
            //ダメージ追加エフェクトストップ
            mDamegaStateEffect.Stop();
            // When the half-damage effect exists, it is stopped and allowed to finish before the
            // break effect starts.
            while(mDamegaStateEffect.isPlaying) { yield return 0; }

            //破壊エフェクト再生
            ParticleController eff = ParticleManager.View( base.gameObject, "EHC_MajorDamage" );
            ParticleManager.View( base.gameObject, "EHC_MajorDamageEnd" );
            eff.IsParent = false;
            while(eff.isPlaying) { yield return 0; }

            //destroyフラグ
            SetChrFlag( Flags.DeathFlag );

            mUnitOwner.RemoveUnit( this );
            DestroyShadowEffect();
        }

        // In a tutorial whose clear condition is destroying a general, each death adds one to the
        // break count.
        if ( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle )
        {
            if ( SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.DESTROY_GENERAL )
            {
                SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount += 1;
            }
        }
    }

    /// <summary>
    /// 撤退の場合の死亡コルーチン
    /// </summary>
    protected override IEnumerator DeathCoroutineToRetry(bool playAnime)
    {
        // 死亡処理チェック	
        if(IsDeath == true) { yield break; }

        // 死亡ステート
        SetChrFlag( Flags.DestroyFlag );

        // 2体撃破されたか?
        if(!SystemBase<UnitController>.Instance.IsAliveGeneralUnit)
        {
            // 再生できないBGM再生されていたら再生中のBGM止めておく
            SingletonByMonoBehaviour<AudioManager3D>.Instance.PlayAfterStopBGM(SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleBGMName, 1.0f);
        }
        // Matches DeathCoroutine step for step, except that the owner's id is never added to
        // DestroyGeneralUnitUniqueIDList.
        if(LastAttacker != null && LastAttacker.CharType == CharacterType.Telmerio) {
            LastAttacker.OnRecoveryFB(BattleDefine.CHARGE_FB_BREAK_GENERAL);
        }

        if(CheckChrFlag(Flags.AttackFlag) && CurrentWeapon != null ) {
            CurrentWeapon.Terminate();
        }

        // 魔法解除
        Status.RemoveEnchantAll();

        // 死亡モーションの再生
        Motion.PlayMotion(MotionTag.DEATH, true);

        if(EffectBody != null) { EffectBody.StopImmediate(); }

        //破壊エフェクト再生
        if(mDamegaStateEffect == null) {
            ParticleController eff = ParticleManager.View( base.gameObject, "EHC_MajorDamage" );
            ParticleManager.View( base.gameObject, "EHC_MajorDamageEnd" );
            eff.IsParent = false;
            eff.UseAnimator = false;
            while(eff.isPlaying) { yield return 0; }

            //destroyフラグ
            SetChrFlag( Flags.DeathFlag );

            mUnitOwner.RemoveUnit( this );
            DestroyShadowEffect();
        }
        else {
            //ダメージ追加エフェクトストップ
            mDamegaStateEffect.Stop();
            while(mDamegaStateEffect.isPlaying) { yield return 0; }

            //破壊エフェクト再生
            ParticleController eff = ParticleManager.View( base.gameObject, "EHC_MajorDamage" );
            ParticleManager.View( base.gameObject, "EHC_MajorDamageEnd" );
            eff.IsParent = false;
            while(eff.isPlaying) { yield return 0; }

            //destroyフラグ
            SetChrFlag( Flags.DeathFlag );

            mUnitOwner.RemoveUnit( this );
            DestroyShadowEffect();
        }

        if ( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle )
        {
            if ( SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.DESTROY_GENERAL )
            {
                SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount += 1;
            }
        }
    }

    /// <summary>
    /// Does nothing while hit points remain. At zero or below, it clamps to 0 and, on the owning
    /// instance only, starts the death coroutine and broadcasts Death.
    /// </summary>
    protected override IEnumerator DamageCoroutine(bool multiHit) {
        // Guards against running on a destroyed or inactive object, since it is started from
        // OnDamage after the hit is applied.
        if( !this || this.gameObject.activeInHierarchy == false ) { yield break; }
        if(IsDeath || HitPoint <= 0) {
            HitPoint = 0;

            // Remote copies wait for the Death message, which ReceiveSyncData handles.
            if(IsNetCommunicateSelfPlayer() == false) { yield break; }

            // The argument is true only when both BreakFlag and BreakAttackFlag are set.
            if(CheckChrFlag( Flags.BreakFlag ) == false || CheckChrFlag( Flags.BreakAttackFlag ) == false) {
                this.StartCoroutine( DeathCoroutine( false ) );
            } else {
                this.StartCoroutine( DeathCoroutine( true ) );
            }
            
            SendPhotonSyncData( PhotonSyncObject.SyncDataType.Death );
        }
    }

    public override void ParameterSetting(CharacterSetting setting) {
        base.ParameterSetting(setting);

		if (setting.model_id.StartsWith ("DTSR")) {
			// Attaches the fan effect to the "Fan_j100" joint found under this object.
			mEffectBody = ParticleManager.View(this.gameObject.FindDeepest("Fan_j100", 7, false),
				"EHC_DTSR_FAN");
        }
    }

    public override void ParameterSetting(MstMonster mstData)
    {
        base.ParameterSetting(mstData);

        //DTSRモデルなら羽エフェクト付ける
		if (mstData.model_id.StartsWith ("DTSR")) {
			mEffectBody = ParticleManager.View(this.gameObject.FindDeepest("Fan_j100", 7, false),
				"EHC_DTSR_FAN");
		}

		// Registers this general's minimap icon; this overload requires the minimap UI to exist,
		// or the next line throws.
		UIViewByMiniMapIcon miniMap = SingletonByMonoBehaviour< BattleUIManager >.Instance.GetOnlyUI<UIViewByMiniMapIcon>();
        miniMap.AddGeneralTelmerio(this);
    }

    /// <summary>
    /// ダメージ状態のエフェクト
    /// </summary>
    /// <returns></returns>
    public bool ViewDamegaStateEffect() {
        //HP半分以下か
        if(HitPoint > MaxHitPoint * ChrDefine.HALF_DAMAGE_RATIO) { return false; }

        //エフェクト生成済みか
        if(mDamegaStateEffect != null) { return false; }

        //エフェクト生成
        mDamegaStateEffect = ParticleManager.View(ModelJointCashier.GetJoint(this.gameObject, "breast_j003"),
            "EHC_HalfDamage");

        // Returns true only on the first call after hit points fall to MaxHitPoint *
        // HALF_DAMAGE_RATIO or below. For example, with a max of 1000 and a ratio of 0.5, the
        // first call at 500 or less creates the effect, and every later call returns false.
        return true;
    }

    //ダメージを受けた時の処理
    public override void OnDamage(int _point, int _downpoint = 0, bool multiHit = false, bool rev = false)
    {
        // Ignores all damage while any flag in DAMAGE_DISABLE_FLAGS is set.
        if (CheckChrFlag(DAMAGE_DISABLE_FLAGS) == true) { return; }
		if (PhotonController.IsOnline && Application.internetReachability == NetworkReachability.NotReachable) { return; }
		// Online, a remote copy applies damage only when rev is true; otherwise damage is decided
		// by the owning instance alone.
		if (rev == false && PhotonController.IsOnline && IsNetCommunicateSelfPlayer() == false) { return; }

		// The raw values are broadcast before clamping, so receivers apply the same minimum and
		// clamp themselves.
		SendPhotonSyncData( PhotonSyncObject.SyncDataType.Damage, _point, _downpoint, multiHit ? 1 : 0 );

		// Zero or negative damage becomes 1, so every accepted hit costs at least one point.
		_point = (_point <= 0 ? 1 : _point); //最低一桁はつける。
		int totalDmg = _point;
		// Only the score is capped at the remaining hit points: with 30 HP and a hit of 50, the
		// attacker scores 30 while HitPoint drops to -20.
		if (totalDmg >= this.HitPoint) { totalDmg = this.HitPoint; }
		if (null != this.LastAttacker) {
			PlayerCore player = SingletonByMonoBehaviour< ObjectPlayer >.Instance.GetPlayerCore(this.LastAttacker.UniqueID);
			if (null != player) {
				player.ScoreCtrl.AddGiveDamage (totalDmg);
			}
		}
		HitPoint -= _point;
		// The down value is passed on, although this class's CheckDown does not read it.
		CheckDown(_downpoint);

		// The death check runs in the coroutine, after the hit has been applied.
		StartCoroutine( DamageCoroutine( multiHit ) );
    }

    public override void SetUp(CharacterUnit _unit, ChrDefine.UnitTeam team) {
        base.SetUp( _unit, team );

        // Creates an HP gauge keyed by this object's name on the "Layer3D" layer and binds it to
        // this general.
        UIViewByHPGauge gauge = SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI<UIViewByHPGauge>(this.gameObject.name, "Layer3D");
        gauge.Target = this;

        Vector3 offsetFix    = BattleDefine.GAUGE_OFFSET_GENERAL;
		// For a player on the Empire team, the gauge offset is mirrored in x and z.
		if (SingletonByMonoBehaviour < ObjectPlayer >.Instance.PlayableChar.OwnTeam == ChrDefine.UnitTeam.Empire) {
            offsetFix.z *= -1;
            offsetFix.x *= -1;
        }
        gauge.OffsetAnchor = offsetFix;
        gauge.SetScale(new Vector3(8, 8, 8));

        // Setting up a general switches the battle music.
        SingletonByMonoBehaviour< AudioManager3D >.Instance.PlayAfterStopBGM( "BGM_BATTLE_ATTACK", 1.0f );

    }

    [ContextMenu( "Certain Damega" )]
    public void DebugDamega() {
        // Context-menu helper: deals half the maximum hit points plus Defense, with the maximum
        // down value, through the normal OnDamage path.
        int totalDmg = this.MaxHitPoint/2;
        OnDamage( totalDmg + Defense, MaxDownResistance );
    }

    protected override void UpdateMain() {
        base.UpdateMain();
        // Position is not broadcast while the owner is in WAIT, NONE, FINISH or BATTLE.
        if( GetUnitState() == CharacterUnit.eUNITSTATE.WAIT
            || GetUnitState() == CharacterUnit.eUNITSTATE.NONE
            || GetUnitState() == CharacterUnit.eUNITSTATE.FINISH
            || GetUnitState() == CharacterUnit.eUNITSTATE.BATTLE) {
            return;
        }

        // UpdateTime reports when the interval has elapsed, which gates the periodic Position
        // message.
        if(_PositionSyncInterval.UpdateTime()) {
            SendPhotonSyncData( PhotonSyncObject.SyncDataType.Position );
        }
    }

    /// <summary>
    /// Builds "type|UniqueID|..." strings. Death adds x and z rounded down to 2 decimals and the
    /// yaw rounded down to whole degrees. SetTarget adds "None", or the target's type and id.
    /// Weapon adds the slot index and, optionally, the target id. Any other type goes to the base
    /// class.
    /// </summary>
    public override void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args ) {
        if(PhotonController.IsOnline == false) { return; }
        // Only the owning instance sends, which stops remote copies from re-broadcasting what they
        // received.
        if(IsNetCommunicateSelfPlayer() == false) { return; }
        System.Text.StringBuilder param = new System.Text.StringBuilder();
        param.Append( (int)_type ).Append( "|" );
        switch(_type) {
        case PhotonSyncObject.SyncDataType.Death:
            param.Append( UniqueID ).Append( "|" );
            double x = MyUtility.ToRoundDown( this.transform.position.x, 2 );
            double z = MyUtility.ToRoundDown( this.transform.position.z, 2 );
            param.Append( x ).Append( "|" ).Append( z ).Append( "|" );
            double y = MyUtility.ToRoundDown( this.transform.rotation.eulerAngles.y, 0 );
            param.Append( y );
            break;
        case PhotonSyncObject.SyncDataType.SetTarget:
            param.Append( UniqueID ).Append( "|" );
            CharacterCore target = args[0] as CharacterCore;
            if(target == null) {
                param.Append( CharacterCore.CharacterType.None );
            } else {
                param.Append( target.CharType ).Append( "|" );
                param.Append( target.UniqueID );
            }
            break;
        case PhotonSyncObject.SyncDataType.Weapon:
            param.Append( UniqueID ).Append( "|" );
            param.Append( args[0] );
            if(1 < args.Length) {
                param.Append( "|" );
                CharacterCore target2 = args[1] as CharacterCore;
                // A second argument must be a CharacterCore; anything else leaves target2 null and
                // throws here.
                param.Append( target2.UniqueID );
            }
            break;
        default:
            // Returns rather than breaking, so the base class alone sends these types and no
            // second message goes out below.
            base.SendPhotonSyncData( _type, args );
            return;
        }
        PhotonController.Instance.SendSyncData( PhotonSyncDataType.UnitSync, param.ToString() );

    }
    /// <summary>
    /// Applies messages from the owning instance. Target type and target id are read from
    /// parametar[3] and parametar[4].
    /// </summary>
    public override void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, string[] parametar) {
        switch(_type) {
        case PhotonSyncObject.SyncDataType.Death:
            // Uses the same break-flag rule as DamageCoroutine, judged on this client's own flags.
            if(CheckChrFlag( Flags.BreakFlag ) == false || CheckChrFlag( Flags.BreakAttackFlag ) == false) {
                this.StartCoroutine( DeathCoroutine( false ) );
            } else {
                this.StartCoroutine( DeathCoroutine( true ) );
            }
            break;
        case PhotonSyncObject.SyncDataType.SetTarget:
            CharacterCore.CharacterType targetType = MyRefretion.parseEnum<CharacterCore.CharacterType>( parametar[3] );
            switch(targetType) {
            case CharacterCore.CharacterType.Telmerio:
                // Assigning through the setter also puts the owner into BATTLE here; its broadcast
                // returns early on this copy.
                TargetPlayer = SingletonByMonoBehaviour< ObjectPlayer >.Instance.GetPlayerCore( parametar[4] );
                break;
            case CharacterCore.CharacterType.Soldier:
            case CharacterCore.CharacterType.General:
            case CharacterCore.CharacterType.Turret:
                AttackTarget = SystemBase<UnitController>.Instance.GetUnitCore( uint.Parse( parametar[4] ) );
                break;
            // A Base target is ignored here; Weapon messages set the base directly.
            case CharacterCore.CharacterType.Base:
                //baseを直接登録しない。
                break;
            case CharacterCore.CharacterType.None:
                TargetPlayer = null;
                break;
            }
            break;
        case PhotonSyncObject.SyncDataType.Weapon:
            // A Weapon message with a target id fires at once; without one, the weapon is
            // reserved.
            int index = int.Parse( parametar[3] );
            if(4 < parametar.Length && parametar[4].IsNullOrEmpty() == false) {
                //攻撃ターゲット指定
                CurrentWeapon = GetWeaposData( index );
                uint targetID = uint.Parse( parametar[4] );
                // Reuses the current target when the ids match, avoiding the lookups.
                if(AttackTarget != null && AttackTarget.UniqueID == targetID) {
                    CurrentWeapon.Exec( AttackTarget );
                } else {
                    // The id is tried as a unit first, then as a player, then as a base; the first
                    // match fires and leaves the switch.
                    AttackTarget = SystemBase<UnitController>.Instance.GetUnitCore( targetID );
                    if(AttackTarget != null) {
                        CurrentWeapon.Exec( AttackTarget );
                        break;
                    }
                    AttackTarget = SingletonByMonoBehaviour< ObjectPlayer >.Instance.GetPlayerCore( targetID );
                    if(AttackTarget != null) {
                        CurrentWeapon.Exec( AttackTarget );
                        break;
                    }
                    AttackTarget = SystemBase<BaseController>.Instance.GetBase( targetID );
                    if(AttackTarget != null) {
                        // A base hit also becomes the owner's target base, keeping its siege state
                        // in line with the sender.
                        mUnitOwner.SetTargetBase( AttackTarget as BaseCommon );
                        CurrentWeapon.Exec( AttackTarget );
                        break;
                    }
                }
            } else {
                // A later message overwrites any weapon still waiting in the reservation.
                ReservationAttack( GetWeaposData( index ) );
            }

            break;
        default:
            base.ReceiveSyncData( _type, parametar );
            break;
        }
    }


    /// <summary>
    /// Holds at most one weapon waiting to fire on a remote copy; it is cleared once fired.
    /// </summary>
    private WeaponBase			_ReservationWeapon = null;        //！ 予約武器

    /// <summary>
    /// 武器予約
    /// </summary>
    /// <param name="weapon"></param>
    private void ReservationAttack(WeaponBase weapon) {
        _ReservationWeapon = weapon;
        // Tries to fire at once; if the motion does not allow it, UpdateAttack retries on every
        // update.
        PlayReservationAttack();
    }

    private void PlayReservationAttack() {
        //予約がないなら何もしない
        if(_ReservationWeapon == null) { return; }
        //モーションステートを相互チェック
        if(Motion.PlayMotionTag == MotionTag.NONE || Motion.PlayMotionTag == MotionTag.RUN) {
            CurrentWeapon = _ReservationWeapon;
            _ReservationWeapon.Exec(null);
            _ReservationWeapon = null;
        }
    }
}
