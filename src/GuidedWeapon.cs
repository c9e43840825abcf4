/*
 * Fires guided bullets at the characters held in the lock-on list, one bullet each time a lock-on
 * delay runs out. SetUp registers a per-frame callback on the weapon's own motion, a second
 * callback on the left and right turn motions, and an end-of-motion hook that calls PostExecute.
 * Exec resets the lock-on index and either starts firing at once or, if the owner is running, sets
 * a turn toward the first locked target so that the turn callback does the firing. All these paths
 * share _LockonDelayTime, _LockonIndex and _LockOnList: each shot advances the index until the
 * list is used up or CanExecute fails, and then every lock-on is released. Update steps the
 * lock-on search coroutine, prunes targets that are destroyed or flagged, and counts down the
 * reload and reuse timers.
 */
using UnityEngine;

public class GuidedWeapon : WeaponBulletBase
{
    public GuidedWeapon()
    {
    }

    public override void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        // The base setup runs first so that Owner and Status are set before they are read below.
        base.SetUp(_owner, _data);

        // 基地のみは生成と取り消さない
        if (Owner.CharType == CharacterCore.CharacterType.Base) return;

        // With no motion there is nothing to attach a callback to, so Exec fires through its local
        // callback instead.
        if (Status.MotionName == MotionTag.NONE) return;

