/*
 * Moves the locally controlled character from the virtual pad each update and reports its movement
 * through SendPhotonSyncData. UpdateMain first advances any turn or knockback step. It then picks
 * one of four paths: slow attack-move, stop when movement is not allowed, a turn request, or a
 * normal run. Running and slow movement send pad-direction updates through SyncVirtualPad, which
 * only sends when the pad value changes. A periodic position sync is paced by an interval
 * controller created in Start. Stopping sends a MoveStop and resets the remembered pad value, so
 * the next input is always sent again.
 */
using UnityEngine;
using System.Collections;
using SyncDataType = PhotonSyncObject.SyncDataType;

internal class PlayableCharMove : PlayerMove
{
    // 移動判定オブジェクト.
    private RaycastHit mHitObject;

    /// <summary>
    /// Read on every access, not cached, so a missing pad shows up as null each time.
    /// </summary>
    private VirtualPadController VPad
    {
        get { return SystemBase<VirtualPadController>.Instance; }
    }

    // 移動可能か否か
    public override bool IsMovable
    {
        get
        {
            // Besides status flags, movement also needs a pad to exist and to report IsMove.
            return ! (Player.CheckChrFlag(ChrFlagType.StatusConfuse | ChrFlagType.StatusFreeze |
                         ChrFlagType.Stun | ChrFlagType.DieAction | ChrFlagType.InDieAction) 
                         || VPad == null || VPad.IsMove == false);
        }
    }

    /// <summary>
    /// Paces the full position sync during a run. Start creates it with Interval 1.0.
    /// </summary>
    private IntervalController _SyncPositon;
    /// <summary>
    /// Last pad vector sent. Vector3.zero after a stop, so the next non-zero input differs and is
    /// sent.
    /// </summary>
    private Vector3 _OldPosition;
    /// <summary>
    /// Facing recorded in StartMove. SyncVirtualPad compares pad direction against it.
    /// </summary>
    private Vector3 _MoveForward;

    /// <summary>
    /// True while the slow attack-move is driven by the pad. It pairs each VirtualPad send with
    /// exactly one MoveStop.
    /// </summary>
    private bool _IsSlowlyMove;

    public override void UpdateMain()
    {
        if (Player.TurnMoveTime > 0)
        {
            TurnMove();
        }

        if (Player.CheckChrFlag(ChrFlagType.IsKnockBackMove))
        {
            if (Player.DownMoveTime > 0)
            {
                DownMove();
            }
        }

        if (Player.CheckChrFlag(ChrFlagType.DartSlowlyMove))
        {
            // VPad is dereferenced here without the null check IsMovable does, so this path needs
            // a pad to exist.
            if (VPad.IsMove && _IsSlowlyMove == false)
            {
                _IsSlowlyMove = true;
                // Sends the pad vector once, on the frame slow-moving starts. Later changes go
                // through SyncVirtualPad inside SlowlyMove.
                Player.SendPhotonSyncData(SyncDataType.VirtualPad, VPad.GetNormalizePosition());
            }
            IsRunning = false;
            IsTurn = false;
            SlowlyMove();
            // Releasing the pad during slow-move sends one MoveStop.
            if (VPad.IsMove == false && _IsSlowlyMove)
            {
                _IsSlowlyMove = false;
                Player.SendPhotonSyncData(SyncDataType.MoveStop);
            }
            return;
        }
        // 移動停止.
        if (IsMovable == false)
        {
            // Already stopped, so nothing is sent again. This keeps MoveStop from repeating every
            // frame.
            if (IsRunning == false && _IsSlowlyMove == false)
            {
                return;
            }

            if (Player.Motion.CheckPlayMotion(MotionTag.RUN))
            {
                Player.Motion.StopMotion(MotionTag.RUN);
            }
            else if (Player.Motion.CheckPlayMotion(MotionTag.DASH))
            {
                Player.Motion.StopMotion(MotionTag.DASH);
            }

            // A turn interrupted by the stop ends the current weapon action and reports it.
            if (IsTurn && Player.CurrentWeapon != null)
            {
                Player.CurrentWeapon.Terminate();
                Player.SendPhotonSyncData(SyncDataType.Weapon, Player.CurrentWeapon.Index, false, string.Empty);
            }

            IsRunning = false;
            IsTurn = false;
            _IsSlowlyMove = false;

            Player.SendPhotonSyncData(SyncDataType.MoveStop);
            // Zeroing the remembered pad value forces the next SyncVirtualPad call to send.
            _OldPosition = Vector3.zero;
            return;
        }

        // 移動中にモーションが中途終了してしまうので再生し直す.
        if (IsRunning && Player.Motion.CheckPlayMotion(MotionTag.RUN) == false && Player.Motion.CheckPlayMotion(MotionTag.DASH) == false)
        {
            // Clearing IsRunning makes StartMove below replay the run or dash motion.
            IsRunning = false;
        }

        // IsTurn is set elsewhere. StartTurn clears it, so the next update goes back to StartMove.
        if (IsTurn)
            StartTurn();
        else
            StartMove();
    }

