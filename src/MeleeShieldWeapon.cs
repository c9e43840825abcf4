/*
 * Dash melee attack that moves the owner forward a set distance over the motion's frames, damages
 * each character in range once, and raises a child shield while it runs. SetUp creates a
 * MeleeSubShield on a child object when SubWeaponId is set, reads the move length and the start
 * and end frames for the motion, and registers a per-frame move callback and an end-of-motion
 * callback. The move callback spreads the remaining distance over the frames left until the end
 * frame, and stops when the distance is covered, a linecast blocks the move, or the owner is
 * flagged or pulled. The end callback finishes the weapon and covers any distance still owed after
 * a successful dash. Exec, guarded by _Executing, spends the cost, plays the motion, starts the
 * shield and adds a tolerance; Terminate removes the tolerance and, only while executing, ends the
 * shield. _NowMoveLenge, _IsMoveSuccess and _Executing are shared across all of these.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class MeleeShieldWeapon : WeaponBase
{
    private Vector3 mMoveVec;

    private bool _StartGuide;
    private ParticleController _MeleeGuide;
    private float _NowMoveLenge;
    private float _MoveLenge;
    private float _MoveEndFrame;
    /// <summary>
    /// Public because the hit check reads it through the owner's current weapon, cast to this type.
    /// </summary>
    public List<uint> _AttackedList = new List<uint>();
    /// <summary>
    /// Created only in SetUp, and only when the weapon data names a SubWeaponId.
    /// </summary>
    private MeleeSubShield _SubWeapon;
    /// <summary>
    /// Set when the dash ends by finishing or by being blocked; the end callback reads it to decide
    /// whether to cover the leftover distance.
    /// </summary>
    private bool _IsMoveSuccess;
    /// <summary>
    /// Guards Exec against running again, and lets Terminate end the shield once per execution.
    /// </summary>
    private bool _Executing;

    private void AttackHitProcess()
    {
        if (Owner.CurrentWeapon == null) return;
        if (!Owner.CheckChrFlag((uint)CharacterCore.Flag.MELEE_ENABLE)) return;
        if (!Owner.CheckCharacterOnJudgeRange(FiringRange)) return;

        // 当たり判定
        var weapon = Owner.CurrentWeapon as MeleeShieldWeapon;
        if (weapon == null) return;
        foreach (var chr in Owner.TargetObjList)
        {
            if (weapon._AttackedList.Contains(chr.UniqueID)) continue;
            PlayHitParticle(chr.gameObject);
            // A boost medal is given when the damage from GetDamageAddRate would bring hit points
            // to zero or below, for example 30 HP against 35 damage.
            if (chr.HitPoint - UtilityGame.GetDamageAddRate(Owner, chr, weapon) <= 0)
            {
                SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Owner, chr);
            }
            // Knockback points from the target toward the owner, flattened to the horizontal plane
            // and normalized.
            var normal = Owner.transform.position - chr.transform.position;
            normal.y = 0f;
            normal = normal.normalized;
            chr.OnDamage(Owner, weapon, normal, (int)(weapon.Status.KnockDown * weapon.Status.GetBoostCoef(weapon.Level, BoostCoefData.BoostStatusTarget.KnockDown)));
            weapon._AttackedList.Add(chr.UniqueID);
        }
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
            // The guide length here is the move length alone.
            _MeleeGuide.OffsetScale = new Vector3(0f, 0f, this._MoveLenge);
        }
        else if (_MeleeGuide != null)
        {
            _MeleeGuide.Stop();
        }
    }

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

        // シールド設定
        if (!string.IsNullOrEmpty(_data.SubWeaponId))
        {
            // The shield sits on a child object, and its status is looked up by SubWeaponId
            // through ILoadJsonUserDefault<WeaponStatus>.
            var subWeaponObj = new GameObject("SubWeapon");
            subWeaponObj.SetParent(this.gameObject, false);
            _SubWeapon = subWeaponObj.AddComponent<MeleeSubShield>();
            _SubWeapon.SetUp(_owner, ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));
        }

        // キャラクターの移動距離を格納
        this._MoveLenge = _owner.AttackSetting.MelleMoveLength[_data._MotionName];
        this._MoveEndFrame = _owner.AttackSetting.MeleeMoveEndFrame[_data._MotionName];
        this._IsMoveSuccess = false;

        // The move callback starts at the MeleeMoveStartFrame entry for this motion.
        var callback = new ActionByCallback<CharacterCore>(
            (float)_owner.AttackSetting.MeleeMoveStartFrame[_data._MotionName], 99999f);
        var self = this;
        callback.Callback = (action, chr) =>
            {
                // Cleared each tick so that only a tick that ends the dash leaves it true.
                this._IsMoveSuccess = false;
                if (chr == null || chr.CurrentWeapon == null) return true;
                // Ticks are ignored while the owner's current weapon is a different weapon
                // instance.
                if (chr.CurrentWeapon.GetInstanceID() != self.GetInstanceID())
                {
                    return true;
                }
                var character = (PlayerCore)chr;
                // 移動しなければならない距離を求める
                var moveLenge = _MoveLenge - _NowMoveLenge;
                if (moveLenge <= 0)
                {
                    character.Mover.LandingToGround(Define._layer_Field);
                    _IsMoveSuccess = true;
                    return false;
                }
                // The dash is cancelled when the owner matches this mask or is being pulled; it is
                // not marked as a success, so the end callback adds no extra move.
                if (character.CheckChrFlag(524806u) || character.IsPull)
                {
                    Terminate();
                    return false;
                }

				// The remaining distance is split over the frames left, with at least one frame: a
				// move length of 6 with 2 already moved, end frame 20 and current frame 12 gives
				// 4/8 = 0.5 per tick, and from frame 19 onward the whole remainder goes in one
				// step.
				var AttackEndFrame = _MoveEndFrame - action.Controller.FrameTime;
                if (AttackEndFrame <= 1)
                {
                    AttackEndFrame = 1;  // 0以下は割れないので
                }
                var move = moveLenge / AttackEndFrame;
                if (move <= 0f) move = 0.1f;
                mMoveVec = chr.transform.forward * move;
                // A step that would overshoot moves exactly the remaining distance, lands the
                // owner and ends the attack.
                if (_NowMoveLenge + move > _MoveLenge)
                {
                    mMoveVec = chr.transform.forward * (moveLenge);
                    _NowMoveLenge = _MoveLenge;
                    character.Mover.MoveCheckLinecast(moveLenge, Define._layer_Field);
                    character.Mover.LandingToGround(Define._layer_Field);
                    Terminate();
                    _IsMoveSuccess = true;
                    return false;
                }
                _NowMoveLenge += move;

                // 移動
				var res = character.Mover.MoveCheckLinecast(move, Define._layer_Field);
                if (!res)
                {
                    character.Mover.LandingToGround(Define._layer_Field);
                    _IsMoveSuccess = true;
                }
                return res;
            };

        // Runs when the motion ends: it finishes this weapon, then covers any distance still owed.
        _owner.Motion.AddEndActionCallback(
            this.Status.MotionName, (chr) =>
            {
                if (chr == null || chr.CurrentWeapon == null)
                {
                    return;
                }

                if (chr.CurrentWeapon.GetInstanceID() != self.GetInstanceID())
                {
                    return;
                }
                chr.CurrentWeapon.PostExecute();
                // PostExecute runs before Terminate, which resets _Executing and ends the shield.
                Terminate();

                var c = (PlayerCore)chr;

				//念の為、移動終了時には着地処理をしておく
                c.Mover.LandingToGround(Define._layer_Field);
                // Only a dash that finished or was blocked gets the catch-up move; a cancelled
                // dash does not.
                if (!_IsMoveSuccess)
                {
                    return;
                }
                _IsMoveSuccess = false;

                if (c.CheckChrFlag(524806u) || c.IsPull)
                {
                    return;
                }

				//移動予定距離と移動後の距離差を移動する
                if (_MoveLenge <= _NowMoveLenge)
                {
                    return;
                }
                c.Mover.MoveCheckLinecast(_MoveLenge - _NowMoveLenge, Define._layer_Field);
                return;
            }
        );

        // The move callback is attached to this weapon's own motion.
        _owner.Motion.SetAction(Status.MotionName, callback);
    }

    public override void Exec(CharacterCore _target = null)
    {
        // A second Exec during a dash is ignored and costs nothing.
        if (_Executing)
        {
            return;
        }

        if (!UseCost())
        {
            return;
        }
        _Executing = true;

        _AttackedList.Clear();
        _NowMoveLenge = 0f;

        PlayFireSE();
        PlayMotion();


        // The shield starts with every successful Exec.
        _SubWeapon.Exec(null);

        if (!string.IsNullOrEmpty(this.Status.ToleranceId2))
        {
            // This tolerance lasts until Terminate removes it.
            this.Owner.Status.AddTolerance(this.Status.ToleranceId2);
        }
    }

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
        if (EnergyCost > 0)
        {
            Owner.Energy = Owner.MaxEnergy;
        }
        base.LevelUp();
    }

    public override void Terminate()
    {
        if (!string.IsNullOrEmpty(this.Status.ToleranceId2))
        {
            // The tolerance is removed before the _Executing check, so it is removed even when
            // this weapon is not executing.
            this.Owner.Status.RemoveTolerance(this.Status.ToleranceId2);
        }

        base.Terminate();

        // The shield is ended only by the first Terminate of an execution; later calls return
        // here.
        if (!_Executing)
        {
            return;
        }
        _Executing = false;
        

        // シールド
        _SubWeapon.Terminate();
    }

    protected void Update()
    {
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

        // 使用不可
        if (ReuseTime > 0f)
        {
            ReuseTime = ReuseTime - (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (ReuseTime <= 0f) ReuseTime = 0f;
        }

        // If the owner matches this mask mid-dash, the attack is marked as failed.
        if (_Executing && Owner.CheckChrFlag(524806u))
        {
            IsFailure = true;
        }
    }


    /// <summary>
    /// Turns on the child shield and sets the owner's melee-shield flag.
    /// </summary>
    public void EnabledMeleeShield()
    {
        _SubWeapon.EnabledShield();
        Owner.SetChrFlag((uint)CharacterCore.Flag.ON_ENCHANT_MELEE_SHIELD);
    }

    /// <summary>
    /// Turns off the child shield and clears the owner's melee-shield flag.
    /// </summary>
    public void DisabledMeleeShield()
    {
        _SubWeapon.DisabledShield();
        Owner.ClrChrFlag((uint)CharacterCore.Flag.ON_ENCHANT_MELEE_SHIELD);
    }

    /// <summary>
    /// Shield controlled by the parent weapon. Its Update is empty, so any per-frame work from
    /// ShieldWeapon does not run here.
    /// </summary>
    private class MeleeSubShield : ShieldWeapon
    {
        public MeleeSubShield()
        {
        }

        public override void Exec(CharacterCore _target = null)
        {
            if (_Executing)
            {
                return;
            }

            // シールド展開
            Owner.ClrChrFlag((uint)CharacterCore.Flag.MELEE_DISABLE);
            Owner.SetChrFlag((uint)CharacterCore.Flag.ON_ENCHANT_MELEE_SHIELD);

            // SE再生
            SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(Owner.gameObject, Status.FireSE);

            

            // If an enchant is set, it targets the owner and is executed.
            if (Enchant != null)
            {
                Enchant.SetTarget(Owner, false);
                Enchant.ExecuteEnchant();
            }
            // The continuation time is reset and _Executing blocks any repeat start.
            _ContinuationTime = 0f;
            _Executing = true;
        }

        public override void Terminate()
        {
            // シールド解除
            Owner.ClrChrFlag((uint)CharacterCore.Flag.ON_ENCHANT_MELEE_SHIELD);
            Owner.SetChrFlag((uint)CharacterCore.Flag.MELEE_DISABLE);

            base.Terminate();
        }

        protected override void Update()
        {
        }
    }
}
