
/*
 * Fires bullets from a shooting weapon, either at once or on a shot frame of the owner's firing
 * motion, stepping through the lock-on list one target per lock-on delay. SetUp builds two frame
 * callbacks (plain firing and firing while turning) and an end callback on the firing motion that
 * calls PostExecute. Exec chooses between immediate firing and motion-driven firing, and first
 * turns the owner toward the first locked target when one exists. The callbacks, Exec and Update
 * share _LockOnList, _LockonIndex and _LockonDelayTime, and Exec resets _LockonIndex to 0 before a
 * motion starts using targets. Update prunes null or flag-marked lock-on targets and counts the
 * reload and reuse timers down each frame.
 */
using UnityEngine;


/// <summary>
/// 射撃制御兵装
/// </summary>
public class ShootingWeapon
    : WeaponBulletBase
{
    /// <summary>
    /// Callbacks are built only for weapons that are not MultiBullet or MultiEnergy kinds, whose
    /// owner is not the Base character type, and which have a firing motion. In each of these three
    /// cases the method returns right after base setup without building any callback.
    /// </summary>
    public override void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        // 親
        base.SetUp(_owner, _data);

        // ロックオン可能兵装には入らない
        if (Status.Kind == WeaponKind.MultiBullet || Status.Kind == WeaponKind.MultiEnergy)
        {
            return;
        }

        // 進化のみの兵装には入らない
        if (Owner.CharType == CharacterCore.CharacterType.Base)
        {
            return;
        }

        // 発射モーションがないものは入らない
        if (Status.MotionName == MotionTag.NONE)
        {
            return;
        }

        // 発射コールバック
        CreateCallback = new ActionByCallback<CharacterCore>(Owner.AttackSetting.ShotFrame[_data.MotionName.ToString()], 999999.0f);
        CreateCallback.Callback = delegate (ActionBase<CharacterCore> action, CharacterCore chr)
        {
            // Counts the lock-on delay down by battle delta time. A shot happens only when the
            // delay reaches zero, and the delay is then reset to _LockonDelay. For example, with a
            // delay of 0.1 s and three locked targets, shots are spaced about 0.1 s apart.
            _LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (0.0f >= _LockonDelayTime)
            {
                _LockonDelayTime = _LockonDelay;
                int cnt = _LockOnList.Count;
                // With no locked target, one untargeted bullet is created and the volley ends.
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
                    // Update can shrink _LockOnList during a volley, so an index past the end
                    // releases every lock instead of reading out of range.
                    LockonTarget_ReleaseAll();
                    return false;
                }

                // 弾生成
                CreateBullet(_LockOnList[_LockonIndex], false);
                PlayFireSE();

                // With 3 locked targets the index goes 1, 2, 3, and the third shot releases all
                // locks. A failing CanExecute (empty magazine or reload running) ends the volley
                // early in the same way.
                _LockonIndex++;
                if (cnt <= _LockonIndex || false == CanExecute())
                {
                    LockonTarget_ReleaseAll();
                    return false;
                }
            }

            return true;
        };

        // 旋回しながらの発射モーションコールバック
        CreateCallbackTurn = new ActionByCallback<CharacterCore>(Owner.AttackSetting.TurnShotFrame[_data.MotionName.ToString()], 999999.0f);
        // This turning variant is attached to both TURN_L and TURN_R motions. Unlike the plain
        // callback, it fires nothing when no target is locked. It also calls the current weapon's
        // PostExecute itself when the volley ends.
        CreateCallbackTurn.Callback = delegate (ActionBase<CharacterCore> action, CharacterCore chr)
        {
            // Returns early when the character or its weapon is missing, because both end paths
            // below call chr.CurrentWeapon.PostExecute.
            if (null == chr || null == chr.CurrentWeapon)
            {
                return false;
            }

            _LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (0.0f >= _LockonDelayTime)
            {
                _LockonDelayTime = _LockonDelay;
                int cnt = _LockOnList.Count;
                if (0 >= cnt)
                {
                    return false;
                }

                // 実はここには来ないはずだが…
                if (cnt <= _LockonIndex)
                {
                    LockonTarget_ReleaseAll();
                    chr.CurrentWeapon.PostExecute();
                    return false;
                }

                // 弾生成
                CreateBullet(_LockOnList[_LockonIndex], false);
                PlayFireSE();

                _LockonIndex++;
                if (cnt <= _LockonIndex || false == CanExecute())
                {
                    LockonTarget_ReleaseAll();
                    chr.CurrentWeapon.PostExecute();
                    return false;
                }
            }

            return true;
        };

        // モーションのコールバック設定
        Owner.Motion.SetAction(MotionTag.TURN_L, CreateCallbackTurn);
        Owner.Motion.SetAction(MotionTag.TURN_R, CreateCallbackTurn);

        // モーションの終了コールバック
        _owner.Motion.AddEndActionCallback(Status.MotionName, delegate(CharacterCore chr)
        {
            // PostExecute runs on whatever weapon the character holds when the firing motion ends,
            // which need not be this one.
            if (null == chr || null == chr.CurrentWeapon)
            {
                return;
            }

            // 発射に対してのモーションが終わったら兵装のポストを呼ぶ
            chr.CurrentWeapon.PostExecute();
        });

        // フレームがきたら消滅させる
        CreateCallback.DestroyedAfterCall = true;

        // CreateCallback is marked to be destroyed after it is called, which is why Exec sets it
        // on the motion again for every volley. The turn callback is kept on both turn motions for
        // later volleys.
        CreateCallbackTurn.DestroyedAfterCall = false;
    }

    /// <summary>
    /// Firing is allowed only when no reload countdown is running and the magazine holds at least
    /// one round. A ReloadTime of exactly 0 counts as ready.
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
    /// When the weapon cannot execute, Exec stops the weapon animation and the fire sound instead
    /// of firing.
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

        // Shares the shot-frame logic for the no-motion case. When nothing is locked, it falls
        // back to the target passed to Exec instead of firing untargeted.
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
        if (Owner.CharType == CharacterCore.CharacterType.Base || Status.MotionName == MotionTag.NONE)
        {
            // 弾生成
            PlayFireSE();
            PlayWeaponAnime();

            // Fires one bullet at the passed target and calls PostExecute right away, with no
            // lock-on stepping.
            CreateBullet(_target, false);
            PostExecute();
        }
        else
        {
            // ロックオン可能な兵装 又は プレイヤーの場合は外部指定の敵を受けっとと
            // 仕様変更：プレイヤーも進化は外部指定の敵を使用しない
            if (Owner.CharType != default(CharacterCore.CharacterType))
            {
                // UnitTarget is taken from the argument only when the owner's type differs from
                // the enum's default value.
                UnitTarget = _target;
            }

            // Restarts the volley at the first locked target before any callback reads the index.
            _LockonIndex = 0;

            // Starts the weapon animation, then either hands firing to the motion's shot frame or
            // fires directly. Afterwards it marks the weapon failed if the magazine count has
            // dropped below zero.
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

            // プレイヤーの場合は種類が異なる
            if (_LockOnList.Count >= 1)
            {
                // A running player is turned toward the first locked target through the mover's
                // IsTurn and LookPosition, without firing here. A standing owner snaps to face
                // that target and fires at once.
                if (((PlayerCore)Owner).Mover.IsRunning)
                {
                    ((PlayerCore)Owner).Mover.IsTurn = true;
                    Owner.LookPosition = _LockOnList[0].transform.position;
                }
                else
                {
                    Owner.transform.LookAt(_LockOnList[0].transform);
                    LookAndCreate();
                }
            }
            else
            {
                LookAndCreate();
            }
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

    protected override void Update()
    {
        // Nothing runs while the battle is paused or finished. The guide gauge is refreshed before
        // the Status null check.
        if (BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish)
        {
            return;
        }

        // ガイドのゲージを更新
        UpdateWeaponGuide();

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
            for (int i = 0; i < _LockOnList.Count;)
            {
                // The index advances only when an entry is kept, because RemoveAt shifts the next
                // entry into the current slot.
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
            // Reload runs once, on the frame the countdown crosses zero.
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
                // Clamped to exactly zero so that checks of the form 0 < ReuseTime treat the
                // weapon as ready.
                ReuseTime = 0.0f;
            }
        }
    }
}