    #region -  public methods  -
    protected void StartMove()
    {
        if (IsRunning == false) // アニメーション開始.
        {
            IsRunning = true;

            if (Player.CheckChrFlag(ChrFlagType.StatusTaunt) == false)
            {
                bool isFlush = Player.Motion.PlayMotionTag == MotionTag.DASH;

                Player.Motion.PlayMotion(MotionTag.RUN, isFlush);
            }
            else
            {
                Player.Motion.PlayMotion(MotionTag.DASH, true);
            }
        }
        else if (Player.CheckChrFlag(ChrFlagType.StatusTaunt) == false && Player.Motion.PlayMotionTag == MotionTag.DASH)
        {
            Player.Motion.PlayMotion(MotionTag.RUN, true);
        }
        else if (Player.CheckChrFlag(ChrFlagType.StatusTaunt) && Player.Motion.PlayMotionTag != MotionTag.DASH)
        {
            Player.Motion.PlayMotion(MotionTag.DASH, true);
        }

        Vector3 beforeAddPosition = Transform.position + PlayerMove.StartOffset;
        // The target is the pad vector added to the position, so MoveTowards faces the pad
        // direction. The step is Speed × battle delta time, capped at the pad vector's length.
        Vector3 nextPosition = Transform.position + VPad.GetNormalizePosition();
        _MoveForward = base.transform.forward.normalized;

        // In frames where the interval fires, the position is sent and the pad check is skipped.
        // In other frames only a changed pad vector is sent.
        if (_SyncPositon.UpdateTime(true))
        {
            Player.SendPhotonSyncData(SyncDataType.Position);
        }
        else
        {
            SyncVirtualPad();
        }

        // The wall probe starts 0.5 above the feet and spans the pad vector. A hit cancels the
        // step but grounding still runs.
        if (!Physics.Linecast(beforeAddPosition, beforeAddPosition + VPad.GetNormalizePosition(), out mHitObject, 1 << Define._layer_Field))
        {
            // 座標移動処理.
            MoveTowards(nextPosition, TimeController.Instance.GetBattleDeltaTime());
        }

        LandingToGround(Define._layer_Field);
    }

    private void StartTurn()
    {
        if (Player.CheckChrFlag(ChrFlagType.IsTurnMotionPlay))
        {
            return;
        }

        Player.TurnMoveBezier.ClearControl();
        Player.TurnMoveBezier.StartPos = Transform.position;

        // The end point is ahead along the current facing by Speed × TURN_MOVE_FORCE. The control
        // point is that end flattened to y = 0.
        Player.TurnMoveBezier.EndPos = Player.TurnMoveBezier.StartPos + Transform.forward * Player.Speed * BattleDefine.TURN_MOVE_FORCE;
        Vector3 EndPos = Player.TurnMoveBezier.EndPos;
        EndPos.y = 0f;
        Player.TurnMoveBezier.AddControlPosition(EndPos);

        Player.TurnMoveTime = BattleDefine.TURN_MOVE_TIME;

        Vector3 currentPosition = Player.transform.forward.normalized;
        Vector3 targetPosition = (Player.LookPosition - Player.transform.position);
        targetPosition = targetPosition.normalized;

        // The cross product's y sign picks the motion. Facing +z with the look target at +x gives
        // y = 1, so TURN_R plays.
        Vector3 outerProd = Vector3.Cross(currentPosition, targetPosition);
        if (outerProd.y < 0)
        {
            Player.Motion.PlayMotion(MotionTag.TURN_L);
        }
        else
        {
            Player.Motion.PlayMotion(MotionTag.TURN_R);
        }

        IsTurn = false;
        IsRunning = false;

        if (PhotonController.IsOnline)
        {
            // Only the curve end point is sent, and only when online.
            Player.SendPhotonSyncData(SyncDataType.Step, Player.TurnMoveBezier.EndPos);
        }
    }
    #endregion