        // Built from the ShotFrame entry looked up by the motion name as text, with 999999 as the
        // second argument.
        CreateCallback = new ActionByCallback<CharacterCore>(
            (float)Owner.AttackSetting.ShotFrame[_data.MotionName.ToString()], 999999f);
        // Returns true while more shots remain and false once firing is finished.
        CreateCallback.Callback = (action, chr) =>
        {
            // The delay is counted down in battle time, so with a _LockonDelay of 0.2 and a delta
            // of 0.05 a bullet leaves on every fourth tick.
            _LockonDelayTime -= (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (_LockonDelayTime <= 0f)
            {
                _LockonDelayTime = _LockonDelay;
                var lockonCount = _LockOnList.Count;
                // With no lock-ons, one untargeted bullet is fired and the callback ends.
                if (lockonCount <= 0)
                {
                    CreateBullet(null);
                    PlayFireSE();
                    return false;
                }
                // The index can be past the end when Update has pruned the list since the last
                // shot; in that case everything is released and nothing is fired.
                if (lockonCount <= _LockonIndex)
                {
                    LockonTarget_ReleaseAll();
                    return false;
                }
                CreateBullet(_LockOnList[_LockonIndex]);
                PlayFireSE();
                ++_LockonIndex;
                // Stops after the last locked target, or as soon as a reload starts or the
                // magazine is empty.
                if (lockonCount <= _LockonIndex || !CanExecute())
                {
                    LockonTarget_ReleaseAll();
                    return false;
                }
            }
            return true;
        };

        CreateCallbackTurn = new ActionByCallback<CharacterCore>(
            (float)Owner.AttackSetting.TurnShotFrame[_data.MotionName.ToString()], 999999f);
        CreateCallbackTurn.Callback = (action, chr) =>
        {
            // The turn callback skips every tick where the owner has no current weapon.
            if (chr == null || chr.CurrentWeapon == null) return true;
            _LockonDelayTime -= (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (_LockonDelayTime <= 0f)
            {
                _LockonDelayTime = _LockonDelay;
                var lockonCount = _LockOnList.Count;
                // Unlike the shot callback, an empty list here fires nothing and only finishes the
                // weapon through PostExecute.
                if (lockonCount <= 0)
                {
                    chr.CurrentWeapon.PostExecute();
                    return false;
                }
                if (lockonCount <= _LockonIndex)
                {
                    chr.CurrentWeapon.PostExecute();
                    LockonTarget_ReleaseAll();
                    return false;
                }
                CreateBullet(_LockOnList[_LockonIndex]);
                PlayFireSE();
                ++_LockonIndex;
                if (lockonCount <= _LockonIndex || !CanExecute())
                {
                    chr.CurrentWeapon.PostExecute();
                    LockonTarget_ReleaseAll();
                    return false;
                }
            }
            return true;
        };
        // One callback instance serves both turn directions, so the shared delay and index carry
        // on whichever way the owner turns.
        Owner.Motion.SetAction(MotionTag.TURN_L, CreateCallbackTurn);
        Owner.Motion.SetAction(MotionTag.TURN_R, CreateCallbackTurn);

        // 攻撃終了後の後処理
        _owner.Motion.AddEndActionCallback(this.Status.MotionName, (chr) =>
        {
            if (chr == null || chr.CurrentWeapon == null)
            {
                return;
            }
            chr.CurrentWeapon.PostExecute();
        });

        // Only CreateCallback is marked DestroyedAfterCall; Exec re-registers it with SetAction on
        // every shot, while the turn callback is registered once here and reused.
        CreateCallback.DestroyedAfterCall = true;
        CreateCallbackTurn.DestroyedAfterCall = false;
    }

    public override void Exec(CharacterCore _target = null)
    {
        if (!CanExecute())
        {
            return;
        }

        // Used only when the weapon has no motion. It is called once per Exec, so it fires only if
        // the remaining delay is already at or below this frame's delta.
        System.Action<CharacterCore> callback = (chr) =>
        {
            _LockonDelayTime -= (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (_LockonDelayTime <= 0f)
            {
                _LockonDelayTime = _LockonDelay;
                var lockonCount = _LockOnList.Count;
                if (lockonCount <= 0)
                {
                    // With no lock-ons, this path aims at the target passed to Exec rather than
                    // firing untargeted.
                    CreateBullet(_target);
                    PlayFireSE();
                    return;
                }
                CreateBullet(_LockOnList[_LockonIndex]);
                PlayFireSE();
                ++_LockonIndex;
                if (lockonCount <= _LockonIndex || !CanExecute())
                {
                    LockonTarget_ReleaseAll();
                    return;
                }
            }
        };

        // 基地の場合は発射と同時に発生する
        if (Owner.CharType == CharacterCore.CharacterType.Base)
        {
            // A Base owner fires at the given target straight away and finishes, with no motion
            // and no lock-on.
            CreateBullet(_target);
            PostExecute();
            return;
        }

        if (Owner.CharType != CharacterCore.CharacterType.Telmerio)
        {
            // ユニットの発射射撃物は、指定ターゲットの対象が異なるため、記録する
            UnitTarget = _target;
        }
        // Each Exec starts again from the first locked target.
        _LockonIndex = 0;

        // ロックオンターゲットの方向に向いて発射する
        System.Action start = () =>
        {
            PlayWeaponAnime();
            // アクションを追加
            if (Status.MotionName != MotionTag.NONE)
            {
                Owner.Motion.SetAction(Status.MotionName, CreateCallback);
                PlayMotion();
            }
            else
            {
                callback(Owner);
            }

            // A negative magazine count marks the shot as failed and stops the fire sound.
            if (MagazineCount < 0)
            {
                IsFailure = true;
                StopFireSE();
            }
        };

        // ロックオン射撃ならロックオン方向を向く
        if (_LockOnList.Count >= 1)
        {
            // 走っていたら旋回させる
            if (((PlayerCore)Owner).Mover.IsRunning)
            {
                ((PlayerCore)Owner).Mover.IsTurn = true;
                // While running, only IsTurn and LookPosition are set and start is not called, so
                // the shot comes from the turn callback registered in SetUp.
                Owner.LookPosition = _LockOnList[0].gameObject.transform.position;
            }
            else
            {
                // When standing, the owner snaps to face the first locked target and fires at
                // once.
                Owner.gameObject.transform.LookAt(_LockOnList[0].gameObject.transform);
                start();
            }
        }
        else
        {
            start();
        }
    }

    /// <summary>
    /// Firing is ready only when no reload is running and at least one round remains; for example,
    /// ReloadTime 0 with MagazineCount 1 gives true.
    /// </summary>
    public override bool CanExecute()
    {
        // リロード中かチェック
        if (ReloadTime > 0.0f) return false;
        if (MagazineCount <= 0) return false;
        return true;
    }

    /// <summary>
    /// Stops the animation and releases the lock-ons before the base cleanup runs.
    /// </summary>
    public override void Terminate()
    {
        // アニメ停止
        StopWeaponAnime();

        // ロックオン解放
        LockonTarget_ReleaseAll();

        // 終了
        base.Terminate();
    }

    /// <summary>
    /// Free weapons never search. For an online character that is not the local player, the early
    /// return leaves Coroutine as it was, so the weapon behaves like free fire.
    /// </summary>
    protected override void SetActiveWeaponGuide(bool active)
    {
        if (active && Status.Attribute != WeaponStatus.WeaponAttribute.Free)
        {
            if (PhotonController.IsOnline && !Owner.IsNetCommunicateSelfPlayer())
            {
                // ロックオン対象探索を行わない場合は、フリー射撃として扱う
                return;
            }

            // ロックオン可能なキャラクターを探索
            Coroutine = SearchLockOnCoroutine();
        }
        else
        {
            // Clearing the enumerator stops Update from stepping the search.
            Coroutine = null;
        }
    }

    protected override void Update()
    {
        if (BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish)
        {
            return;
        }

        if (Status == null) return;

        // ロックオン対象探索
        if (Coroutine != null)
        {
            // The search is advanced one step per Update, which spreads it over several frames.
            Coroutine.MoveNext();
        }

        // ロックオンする場合は、ロックオンリストが増減するためor演算
        if (IsLockon)
        {
            // When the owner matches this flag mask, every lock-on is dropped and this Update ends
            // early, so the reload and reuse timers also skip this frame.
            if (Owner.CheckChrFlag(2097670u))
            {
                LockonTarget_ReleaseAll();
                return; // これ以下はロックオンチェックしない
            }
            else
            {
                // The index moves on only in the keep branch, so both the removal branch and the
                // release branch must shrink the list for the loop to progress.
                for (int i = 0; i < _LockOnList.Count;)
                {
                    if (_LockOnList[i] == null)
                    {
                        _LockOnList.RemoveAt(i);
                    }
                    else if (_LockOnList[i].CheckChrFlag(2097158u))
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

        // リロード
        if (ReloadTime > 0f)
        {
            // Once the countdown crosses zero, Reload runs in the same frame.
            ReloadTime = ReloadTime - (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (ReloadTime <= 0f)
            {
                Reload();
            }
        }

        // 再使用
        if (ReuseTime > 0f)
        {
            ReuseTime = ReuseTime - (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (ReuseTime <= 0f)
            {
                // Clamped so the reuse timer never stays negative.
                ReuseTime = 0f;
            }
        }
    }
}
