/*
 * Melee attack that damages each character in range once per swing and can drag one
 * CharacterType.Telmerio target toward the attacker. Exec spends the cost, resets the per-swing
 * state and plays the motion. ShearchAttackTarget and ShearchPullTarget only raise flags; Update
 * then runs hit detection and the pull each frame while the owner's current motion is this
 * weapon's motion. AttackHitProcess records every hit ID in _AttackedList and keeps the nearest
 * eligible character as _PullChar. PullProcess then cancels that character's weapon, sets up a
 * Bezier move ending three units in front of the owner, and sends the move over Photon sync.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class MeleePullWeapon : WeaponBase
{
    private Vector3 mMoveVec;

    private bool _StartGuide;
    private ParticleController _MeleeGuide;
    private float _NowMoveLenge;
    private float _MoveLenge;
    private float _MoveEndFrame;
    private PlayerCore _PullChar;
    /// <summary>
    /// IDs of characters already hit in this swing. The field is public because the hit check reads
    /// it through the owner's current weapon, cast to this type.
    /// </summary>
    public List<uint> _AttackedList = new List<uint>();
    private bool _IsSerachAttackTarget = false;
    private bool _IsSearchPullTarget = false;

    public PlayerCore PullChar
    {
        get
        {
            return this._PullChar;
        }
        set
        {
            this._PullChar = value;
        }
    }

    /// <summary>
    /// Does nothing unless the owner has a current weapon, melee is enabled, and the pull judge
    /// range measured from MuzzlePeek over FiringRange finds characters.
    /// </summary>
    private void AttackHitProcess()
    {
        if (Owner.CurrentWeapon == null) return;
        if (!Owner.CheckChrFlag((uint)CharacterCore.Flag.MELEE_ENABLE)) return;
        if (!Owner.CheckCharacterOnJudgeRangePull(MuzzlePeek, FiringRange)) return;

        // 当たり判定
        var weapon = Owner.CurrentWeapon as MeleePullWeapon;
        // The list and status used below belong to the owner's current weapon, which must itself
        // be a MeleePullWeapon.
        if (weapon == null) return;
        foreach (var chr in Owner.TargetObjList)
        {
            // Update calls this every frame during the motion, so this check keeps each character
            // from taking damage more than once per swing.
            if (weapon._AttackedList.Contains(chr.UniqueID)) continue;
            PlayHitParticle(chr.gameObject);

            // The boost medal is awarded before OnDamage runs, based on whether IsDeath judges
            // this hit fatal.
            if (UtilityGame.IsDeath(Owner, chr, weapon))
            {
                SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Owner, chr);
            }

            // The knockback normal is flattened to horizontal: an owner at (0,5,0) and a target at
            // (3,0,4) give (-3,5,-4), then (-3,0,-4), then (-0.6,0,-0.8).
            var normal = Owner.transform.position - chr.transform.position;
            normal.y = 0f;
            normal = normal.normalized;
            chr.OnDamage(Owner, weapon, normal, (int)(weapon.Status.KnockDown * weapon.Status.GetBoostCoef(weapon.Level, BoostCoefData.BoostStatusTarget.KnockDown)));
            weapon._AttackedList.Add(chr.UniqueID);

            // Characters matching this mask, BOSS_RANK_X characters, and any type other than
            // Telmerio are damaged but never become pull candidates.
            if (chr.CheckChrFlag(270540806u))
            {
                continue;
            }
            if (chr.CheckChrFlag((uint) (CharacterCore.Flag.BOSS_RANK_X))) continue;
            if (chr.CharType != CharacterCore.CharacterType.Telmerio) continue;

            // 見つからない場合はこの時点で代入できるようにしておく
            if (_PullChar != null)
            {
                // 距離で比較
                var lastTargetVecLen = Owner.transform.position - _PullChar.transform.position;
                var nowTargetVecLen = Owner.transform.position - chr.transform.position;
                // 現在のターゲットが近い場合は判定無し
                if (lastTargetVecLen.sqrMagnitude <= nowTargetVecLen.sqrMagnitude) continue;
            }
            _PullChar = chr as PlayerCore;
        }
        if(_PullChar == null) return;
        // A pull target is kept only if IsNetCommunicateSelfPlayer is true for it, and only while
        // it is still alive.
        if (!_PullChar.IsNetCommunicateSelfPlayer())
        {
            _PullChar = null;
            return;
        }
        if (_PullChar.IsDeath) _PullChar = null;
    }

    /// <summary>
    /// Runs once per target, because setting IsPull below makes later calls return at the second
    /// check.
    /// </summary>
    private void PullProcess()
    {
        if (_PullChar == null) return;
        if (_PullChar.IsPull) return;
        if (_PullChar.IsDeath || _PullChar.CheckChrFlag((uint) CharacterCore.Flag.BOSS_RANK_X))
        {
            _PullChar = null;
            return;
        }
        // The pulled character's own attack is ended and marked as failed before it is moved.
        if (_PullChar.CurrentWeapon != null)
        {
            _PullChar.CurrentWeapon.Terminate();
            _PullChar.CurrentWeapon.IsFailure = true;
            _PullChar.CurrentWeapon = null;
        }
        _PullChar.IsPull = true;
        // A MoveStop sync is sent first. The Bezier then runs from the target's position to three
        // units in front of the owner, with one control point at that end position lowered to y=0.
        _PullChar.SendPhotonSyncData(PhotonSyncObject.SyncDataType.MoveStop);
        _PullChar.DownMoveBezier.ClearControl();
        _PullChar.DownMoveBezier.StartPos = _PullChar.transform.position;
        _PullChar.DownMoveBezier.EndPos = Owner.transform.position + Owner.transform.forward * 3.0f;
        var ctrlPos = _PullChar.DownMoveBezier.EndPos;
        ctrlPos.y = 0f;
        _PullChar.DownMoveBezier.AddControlPosition(ctrlPos);
        _PullChar.DownMoveTime = BattleDefine.DOWN_MOVE_TIME;
        _PullChar.InitTurnMoveInfo();

        // The offset from the target to the end point: with the owner at the origin facing +z and
        // the target at (0,0,10), it is (0,0,-10)+(0,0,3) = (0,0,-7).
        var param = Owner.transform.position - _PullChar.transform.position + Owner.transform.forward * 3.0f;

        _PullChar.SendPhotonSyncData(PhotonSyncObject.SyncDataType.MeleePull,
            _PullChar.UniqueID, param, this.Status.LifeTime);
        // LifeTime is used both as the synced duration and as the local pull lock time.
        _PullChar.PullLockTime = this.Status.LifeTime;
    }

    /// <summary>
    /// Only raises the flag; Update does the hit check while the motion plays.
    /// </summary>
    private void ShearchAttackTarget()
    {
        _IsSerachAttackTarget = true;
    }

    private void ShearchPullTarget()
    {
        _IsSearchPullTarget = true;
    }

    protected override void SetActiveWeaponGuide(bool active)
    {
        _StartGuide = active;
        if (_StartGuide)
        {
            if (!Owner.IsNetCommunicateSelfPlayer())
            {
                return;
            }
            _MeleeGuide = ParticleManager.View(this.gameObject, "EHC_MeleeGuide");
            // The guide is shown only for the local player, and its length is the move length plus
            // half the firing range, for example 4 + 6/2 = 7.
            _MeleeGuide.OffsetScale = new Vector3(0f, 0f, this._MoveLenge + Status.FiringRange / 2f);
        }
        else if (_MeleeGuide != null)
        {
            _MeleeGuide.Stop();
        }
    }

    /// <summary>
    /// Non-player owners and infinite-energy weapons can always fire. Otherwise the energy must
    /// cover the cost: Energy 10 with cost 10 leaves 0 and is allowed, but cost 11 is refused.
    /// </summary>
    public override bool CanExecute()
    {
        // プレイヤー以外は無限に使用可能
        if (Owner.IsPlayer == false) return true;
        if (EnergyInfinite) return true;

        var energy = Owner.Energy - EnergyCost;
        if (energy < 0)
        {
            return false;
        }
        return true;
    }

    public override void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        base.SetUp(_owner, _data);

        // キャラクターの移動距離を格納
        this._MoveLenge = _owner.AttackSetting.MelleMoveLength[_data._MotionName];
        // The captured self lets the end callback check, through Unity's overloaded null test,
        // that this component has not been destroyed.
        var self = this;

        _owner.Motion.AddEndActionCallback(
            this.Status.MotionName, (chr) =>
            {
                if (self == null)
                {
                    return;
                }
                self.PostExecute();
            }
        );
    }

    public override void Exec(CharacterCore _target = null)
    {
        // If the cost cannot be paid, nothing happens and the per-swing state stays as it was.
        if (!UseCost())
        {
            return;
        }

        // 変数リセット
        _PullChar = null;
        _AttackedList.Clear();
        _NowMoveLenge = 0f;
        _IsSerachAttackTarget = false;
        _IsSearchPullTarget = false;

        PlayFireSE();
        PlayMotion();
    }

    /// <summary>
    /// Unlike Exec, this leaves _PullChar and the search flags untouched and plays no fire sound.
    /// </summary>
    public override void ExecSync(string data = null)
    {
        if (!UseCost())
        {
            return;
        }
        _AttackedList.Clear();
        _NowMoveLenge = 0f;
        PlayMotion();
    }

    public override void LevelUp()
    {
        // A weapon with an energy cost refills the owner's energy when it levels up.
        if (EnergyCost > 0)
        {
            Owner.Energy = Owner.MaxEnergy;
        }
        base.LevelUp();
    }


    public override void Terminate()
    {
        // The base cleanup runs first, then the per-swing state is reset, just as Exec resets it.
        base.Terminate();

        // 変数リセット
        _PullChar = null;
        _AttackedList.Clear();
        _NowMoveLenge = 0f;
        _IsSerachAttackTarget = false;
        _IsSearchPullTarget = false;
    }

    protected void Update()
    {
        // Skips the whole update while either battle singleton is missing.
        if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance()
            || !SingletonByMonoBehaviour<TimeController>.HasInstance())
        {
            return;
        }

        // リロード
        if (ReloadTime > 0f)
        {
            ReloadTime = ReloadTime - (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (ReloadTime <= 0f) Reload();
        }

        // 再使用
        if (ReuseTime > 0f)
        {
            ReuseTime = ReuseTime - (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (ReuseTime <= 0f) ReuseTime = 0f;
        }

        // Hit checks and the pull run only while this weapon's motion is playing, but the timers
        // above keep running in any motion.
        if (Owner.Motion.PlayMotionTag != Status.MotionName) return;

        // 攻撃の当たり判定
        if (_IsSerachAttackTarget)
        {
            AttackHitProcess();
        }

        // 釣り上げる
        if (_IsSearchPullTarget)
        {
            PullProcess();
        }
    }
}