    //ターンの処理.
    private void TurnProc()
    {
        // Runs the rotation coroutine below. Rotation speed is 360 degrees of battle time per
        // second.
        StartCoroutine(TurnTargetPosition());
    }
    // ターンの対象方向に移動.
    private IEnumerator TurnTargetPosition()
    {
        while (true)
        {
            if (Player == null || !SingletonByMonoBehaviour<TimeController>.HasInstance())
            {
                break;
            }

            Vector3 vecTarget = Player.LookPosition - Player.transform.position;
            // Flattening keeps the turn on the horizontal plane, so height differences to the look
            // target do not tilt the character.
            vecTarget.y = 0.0f;

            Vector3 vecForward = Player.transform.forward;

            float fAngleDiffi = Vector3.Angle(vecForward, vecTarget);

            float fAngleAdd = 360.0f * TimeController.Instance.GetBattleDeltaTime();

            Quaternion rotTarget = Quaternion.LookRotation(vecTarget);

            // For example, at 0.02 s each frame turns 7.2°. A 45° gap uses t = 0.16, and any gap
            // of 7.2° or less snaps and ends the coroutine.
            if (fAngleDiffi <= fAngleAdd)
            {
                Player.transform.rotation = rotTarget;
                break;
            }

            float t = fAngleAdd / fAngleDiffi;
            Player.transform.rotation = Quaternion.Slerp(Player.transform.rotation, rotTarget, t);

            // Yields one frame per step.
            yield return 0;
        }
    }

    private void TurnMove()
    {
        if (BattleSystemManager.IsPause)
            return;

        // While paused the countdown stops. Reaching ≤ 0 ends the turn with no final placement.
        Player.TurnMoveTime -= TimeController.Instance.GetBattleDeltaTime();
        if (Player.TurnMoveTime <= 0)
        {
            return;
        }

        float gone = BattleDefine.TURN_MOVE_TIME - Player.TurnMoveTime;
        // Elapsed share of TURN_MOVE_TIME, used as the curve parameter. With 0.2 of 0.5 s left it
        // is 0.6.
        float normalizePos = gone / BattleDefine.TURN_MOVE_TIME;

        if (normalizePos > 1) normalizePos = 1;
        Vector3 currentMoveValue = Player.TurnMoveBezier.Get(normalizePos);

        Vector3 beforeAddPosition = Transform.position;
        // Both probe ends sit at height StartOffset.y, giving a horizontal wall check between
        // current and next curve points.
        beforeAddPosition = new Vector3(beforeAddPosition.x + PlayerMove.StartOffset.x, PlayerMove.StartOffset.y, Transform.position.z + PlayerMove.StartOffset.z);
        Vector3 nextPosition = new Vector3(currentMoveValue.x + PlayerMove.StartOffset.x, PlayerMove.StartOffset.y, currentMoveValue.z + PlayerMove.StartOffset.z);

        if (Physics.Linecast(beforeAddPosition, nextPosition, out mHitObject, 1 << Define._layer_Field))
        {
            // Hitting a wall ends the turn movement early.
            Player.TurnMoveTime = 0;
        }
        else
        {
            Transform.position = currentMoveValue;

            LandingToGround(Define._layer_Field);
        }
    }

    private void DownMove()
    {
        if (BattleSystemManager.IsPause)
            return;

        Player.DownMoveTime -= TimeController.Instance.GetBattleDeltaTime();
        // Same countdown as TurnMove but on DOWN_MOVE_TIME. UpdateMain only calls this during
        // knockback.
        if (Player.DownMoveTime <= 0)
        {
            return;
        }

        float gone = BattleDefine.DOWN_MOVE_TIME - Player.DownMoveTime;
        float normalizePos = gone / BattleDefine.DOWN_MOVE_TIME;

        if (normalizePos > 1) normalizePos = 1;
        Vector3 currentMoveValue = Player.DownMoveBezier.Get(normalizePos);

        Vector3 beforeAddPosition = Transform.position;
        beforeAddPosition = new Vector3(beforeAddPosition.x + PlayerMove.StartOffset.x, PlayerMove.StartOffset.y, Transform.position.z + PlayerMove.StartOffset.z);
        Vector3 nextPosition = new Vector3(currentMoveValue.x + PlayerMove.StartOffset.x, PlayerMove.StartOffset.y, currentMoveValue.z + PlayerMove.StartOffset.z);

        if (Physics.Linecast(beforeAddPosition, nextPosition, out mHitObject, 1 << Define._layer_Field))
        {
            Player.DownMoveTime = 0;
        }
        else
        {
            Transform.position = currentMoveValue;

            LandingToGround(Define._layer_Field);
        }
    }

