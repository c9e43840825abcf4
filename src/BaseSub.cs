/*
 * Runs a base structure during battle. Initialize builds its trigger collider, kinematic
 * rigidbody, HP gauge and medal timer, and each frame UpdateMain checks its state, searches,
 * produces units, attacks with a turning weapon and supplies medals to the owning team. Damage
 * enters through OnDamage, which drops hits this client should not handle, lowers HitPoint, syncs
 * the hit over Photon and starts DamageCoroutine. Once HitPoint reaches zero, the processing
 * client runs DeathCoroutine. It waits out any other destruction camera sequence, plays the
 * destruction, removes the base and its build point, and creates a soldier spawn location in its
 * place. DeathCoroutineToRetry does the same bookkeeping without waiting, effects or camera work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 基地クラス
/// </summary>
public class BaseSub : BaseCommon
{
    /// <summary>
    /// Ticked in UpdateMain only for the local player's team and only when MedalSupply is non-zero;
    /// each completed interval adds MedalSupply boost medals.
    /// </summary>
    private IntervalController _MedalInterval;              // ゾイドメダル供給用のタイマー(基地が自動でメダルを供給するゲームがあった為)
    /// <summary>
    /// Passed by ref to UtilityGame.CalcOfRiseFullBurstDueToDamage in OnDamage and ReceiveSyncData,
    /// so its value carries over from one call to the next.
    /// </summary>
    private int _AccumulationDamageByFB;                    // フルバーストを貯める為の蓄積ダメージ

    /// <summary>
    /// Joints found by name in Initialize; UpdateRotetoWeapon sets only the X Euler angle on the
    /// first and only the Y Euler angle on the second.
    /// </summary>
    private Transform _RotetoWeaponX;
    private Transform _RotetoWeaponY;

    /// <summary>
    /// 初期化処理をまとめた関数
    /// </summary>
    public override void Initialize()
    {
        SetDamageBorder();

        // あたり判定設置
        var collider = gameObject.AddComponent<CapsuleCollider>();
        // Trigger capsule along the Y axis (direction 1), radius 2.5 and height 8, so hits are
        // detected without physical collision.
        collider.isTrigger = true;
        collider.radius = 2.5f;
        collider.height = 8f;
        collider.direction = 1;

        var rigidbody = gameObject.AddComponent<Rigidbody>();
        // Kinematic and gravity-free so the physics engine never moves the base, while the
        // rigidbody still lets trigger contacts on the capsule be reported.
        rigidbody.isKinematic = true;
        rigidbody.useGravity = false;

        // Assigned before UnitDestruction, which is called here and again in both death
        // coroutines.
        DestructionArea = 10.0f;
        UnitDestruction();

        _MedalInterval = new IntervalController();
        _MedalInterval.Interval = BattleDefine.ZOIDSMEDAL_SUPPLY_INTERVAL;

        // Runs after the collider, rigidbody and medal timer exist, and before the HP gauge is
        // registered with this base as its target.
        base.Initialize();

        var HPUI = BattleUIManager.Instance.RegisterUI<UIViewByHPGauge>(gameObject.name, "Layer3D");
        HPUI.Target = this;
        var offset = BattleDefine.GAUGE_OFFSET_BASESUB;
        // For a local player on the Empire team the gauge's z offset is negated, e.g. an offset z
        // of 3 becomes -3, putting the gauge on the opposite side of the base.
        if (ObjectPlayer.Instance.IsTeam(ChrDefine.UnitTeam.Empire))
        {
            offset.z = offset.z * -1;
        }
        HPUI.OffsetAnchor = offset;
        HPUI.SetScale(new Vector3(10f, 10f, 10f));

        SetChrFlag(ChrDefine.CHRFLAG.KILL_TERGET);

        // Both joints must exist under this object, because UpdateRotetoWeapon reads them every
        // frame through UpdateAttack.
        _RotetoWeaponX = gameObject.GetComponentFromTarget<Transform>("rotX_j003");
        _RotetoWeaponY = gameObject.GetComponentFromTarget<Transform>("rotY_j002");
    }

    /// <summary>
    /// 基地の更新処理
    /// </summary>
    protected override void UpdateMain()
    {
        // Nothing runs outside the main battle phase, not even the state check.
        if (!BattleProcessController.IsBattleMain)
        {
            return;
        }

        // Runs before the IsDeath test, so state transitions are still checked on a dead base.
        CheckBaseState();

        if (IsDeath)
        {
            return;
        }

        // 索敵処理
        SearchTelmerio();
        // Order for a live base each frame: searches, unit production, search-distance check,
        // attack, then status update, and only after those the medal supply.
        SearchUnit();
        SearchUnit_Siege();

        // 生産処理
        UpdateCreateUnit(true);
        CheckSearchDistance();
        UpdateAttack();
        Status.UpdateMain();

        // Medal supply only benefits the local playable character's team; other teams' bases stop
        // here every frame.
        if (ObjectPlayer.Instance.PlayableChar.OwnTeam != OwnTeam)
            return;

        // A MedalSupply of 0 skips the timer entirely, so the interval is not advanced.
        if (MedalSupply == 0) 
            return;

        // ゾイドメダルをインターバル毎に補給
        if (_MedalInterval.UpdateTime())
        {
            BattleScoreManager.Instance.AddBoostMedal(MedalSupply);
        }
    }

    private void Destroy_Delay()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 基地の状態チェック
    /// </summary>
    protected override void CheckBaseState()
    {
        // Only the DAMAGE to MAJOR_DAMAGE step is handled here; MAJOR_DAMAGE does nothing more in
        // this check, and every other state goes to the base class.
        switch (BaseState)
        {
            case eBaseState.DAMAGE:
                // Example: with MaxHitPoint 1000 and a border of 0.5, the switch happens on the
                // first check after HitPoint drops below 500, and the notice appears once because
                // the new state keeps this branch from running again.
                if (HitPoint < MaxHitPoint * ChrDefine.BASE_INFORMATION_BORDER)
                {
                    // Only players on the base's own team see the major-damage notice; the state
                    // changes for everyone.
                    if (ObjectPlayer.Instance.PlayableChar.OwnTeam == OwnTeam)
                    {
                        var informationUI = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
                        informationUI.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "BaseMajorDamage.Base", null);
                        informationUI.SetActive(true);
                    }
                    SetBaseState(eBaseState.MAJOR_DAMAGE);
                }
                return;
            case eBaseState.MAJOR_DAMAGE:
                return;
            default:
                base.CheckBaseState();
                return;
        }
    }

    /// <summary>
    /// 破壊カウント
    /// </summary>
    /// <param name="damage"></param>
    protected override void CheckDown(int damage)
    {
    }

    /// <summary>
    /// ゾイド拠点が被ダメージを受けた時に呼ばれる
    /// </summary>
    /// <param name="_point"></param>
    /// <param name="_downpoint"></param>
    /// <param name="rev"></param>
    public override void OnDamage(
        int _point, int _downpoint = 0, bool multiHit = false, bool rev = false)
    {
        // Each early return leaves HitPoint, sync and gauge untouched: battle over, base flagged
        // NONE_CATEGORY_2 or inactive, no network while online, or (unless rev is set) an online
        // client that does not process this base.
        if (BattleSystemManager.IsBattleFinish)
        {
            return;
        }

        // 処理すべき基地でないなら
        if (CheckChrFlag(ChrDefine.CHRFLAG.NONE_CATEGORY_2) || gameObject == null || !gameObject.activeInHierarchy)
        {
            return;
        }

        // 通信切断中
        if (PhotonController.IsOnline &&
            UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // 処理すべきプレイヤーが操作するゾイドでないなら
        if (!rev && PhotonController.IsOnline && !IsNetCommunicateSelfPlayer())
        {
            return;
        }

        int chop_damage = _point;
        // Zero or negative damage is ignored.
        if (chop_damage < 1)
        {
            return;
        }

        int damage = chop_damage;
        // The clamped amount is used only for the attacker's score, while HitPoint drops by the
        // full amount. Example: HitPoint 50 and a hit of 80 credit 50 to the attacker and leave
        // HitPoint at -30, which DamageCoroutine then resets to 0 before starting death.
        if (damage >= HitPoint)
        {
            damage = HitPoint;
        }

        // 最後に攻撃してきたプレイヤーにどれくらいのダメージを与えたかを記録しておく
        if (null != LastAttacker)
        {
            var lastAttacker = ObjectPlayer.Instance.GetPlayerCore(LastAttacker.UniqueID);
            if (null != lastAttacker)
            {
                lastAttacker.ScoreCtrl.AddGiveDamage(damage);
            }
        }

        HitPoint -= chop_damage;

        // 同期処理
        SendPhotonSyncData(
            PhotonSyncObject.SyncDataType.Damage,
            chop_damage, _downpoint, multiHit ? 1 : 0);

        // Started after HitPoint and the sync message are updated, so the coroutine sees the new
        // HitPoint; multiHit is sent as 1 or 0.
        StartCoroutine(DamageCoroutine(multiHit));

        // 被ダメージ毎に加算されるゲージの加算
        ObjectPlayer.Instance.PlayableChar.OnRecoveryFB(
            UtilityGame.CalcOfRiseFullBurstDueToDamage(
            ref _AccumulationDamageByFB, (int)_point),
            false);
    }

    /// <summary>
    /// 被ダメージ
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator DamageCoroutine(bool multiHit)
    {
        // Stops if the component has been destroyed (Unity's overloaded bool check) or the object
        // is inactive.
        if (!this || !gameObject.activeInHierarchy) yield break;

        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(gameObject, "BTL_BASEDMG");

        // カウンターがなくなったなら カウンター数値を０にして 後は死亡処理へ回す
        if (IsDeath || HitPoint <= 0)
        {
            // Negative HitPoint left by OnDamage is reset to 0 here.
            HitPoint = 0;

            // Only the client that processes this base starts the death sequence and sends the
            // Death sync; the others only clamp HitPoint.
            if (!IsNetCommunicateSelfPlayer())
            {
                yield break;
            }

            // The death sequence has already started on an earlier hit.
            if (CheckChrFlag(ChrDefine.CHRFLAG.DEATH)) yield break;

            if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle &&
                SingletonByMonoBehaviour<TutorialSystemManager>.HasInstance())
            {
                SingletonByMonoBehaviour<TutorialSystemManager>.Instance.DestroyGuideArrow();
            }

            // playAnime is true only when both DEATH_SE and BASE_GUARD_ATTACK are set; if either
            // is missing it is false.
            if (!CheckChrFlag(ChrDefine.CHRFLAG.DEATH_SE)
                || !CheckChrFlag(ChrDefine.CHRFLAG.BASE_GUARD_ATTACK))
            {
                StartCoroutine(DeathCoroutine(false));
            }
            else
            {
                StartCoroutine(DeathCoroutine(true));
            }

            // StartCoroutine runs DeathCoroutine up to its first yield, which sets DEATH, so by
            // the time this message goes out a later hit already stops at the DEATH check.
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.Death);
            yield break;
        }


        // Reached only while the base is still alive.
        ParticleManager.View(gameObject, "EHC_BaseDamage");
    }

    /// <summary>
    /// 死亡時の処理
    /// </summary>
    /// <param name="playAnime"></param>
    protected override IEnumerator DeathCoroutine(bool playAnime)
    {
        // An object flagged TO_BE_DESTROYED_OBJECT skips the whole sequence, including setting
        // DEATH.
        if (CheckChrFlag(ChrDefine.CHRFLAG.TO_BE_DESTROYED_OBJECT)) yield break;
        SystemBase<BaseController>.Instance.SetDestroyedBaseUniqueID(UniqueID);

        SetChrFlag(ChrDefine.CHRFLAG.DEATH);
        SingletonByMonoBehaviour<BattleScoreManager>.Instance.CountUpDestroyedBase(OwnTeam);

        var wraningUI = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByWarning>();

        // Waits frame by frame until no warning is showing and no other camera animation runs,
        // then claims IsCameraAnimation so destruction sequences play one at a time; the flag is
        // released near the end.
        while (wraningUI.ActiveUI ||
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation)
        {
            yield return 0;
        }

        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation = true;

        // Only the host pauses the battle, half a second into the sequence, and only the host
        // unpauses it below.
        if (PhotonController.IsHost)
        {
            yield return new WaitForSeconds(0.5f);
            BattleSystemManager.IsPause = true;
        }

        ParticleManager.View(gameObject, "EHC_BaseDestroy");

        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(gameObject, "BTL_SBASEDMG_2");
        // Destroying a base grants a fixed 200 boost medals.
        SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(200);
        FieldInterface.getInstance().CreateGeneralElement(OwnTeam);
        UnitDestruction();

        wraningUI.Target = UIViewByWarning.WarningTarget.Base;
        wraningUI.IsTeam = OwnTeam;
        wraningUI.SetActive(true);

        //ゾイドの巡洋艦が乗っているような柱のアニメーション
        Animator anime = Point.GetComponentInChildren<Animator>();
        if (anime)
        {
            anime.SetTrigger("break");
        }

        // The camera order depends on whether the destroyed base belongs to the local player's
        // team.
        if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == OwnTeam)
        {
            new CameraEntity_TargetTelegram()
				.Set(CameraEntity_Default.CameraOrder.breaktower_friend.ToString(), this.gameObject, true, false);
        }
        else
        {
            new CameraEntity_TargetTelegram()
				.Set(CameraEntity_Default.CameraOrder.breaktower_enemy.ToString(), this.gameObject, true, false);
        }

        SingletonByMonoBehaviour<BattleUIManager>.Instance.Hide(BattleUIController.HideOption.HIDE_TARGET_INFO);
        Status.RemoveEnchantAll();

        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle &&
                OwnTeam == ChrDefine.UnitTeam.Empire &&
                SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition
                == TutorialSystemManager.TutorialClearCondition.DESTROY_BASE)
        {
            SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount++;
        }

        // Holds the rest of the cleanup until the destruction camera finishes.
        while (CameraController.IsFinish == false)
        {
            yield return 0;
        }

        // Online non-hosts also wait for the host's unpause, so their cleanup does not run ahead
        // of the host.
        while (PhotonController.IsOnline && !PhotonController.IsHost && BattleSystemManager.IsPause) { yield return 0; }

        SystemBase<BaseController>.Instance.RemoveBase(this);

        if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == ChrDefine.UnitTeam.Republic)
        {
            // After removal the camera returns to the field marker for the local player's team.
            new CameraEntity_TargetTelegram()
				.Set(CameraEntity_Default.CameraOrder.republic_cam.ToString(), FieldInterface.getInstance().m_camera_marker, true, false);
        }
        else
        {
            new CameraEntity_TargetTelegram()
				.Set(CameraEntity_Default.CameraOrder.empire_cam.ToString(), FieldInterface.getInstance().m_camera_marker, true, false);
        }

        Point.DestroyBuildPoint();
        // No yield follows, so the remaining steps finish in this same frame even though the
        // object is now inactive.
        gameObject.SetActive(false);
        SetBaseState(eBaseState.BROKEN);

        if (PhotonController.IsHost)
        {
            BattleSystemManager.IsPause = false;
        }

        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation = false;
        SingletonByMonoBehaviour<BattleUIManager>.Instance.Show_Target(BattleUIController.HideOption.SHOW_TARGET_INFO);

        if (IsNetCommunicateSelfPlayer())
        {
            // Only the processing client creates the soldier spawn location at the base's
            // position, using its team's soldier id and break interval and this base's LaneID.
            SingletonByMonoBehaviour<CharacterSpawnManager>.Instance.CreateSpawnLocation(
                transform.position,
                OwnTeam,
                SingletonByMonoBehaviour<BattleConfig>.Instance.GetSoldierId(OwnTeam),
                LaneID,
                SingletonByMonoBehaviour<BattleConfig>.Instance.GetSoldierIntervalBreak(OwnTeam));
        }

    }

    /// <summary>
    /// リトライ画面で基地が破壊された際の処理
    /// </summary>
    /// <param name="playAnime"></param>
    protected override IEnumerator DeathCoroutineToRetry(bool playAnime)
    {
        // Same bookkeeping as DeathCoroutine without waits, effects, camera or spawn location; the
        // DEATH flag stops a second run.
        if (CheckChrFlag(ChrDefine.CHRFLAG.DEATH))
        {
            yield break;
        }

        SetChrFlag(ChrDefine.CHRFLAG.DEATH);
        SingletonByMonoBehaviour<BattleScoreManager>.Instance.CountUpDestroyedBase(OwnTeam);
        SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(200);
        FieldInterface.getInstance().CreateGeneralElement(OwnTeam);

        Status.RemoveEnchantAll();
        SystemBase<BaseController>.Instance.RemoveBase(this);
        Point.DestroyBuildPoint();
        gameObject.SetActive(false);
        SetBaseState(eBaseState.BROKEN);

        SingletonByMonoBehaviour<BattleUIManager>.Instance.Show_Target(BattleUIController.HideOption.SHOW_TARGET_INFO);

        yield break;
    }

    protected bool UpdateRotetoWeapon()
    {
        // Turns the weapon joints toward the AttackTarget's breast_j003 joint, or back to the
        // base's forward direction when there is no target, at most ChrDefine.BASE_LOCKON_TURN
        // degrees per second; returns true when aimed and false while still turning or already at
        // rest.
        var weapon = GetWeaposData(0);
        Transform weaponMuzzle = weapon.MuzzlePeek.transform;

        Vector3 selfDir;
        Vector3 weaponDir;

        float angle;
        float maxRotate;
        Quaternion resultRotation;
        Vector3 resultRotationEuler;

        if (AttackTarget == null)
        {
            // With no target and both joints at 0 degrees the weapon is at rest and nothing
            // changes.
            if (_RotetoWeaponX.transform.eulerAngles.x == 0)
            {
                if (_RotetoWeaponY.transform.eulerAngles.y == 0)
                {
                    return false;
                }
            }

            selfDir = transform.TransformDirection(Vector3.forward);
            weaponDir = weaponMuzzle.TransformDirection(Vector3.forward);
            angle = Vector3.Angle(weaponDir, selfDir);
            maxRotate = ChrDefine.BASE_LOCKON_TURN * Time.deltaTime;

            resultRotation = Quaternion.LookRotation(selfDir);
            resultRotationEuler = resultRotation.eulerAngles;
        }
        else
        {
            var target = ModelJointCashier.GetJoint(AttackTarget.gameObject, "breast_j003");
            // Direction from the muzzle to the target joint; LookRotation turns it into the
            // desired aim.
            selfDir = target.transform.position - weaponMuzzle.position;
           
            weaponDir = weaponMuzzle.TransformDirection(Vector3.forward);
            angle = Vector3.Angle(weaponDir, selfDir);
            maxRotate = ChrDefine.BASE_LOCKON_TURN * Time.deltaTime;

            resultRotation = Quaternion.LookRotation(selfDir);
            resultRotationEuler = resultRotation.eulerAngles;

            // Counts as aimed when the X joint's world Euler x and y are each within 0.1 degrees
            // of the desired angles.
            if (_RotetoWeaponX.transform.eulerAngles.x >  resultRotationEuler.x - 0.1f &&
                _RotetoWeaponX.transform.eulerAngles.x < resultRotationEuler.x + 0.1f &&
                _RotetoWeaponX.transform.eulerAngles.y > resultRotationEuler.y - 0.1f &&
                _RotetoWeaponX.transform.eulerAngles.y < resultRotationEuler.y + 0.1f)
            {
                return true;
            }
        }

        // The angle is measured between the muzzle's forward and the desired direction; if this
        // frame's allowance covers it, the joints snap to the target angles.
        if (angle <= maxRotate)
        {
            _RotetoWeaponX.transform.SetEulerAnglesX(resultRotationEuler.x);
            _RotetoWeaponY.transform.SetEulerAnglesY(resultRotationEuler.y);
            return true;
        }
        // Otherwise the joints slerp a fraction rate of the way. Example: angle 30 and maxRotate 3
        // give rate 0.1, so they move a tenth of the way from their current angles toward the
        // desired rotation.
        var rate = maxRotate / angle;
        Vector3 setEulerAngles =  new Vector3(
            _RotetoWeaponX.transform.eulerAngles.x,
            _RotetoWeaponY.transform.eulerAngles.y,
            0);
        resultRotationEuler = Quaternion.Slerp(
            Quaternion.Euler(setEulerAngles), 
            resultRotation, rate).eulerAngles;

        _RotetoWeaponX.transform.SetEulerAnglesX(resultRotationEuler.x);
        _RotetoWeaponY.transform.SetEulerAnglesY(resultRotationEuler.y);

        return false;
    }

    /// <summary>
    /// 攻撃処理のUpdate
    /// </summary>
    public void UpdateAttack()
    {
        if (!BattleProcessController.IsBattleMain)
        {
            return;
        }

        // The attack-disable flags block both firing and weapon turning.
        if (CheckChrFlag(
            ChrDefine.CHRFLAG_ATTACKDISABLE.ATTACK_DISABLE_ALL
            | ChrDefine.CHRFLAG_ATTACKDISABLE.ATTACK_DISABLE_MAIN))
        {
            return;
        }

        if (AttackTarget != null)
        {
            // AttackTime adds up frame time; with AttackInterval 2 the weapon fires on the first
            // frame where the total reaches 2, then restarts from 0, and that firing frame skips
            // turning.
            AttackTime += Time.deltaTime;
            if (AttackTime >= AttackInterval)
            {
                AttackTime = 0;
                GetWeaposData(0).Exec(AttackTarget);
                return;
            }
        }
        else
        {
            // Without a target the timer resets, so a new target always waits a full interval
            // before the first shot.
            AttackTime = 0;
        }

        UpdateRotetoWeapon();
    }

    /// <summary>
    /// Photon同期データの受信
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="parametar"></param>
    public override void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, params string[] parametar)
    {
        // A Death message raises the local player's full-burst gauge from the current HitPoint
        // when they share this base's team; every message type then goes on to the base class.
        switch (_type)
        {
            case PhotonSyncObject.SyncDataType.Death:
                if (ObjectPlayer.Instance.PlayableChar.OwnTeam == OwnTeam)
                {
                    ObjectPlayer.Instance.PlayableChar.OnRecoveryFB(
                        UtilityGame.CalcOfRiseFullBurstDueToDamage(ref _AccumulationDamageByFB, HitPoint),
                        false);
                }
                break;
        }
        base.ReceiveSyncData(_type, parametar);
    }
}
