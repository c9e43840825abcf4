
/*
 * Runs a shooting weapon that fires its motion's shot frame through the lock-on list, and can own
 * a guided sub-weapon that picks and shoots its own target. When the status names a sub-weapon,
 * SetUp builds a child GuidedSubWeapon from JSON-loaded settings and finds a joint transform to
 * aim. Each Update first runs SearchTarget, which chooses the nearest hostile player or unit in a
 * circle ahead of the owner and hands it to the sub-weapon. It then runs UpdateRotateWeapon, which
 * turns that joint toward the target or back to a rest pitch. The rest of Update follows the same
 * lock-on pruning and reload and reuse countdowns as ShootingWeapon, while the sub-weapon fires by
 * itself once its interval passes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// 射撃制御兵装
/// </summary>
public class ShootingWeapon_GJTO
    : WeaponBulletBase
{
    /// <summary>
    /// Null when the status has no sub-weapon id. SearchTarget and UpdateRotateWeapon then return
    /// without doing anything.
    /// </summary>
    private GuidedSubWeapon _SubWeapon = null;

    /// <summary>
    /// Joint found by the name "missile_j104" during SetUp. Only its X euler angle is changed.
    /// </summary>
    private Transform _RotateWeaponX = null;

    /// <summary>
    /// Target chosen by SearchTarget each frame. Null when nothing is in range.
    /// </summary>
    private CharacterCore _Target = null;

    /// <summary>
    /// Unlike ShootingWeapon there is no weapon-kind or character-type filter. Only a missing
    /// firing motion skips building the callbacks.
    /// </summary>
    public override void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        base.SetUp(_owner, _data);

        // サブ兵装の生成
        if (!_data.SubWeaponId.IsNullOrEmpty())
        {
            // The sub-weapon is added as a component on a new child object named SubWeapon.
            GameObject subObj = new GameObject("SubWeapon");
            subObj.SetParent(gameObject, false);

            // The sub-weapon's status, ballistic and hit-trigger settings are all looked up by id
            // from JSON-loaded tables. Ballistic and HitTrigger are assigned only after SetUp has
            // run.
            WeaponStatus subWeaponStatus = new WeaponStatus(ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));

            // スクリプト拡張
            _SubWeapon = subObj.AddComponent<GuidedSubWeapon>();
            _SubWeapon.SetUp(_owner, subWeaponStatus);

            _SubWeapon.Ballistic = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(subWeaponStatus.Ballistic);
            _SubWeapon.HitTrigger = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(subWeaponStatus.HitTrigger);

            _RotateWeaponX = gameObject.GetComponentFromTarget<Transform>("missile_j104", false, true);
        }

        // 発射モーションがないものは入らない
        if (Status.MotionName == MotionTag.NONE)
        {
            return;
        }

        // 発射コールバック
        CreateCallback = new ActionByCallback<CharacterCore>(Owner.AttackSetting.ShotFrame[_data.MotionName.ToString()], 999999.0f);
        // Shoots one locked target per elapsed lock-on delay, or fires untargeted when nothing is
        // locked. It returns false once the list is used up or CanExecute fails. No turn-motion
        // variant is registered here.
        CreateCallback.Callback = delegate (ActionBase<CharacterCore> action, CharacterCore chr)
        {
            _LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (0.0f >= _LockonDelayTime)
            {
                _LockonDelayTime = _LockonDelay;
                int cnt = _LockOnList.Count;
                if (0 >= cnt)
                {
                    // 弾生成
                    CreateBullet(null, false);
                    PlayFireSE();
                    
                    // ロックオンしていないので次はない
                    return false;
                }

                // 実はここには来ないはずだが…
                if (cnt <= _LockonIndex)
                {
                    LockonTarget_ReleaseAll();
                    return false;
                }

                // 弾生成
                CreateBullet(_LockOnList[_LockonIndex], false);
                PlayFireSE();

                _LockonIndex++;
                if (cnt <= _LockonIndex || false == CanExecute())
                {
                    LockonTarget_ReleaseAll();
                    return false;
                }
            }

            return true;
        };

        // モーションの終了コールバック
        _owner.Motion.AddEndActionCallback(Status.MotionName, delegate (CharacterCore chr)
        {
            // Skips PostExecute when the character or its current weapon is missing.
            if(null == chr || null == chr.CurrentWeapon){return;}
            
            chr.CurrentWeapon.PostExecute();
        });

        // フレームがきたら消滅させる
        CreateCallback.DestroyedAfterCall = true;
    }

    /// <summary>
    /// Same rule as ShootingWeapon: no reload may be running, and the magazine must hold at least
    /// one round.
    /// </summary>
    public override bool CanExecute()
    {
        // リロード時間中
        if (0.0f < ReloadTime)
        {
            return false;
        }

        // マガジンが 0以下 なら
        if (0 >= MagazineCount)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Has no Base-owner check and does not turn toward locked targets. The motion branch assigns
    /// UnitTarget and calls LookAndCreate directly.
    /// </summary>
    public override void Exec(CharacterCore _target = null)
    {
        // 実行不能なら
        if (false == CanExecute())
        {
            StopWeaponAnime();
            StopFireSE();

            return;
        }

        // When nothing is locked, this falls back to the target passed to Exec.
        System.Action<CharacterCore> callback = (CharacterCore chr) =>
        {
            _LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (0.0f >= _LockonDelayTime)
            {
                _LockonDelayTime = _LockonDelay;
                int cnt = _LockOnList.Count;
                if (0 >= cnt)
                {
                    // 弾生成
                    CreateBullet(_target, false);
                    PlayFireSE();

                    return;
                }

                // 弾生成
                CreateBullet(_LockOnList[_LockonIndex], false);
                PlayFireSE();

                _LockonIndex++;
                if (cnt <= _LockonIndex || false == CanExecute())
                {
                    LockonTarget_ReleaseAll();
                    return;
                }
            }

            return;
        };

        // 発射モーションまたは発射アクションがない場合(進化がない通常)
        if (Status.MotionName == MotionTag.NONE)
        {
            // 弾生成
            PlayFireSE();
            PlayWeaponAnime();

            // Immediate path: one bullet at the passed target, then PostExecute right away.
            CreateBullet(_target, false);
            PostExecute();
        }
        else
        {
            // ロックオン可能な兵装 又は プレイヤーの場合は外部指定の敵を受けっとと
            // 仕様変更：プレイヤーも進化は外部指定の敵を使用しない
            UnitTarget = _target;

            // Resets the volley to the first locked target before the shot callback reads it.
            _LockonIndex = 0;

            System.Action LookAndCreate = () =>
            {
                PlayWeaponAnime();

                // 発射モーションがあるもの
                if (Status.MotionName != MotionTag.NONE)
                {
                    Owner.Motion.SetAction(Status.MotionName, CreateCallback);

                    // モーションの実行
                    PlayMotion();
                }
                else // 発射モーションがない場合
                {
                    // 弾生成
                    callback(Owner);
                }

                // 撃ち終わった瞬間にマガジンが0以下なら故障させる
                if (0 > MagazineCount)
                {
                    IsFailure = true;

                    StopFireSE();
                }
            };

            // A count below zero, not merely zero, sets IsFailure and stops the fire sound.
            LookAndCreate();
        }
    }

    public override void Terminate()
    {
        // 普通に終了
        base.Terminate();

        // モーション停止
        StopWeaponAnime();

        // 押しっぱなし出なければ停止
        if (Status.CanPress)
        {
            StopFireSE();
        }

        // ロックオン解除
        LockonTarget_ReleaseAll();
    }

    // GJ TO Shooting Weapon の 武器を回転させる
    protected bool UpdateRotateWeapon()
    {
        // Rotates _RotateWeaponX by a limited step per frame. It turns toward the target's breast
        // joint, or toward an X of 18 degrees when there is no target. It returns true once aimed,
        // and returns false without turning while the owner's motion tag is anything but NONE.
        if (null == _SubWeapon || null == _RotateWeaponX)
        {
            return false;
        }
        if (Owner.Motion.PlayMotionTag != MotionTag.NONE)
        {
            return false;
        }

        Transform pivot1 = _SubWeapon.MuzzlePeek.transform;
        Vector3 targetDir, vec1;
        float angle, step;
        Quaternion targetRotation;
        Vector3 e;

        if (null == _Target)
        {
            // 対象がなければ自機の縦方向を向く
            // もう対象の向きになっていたら終わり
            Vector3 eA = _RotateWeaponX.transform.eulerAngles;
            if (eA.x == 342.0f)
            {
                return false;
            }

            // The angle is measured between the muzzle's forward and this weapon's forward, while
            // the rotation goal is a fixed 18 degree X.
            targetDir = transform.TransformDirection(Vector3.forward);
            vec1 = pivot1.TransformDirection(Vector3.forward);

            angle = Vector3.Angle(vec1, targetDir);

            // Uses Unity's Time.deltaTime rather than the battle delta time. For example, a turn
            // rate of 90 degrees per second at 1/60 s gives a 1.5 degree step.
            step = ChrDefine.BASE_LOCKON_TURN * Time.deltaTime;

            targetRotation = Quaternion.Euler(new Vector3(18.0f, 0f, 0f));

            e = targetRotation.eulerAngles;
        }
        else
        {
            // 対象がいる場合は対象に向ける
            GameObject body = ModelJointCashier.GetJoint(_Target.gameObject, "breast_j003", 10);
            targetDir = body.transform.position - pivot1.position;
            vec1 = pivot1.TransformDirection(Vector3.forward);

            angle = Vector3.Angle(vec1, targetDir);

            step = ChrDefine.BASE_LOCKON_TURN * Time.deltaTime;

            targetRotation = Quaternion.LookRotation(targetDir);

            e = targetRotation.eulerAngles;

            // 既に対象の向きになっていたら終わり
            Vector3 eA = _RotateWeaponX.transform.eulerAngles;
            // Counts as aimed when the X angle is within 0.1 degrees of the goal. For example, a
            // goal of 15.0 accepts 14.91 to 15.09.
            if (eA.x < e.x + 0.1f && e.x - 0.1f < eA.x)
            {
                return true;
            }
        }

        // 回転毎に反転しないように
        if (angle <= step)
        {
            // When the remaining angle fits in one step, for example 1.2 degrees against a 1.5
            // degree step, the joint snaps straight to the goal X.
            _RotateWeaponX.transform.SetEulerAnglesX(e.x);

            return true;
        }

        // gap is the fraction of the remaining angle covered this frame. For example, a step of
        // 1.5 over an angle of 30 gives 0.05, so Slerp moves 5% of the way. The current rotation
        // is built from X alone, and only the result's X is written back.
        float gap = step / angle;

        // 回転
        Vector3 current = new Vector3(_RotateWeaponX.transform.eulerAngles.x, 0.0f, 0.0f);
        e = Quaternion.Slerp(Quaternion.Euler(current), targetRotation, gap).eulerAngles;
        _RotateWeaponX.transform.SetEulerAnglesX(e.x);

        return false;
    }

    // 誘導兵器用ターゲット検索
    protected void SearchTarget()
    {
        // Picks the target in two passes: the nearest hostile player inside a circle ahead of the
        // owner, then the nearest hostile unit in the same circle. The closer of the two to the
        // owner is kept. The result, even null, is copied to the sub-weapon each call.
        if (null == _SubWeapon)
        {
            return;
        }
        List<CharacterCore> targetList = new List<CharacterCore>();
        foreach (PlayerCore target in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Owner.HostileTeam))
        {
            if (target.CheckChrFlag(0x260206u))
            {
                continue;
            }

            // Each player's search circle shrinks with that player's SearchTelmerioDisturbance.
            // For example, a firing range of 40 and a disturbance of 0.25 give radius 20 × 0.75 =
            // 15, centred 15 ahead of the owner.
            float range = _SubWeapon.Status.FiringRange / 2 * (1 - target.SearchTelmerioDisturbance);

            FindRangeInTargetController.Position = Owner.transform.position + Owner.transform.forward * range;
            FindRangeInTargetController.Range = range;

            // 範囲内にいるものを候補にする
            if (FindRangeInTargetController.IsTargetInRange<PlayerCore>(target))
            {
                targetList.Add(target);
            }
        }
        if (0 < targetList.Count)
        {
            // The nearest candidate is then picked with the full half-range circle, not the
            // per-player shrunken one.
            FindRangeInTargetController.Position = Owner.transform.position + Owner.transform.forward * _SubWeapon.Status.FiringRange / 2;
            FindRangeInTargetController.Range = _SubWeapon.Status.FiringRange / 2;

            // ターゲットの中で一番近い物を探す
            FindRangeInTargetController.FindNearestTargetInRange(ref _Target, targetList);
        }
        else
        {
            _Target = null;
        }

        CharacterUnit unit = null;
        CharacterCore nearestTarget = null;

        // Second pass over hostile units, using the same half-range circle ahead of the owner.
        FindRangeInTargetController.Position = Owner.transform.position + Owner.transform.forward * _SubWeapon.Status.FiringRange / 2;
        FindRangeInTargetController.Range = _SubWeapon.Status.FiringRange / 2;
        if (FindRangeInTargetController.FindNearestTargetInRange(
            ref unit,
            SystemBase<UnitController>.Instance.GetUnitList(Owner.HostileTeam)))
        {
            // ユニットとにキャラクターが格納されているので取り出す
            foreach (UnitCore u in unit.GetUnitArray())
            {
                // The first non-null member of the nearest unit stands for the whole unit.
                if (u == null)
                {
                    continue;
                }
                nearestTarget = u;
                break;
            }

            if (nearestTarget != null)
            {
                if (_Target == null)
                {
                    _Target = nearestTarget;
                }
                else if ((Owner.transform.position - _Target.transform.position).sqrMagnitude >
                        (Owner.transform.position - nearestTarget.transform.position).sqrMagnitude)
                {
                    // Squared distances are compared, and the unit member replaces the player only
                    // when it is strictly closer to the owner.
                    _Target = nearestTarget;
                }
            }
        }
        // This overwrites the target that the sub-weapon clears after each shot, so it gets a
        // target again on the next frame if one is in range.
        _SubWeapon._LockOnTarget = _Target;
    }

    /// <summary>
    /// Target search and joint rotation run before the Status null check, and are skipped only
    /// while paused or after the battle ends.
    /// </summary>
    protected override void Update()
    {
        if (BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish)
        {
            return;
        }

        // targetを探す(PlayerCore/UnitCoreからターゲットにできそうな物を探す)
        SearchTarget();

        // 武器を回転させる(Y軸固定)
        UpdateRotateWeapon();

        if (Status == null)
        {
            return;
        }

        // コルーチン更新
        if (Coroutine != null)
        {
            Coroutine.MoveNext();
        }

        // ロック中
        if (IsLockon)
        {
            // ロックオン兵器を所持してた敵が再配置されたのでロックオン解除(攻撃中に運んで下ろされると対象外になったのに攻撃中なため)
            if (Owner.CheckChrFlag(0x200206u))
            {
                LockonTarget_ReleaseAll();
                return;
            }

            // ロックオン中の相手が死んでいたら削除
            for (int i = 0; i < _LockOnList.Count; )
            {
                if (null == _LockOnList[i])
                {
                    // 死んだメンバーを除外する
                    _LockOnList.RemoveAt(i);
                }
                else
                {
                    if (_LockOnList[i].CheckChrFlag(0x200006u))
                    {
                        LockonTarget_ReleaseAt(_LockOnList[i]);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
        }

        // リロード中なら
        if (0.0f < ReloadTime)
        {
            ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (0.0f >= ReloadTime)
            {
                Reload();
            }
        }

        // 再使用待機中なら
        if (0.0f < ReuseTime)
        {
            ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (0.0f >= ReuseTime)
            {
                ReuseTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Sub-weapon that fires on its own at _LockOnTarget once _AttackInterval reaches
    /// WeaponCoolTimeRate.
    /// </summary>
    private class GuidedSubWeapon : GuidedWeapon
    {
        public CharacterCore _LockOnTarget = null;

        /// <summary>
        /// Starts at -1 and is reset to 0 after each shot. It grows only while a target is set.
        /// </summary>
        public float _AttackInterval = -1.0f;

        public override void Exec(CharacterCore _target = null)
        {
            // 実行不能なら
            if (false == CanExecute())
            {
                return;
            }

            // Fires one bullet at _LockOnTarget per elapsed lock-on delay, then clears the target
            // and restarts the interval.
            System.Action<CharacterCore> callback = (CharacterCore chr) =>
            {
                _LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
                if (0.0f >= _LockonDelayTime)
                {
                    _LockonDelayTime = _LockonDelay;

                    // 弾生成
                    CreateBullet(_LockOnTarget, false);
                    PlayFireSE();

                    _LockOnTarget = null;
                    _AttackInterval = 0.0f;
                }

                return;
            };

            // ロックオン可能な兵装 又は プレイヤーの場合は外部指定の敵を受けっとと
            // 仕様変更：プレイヤーも進化は外部指定の敵を使用しない
            UnitTarget = _target;

            // UnitTarget and the lock-on index are reset the same way as in the outer weapon's
            // Exec.
            _LockonIndex = 0;

            System.Action LookAndCreate = () =>
            {
                PlayWeaponAnime();

                // 発射モーションがあるもの
                if (Status.MotionName != MotionTag.NONE)
                {
                    Owner.Motion.SetAction(Status.MotionName, CreateCallback);

                    // モーションの実行
                    PlayMotion();
                }
                else // 発射モーションがない場合
                {
                    // 弾生成
                    callback(Owner);
                }

                // 撃ち終わった瞬間にマガジンが0以下なら故障させる
                if (0 > MagazineCount)
                {
                    IsFailure = true;

                    StopFireSE();
                }
            };

            LookAndCreate();
        }

        protected override void Update()
        {
            // Base updating runs first, then the self-firing timer.
            base.Update();

            AttackUpdate();
        }

        private void AttackUpdate()
        {
            if (BattleSystemManager.IsPause)
            {
                return;
            }

            if (BattleSystemManager.IsBattleFinish)
            {
                return;
            }

            if (null == _LockOnTarget)
            {
                return;
            }

            // No time is accumulated while the owner has any of the checked character flags.
            if (Owner.CheckChrFlag(0x1084u))
            {
                return;
            }

            // Accumulates battle time. For example, a cool time rate of 2 means Exec is tried
            // about 2 seconds after the last shot. If CanExecute fails, Exec returns early, so the
            // interval keeps growing and the next frame tries again.
            _AttackInterval += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (_AttackInterval >= WeaponCoolTimeRate)
            {
                Exec();
            }
        }
    }
}