    private void SlowlyMove()
    {
        float moveValue;
        // A zero or negative SlowlyMoveSpeed falls back to half speed. For example, Speed 6 at
        // 0.02 s moves 0.06.
        if (Player.AttackSetting.SlowlyMoveSpeed > 0)
            moveValue = Player.Speed * Player.AttackSetting.SlowlyMoveSpeed * TimeController.Instance.GetBattleDeltaTime();
        else
            moveValue = Player.Speed / 2 * TimeController.Instance.GetBattleDeltaTime();

        // With the pad released the character keeps its facing and still creeps forward.
        if (VPad.IsMove)
        {
            Vector3 dir = VPad.GetNormalizePosition();
            Vector3 currentDirection = Transform.TransformDirection(Vector3.forward);
            float angleDiff = Vector3.Angle(currentDirection, dir);
            float max;
            // The turn cap uses Time.deltaTime. With the default 25 deg/s at 0.02 s it allows
            // 0.5°, so a 20° gap slerps with t = 0.025.
            if (Player.AttackSetting.SlowlyMoveAngle > 0)
                max = Player.AttackSetting.SlowlyMoveAngle * Time.deltaTime;
            else
                max = 25.0f * Time.deltaTime;

            Quaternion lookRot = Quaternion.LookRotation(dir);

            if (angleDiff <= max)
            {
                Transform.rotation = lookRot;
            }
            else
            {
                float t = max / angleDiff;
                Transform.rotation = Quaternion.Slerp(Transform.rotation, lookRot, t);
            }
        }

        Vector3 beforeAddPosition = Transform.position + PlayerMove.StartOffset;
        // The wall probe reaches one unit along the facing, independent of moveValue.
        Vector3 nextPosition = beforeAddPosition + Transform.forward;

        if (!Physics.Linecast(beforeAddPosition, nextPosition, out mHitObject, 1 << Define._layer_Field))
        {
            Transform.position += Transform.forward * moveValue;

            LandingToGround(Define._layer_Field);
        }

        SyncVirtualPad();
    }

    private void SyncVirtualPad()
    {
        // Unchanged pad vector means nothing is sent.
        if (_OldPosition == VPad.GetNormalizePosition())
            return;

        _OldPosition = VPad.GetNormalizePosition();

        // A pad direction at 60° or more from the facing recorded in StartMove also sends a full
        // position before the pad vector.
        float angle = Vector3.Angle(_MoveForward, VPad.GetNormalizePosition().normalized);
        if (angle >= 60.0f)
            Player.SendPhotonSyncData(SyncDataType.Position);

        Player.SendPhotonSyncData(SyncDataType.VirtualPad, VPad.GetNormalizePosition());
    }

    private void Start()
    {
        System.Action<CharacterCore> offTurnFlag = (obj) =>
        {
            Player.SetChrFlag(ChrFlagType.IsTurnMotionPlay);
        };

        System.Action<CharacterCore> onTurnFlag = (obj) =>
        {
            Player.ClrChrFlag(ChrFlagType.IsTurnMotionPlay);
        };

        Player.Motion.AddStartActionCallback(MotionTag.TURN_L, offTurnFlag);
        Player.Motion.AddStartActionCallback(MotionTag.TURN_R, offTurnFlag);

        Player.Motion.AddEndActionCallback(MotionTag.TURN_L, onTurnFlag);
        Player.Motion.AddEndActionCallback(MotionTag.TURN_R, onTurnFlag);

        _SyncPositon = new IntervalController();
        _SyncPositon.Interval = 1.0f;
        // On retry, a pending turn is cancelled and the turn-motion block is lifted.
        var player = SingletonByMonoBehaviour<ObjectPlayer>.Instance;
        player.OnRetry += () => 
        {
            Player.TurnMoveTime = 0;
            Player.ClrChrFlag(ChrFlagType.IsTurnMotionPlay);
        };
    }
}
