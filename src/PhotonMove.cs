/*
 * Moves a character along a direction handed in from outside through StartMove and StartTurn,
 * rather than read from local input. UpdateMain runs once per update. It advances any pending turn
 * step, then any knockback step, and then either the slow attack-move or the normal run. Each move
 * first checks for a wall with a linecast against the field layer, then snaps the character to the
 * ground. The stored direction mMoveDiretion and the running, turning and slow-rotation flags are
 * shared between the entry points and UpdateMain. StopMoveMotion clears them. Start and OnDestroy
 * register and remove the turn-motion callbacks.
 */
using System.Collections;
using UnityEngine;

public class PhotonMove : PlayerMove
{
    /// <summary>
    /// Filled by every wall linecast in this class. Only the hit or miss result is used.
    /// </summary>
    private RaycastHit mHitObject;

    /// <summary>
    /// Last direction given to StartMove. Zeroed by StopMoveMotion and StartTurn, which stops the
    /// run loop from moving anywhere.
    /// </summary>
    [SerializeField]
    private Vector3 mMoveDiretion;

    /// <summary>
    /// Set while the slow attack-move should keep rotating toward mMoveDiretion. Cleared as soon as
    /// the slow-move flag is off.
    /// </summary>
    [SerializeField]
    private bool _IsSlowlyRotation;

    /// <summary>
    /// Unlike the pad-driven mover, this does not depend on any input device, only on the
    /// character's status flags.
    /// </summary>
    public override bool IsMovable
    {
        get
        {
            return !Player.CheckChrFlag(
                ChrFlagType.StatusConfuse |
                ChrFlagType.StatusFreeze |
                ChrFlagType.Stun |
                ChrFlagType.DieAction |
                ChrFlagType.InDieAction);
        }
    }

    public Vector3 MoveDiretion
    {
        get { return mMoveDiretion; }
    }

    public void StopMoveMotion()
    {
        // Both are stopped because the taunt status switches the run loop to DASH instead of RUN.
        Player.Motion.StopMotion(MotionTag.RUN);
        Player.Motion.StopMotion(MotionTag.DASH);

        mMoveDiretion = Vector3.zero;

        IsRunning = false;

        _IsSlowlyRotation = false;
    }

    #region -  virtual methods  -
    public override void UpdateMain()
    {
        // Turn and knockback steps run before the move checks, so they still advance while the
        // character cannot move.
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
            // Entering slow-move while running converts the run into slow rotation toward the last
            // direction and drops the run and turn states.
            if (IsRunning)
            {
                _IsSlowlyRotation = true;
                IsRunning = false;
                IsTurn = false;
            }
            SlowlyMove();
            // The normal run is skipped entirely for this frame.
            return;
        }
        else
        {
            if (_IsSlowlyRotation)
                _IsSlowlyRotation = false;
        }

        // IsRunning is only set by StartMove, so nothing runs until a direction has arrived.
        if (!IsRunning || !IsMovable)
        {
            return;
        }

        if (Player.CheckChrFlag(ChrFlagType.DontDoneMove))
        {
            StopMoveMotion();
            return;
        }

        if (Player.CheckChrFlag(ChrFlagType.StatusTaunt))
        {
            // Only restarts DASH when something else is playing, so the dash animation is not
            // reset every frame.
            if (Player.Motion.PlayMotionTag != MotionTag.DASH)
            {
                Player.Motion.PlayMotion(MotionTag.DASH, true);
            }
        }
        else
        {
            // Coming out of DASH passes true so RUN replaces it at once, presumably as a flush;
            // otherwise RUN is requested without it.
            bool isFlush = Player.Motion.PlayMotionTag == MotionTag.DASH;

            Player.Motion.PlayMotion(MotionTag.RUN, isFlush);
        }

        // The probe starts 0.5 above the feet so the ground itself is not hit. It reaches the full
        // length of mMoveDiretion.
        Vector3 beforeAddPosition = Transform.position + StartOffset;
        Vector3 nextPosition = Transform.position + mMoveDiretion;

        // On a hit the character does not step this frame, but it is still grounded below.
        if (!Physics.Linecast(beforeAddPosition, beforeAddPosition + mMoveDiretion, out mHitObject, 1 << Define._layer_Field))
        {
            // MoveTowards faces nextPosition and steps Speed × battle delta time toward it. If the
            // direction is shorter than that step, the character stops at its end.
            MoveTowards(nextPosition, TimeController.Instance.GetBattleDeltaTime());
        }

        LandingToGround(Define._layer_Field);
    }
    #endregion

    public void StartMove(Vector3 diretion)
    {
        // The direction is stored before any early return, so slow-move and target states still
        // see the latest value.
        mMoveDiretion = diretion;

        if (Player.CheckChrFlag(ChrFlagType.DartSlowlyMove))
        {
            _IsSlowlyRotation = true;
            return;
        }
        else
        {
            if (_IsSlowlyRotation)
                _IsSlowlyRotation = false;
        }

        // With a destination target the direction is kept but no run is started.
        if (Player.CheckChrFlag(ChrFlagType.IsDestTarget))
        {
            return;
        }

        if (!IsRunning)
        {
            IsRunning = true;

            if (Player.CheckChrFlag(ChrFlagType.StatusTaunt))
            {
                Player.Motion.PlayMotion(MotionTag.DASH, true);
            }
            else
            {
                Player.Motion.PlayMotion(MotionTag.RUN);
            }
        }
    }

    public void SlowlyMove()
    {
        float moveValue;
        // A zero or negative SlowlyMoveSpeed falls back to half speed. For example, Speed 4 at a
        // 0.02 s delta moves 4/2 × 0.02 = 0.04 per frame.
        if (Player.AttackSetting.SlowlyMoveSpeed > 0)
            moveValue = Player.Speed * Player.AttackSetting.SlowlyMoveSpeed * TimeController.Instance.GetBattleDeltaTime();
        else
            moveValue = Player.Speed / 2 * TimeController.Instance.GetBattleDeltaTime();

        if (_IsSlowlyRotation)
        {
            Vector3 dir = mMoveDiretion;
            Vector3 currentDirection = Transform.TransformDirection(Vector3.forward);
            float angleDiff = Vector3.Angle(currentDirection, dir);
            float max;
            // The turn limit uses Time.deltaTime, not battle time, so it ignores battle time
            // scaling. For example, the default 25 deg/s at 0.02 s allows 0.5°; with a 10° gap, t
            // = 0.05 slerps 0.5° of it.
            if (Player.AttackSetting.SlowlyMoveAngle > 0)
                max = Player.AttackSetting.SlowlyMoveAngle * Time.deltaTime;
            else
                max = 25.0f * Time.deltaTime;

            Quaternion lookRot = Quaternion.LookRotation(dir);

            // Within one step it snaps exactly onto the target, which avoids endlessly shrinking
            // slerps.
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
        Vector3 nextPosition = beforeAddPosition + Transform.forward * moveValue;

        // The probe covers exactly this frame's step along the facing. A hit cancels both the step
        // and the grounding.
        if (!Physics.Linecast(beforeAddPosition, nextPosition, out mHitObject, 1 << Define._layer_Field))
        {
            Transform.position += Transform.forward * moveValue;

            LandingToGround(Define._layer_Field);
        }
    }

    public void StartTurn(float _x, float _z)
    {
        // While a turn animation is playing, its start callback has set this flag, so a new turn
        // request is dropped.
        if (Player.CheckChrFlag(ChrFlagType.IsTurnMotionPlay))
        {
            return;
        }

        Player.TurnMoveBezier.ClearControl();
        Player.TurnMoveBezier.StartPos = Transform.position;
        // The target comes in with y = 0. The single control point is that end flattened to y = 0,
        // giving the curve that TurnMove samples over TURN_MOVE_TIME.
        var newPos = new Vector3(_x, 0, _z);
        Player.TurnMoveBezier.EndPos = newPos;
        Vector3 EndPos = Player.TurnMoveBezier.EndPos;
        EndPos.y = 0f;
        Player.TurnMoveBezier.AddControlPosition(EndPos);

        Player.TurnMoveTime = BattleDefine.TURN_MOVE_TIME;

        Vector3 currentPosition = Player.transform.forward.normalized;
        Vector3 targetPosition = (Player.LookPosition - Player.transform.position);
        targetPosition = targetPosition.normalized;

        // The sign of the cross product's y picks the side. With forward (0,0,1) and target
        // (1,0,0) the cross product is (0,1,0), so y ≥ 0 plays TURN_R.
        Vector3 outerProd = Vector3.Cross(currentPosition, targetPosition);
        if (outerProd.y < 0)
        {
            Player.Motion.PlayMotion(MotionTag.TURN_L);
        }
        else
        {
            Player.Motion.PlayMotion(MotionTag.TURN_R);
        }

        // Clearing the direction and the run state means UpdateMain will not run until a new
        // StartMove.
        mMoveDiretion = Vector3.zero;
        IsRunning = false;
        IsTurn = false;
    }

    /// <summary>
    /// Starts a coroutine that rotates toward LookPosition at 360 degrees of battle time per
    /// second.
    /// </summary>
    private void TurnProc()
    {
        StartCoroutine(TurnTargetPosition());
    }

    // ターンの対象方向に移動.
    private IEnumerator TurnTargetPosition()
    {
        while (true)
        {
            // Stops quietly if the player or the time controller is gone mid-turn.
            if (Player == null || !SingletonByMonoBehaviour<TimeController>.HasInstance())
            {
                break;
            }

            Vector3 vecTarget = Player.LookPosition - Player.transform.position;
            Vector3 vecForward = Player.transform.forward;

            float fAngleDiffi = Vector3.Angle(vecForward, vecTarget);

            float fAngleAdd = 360.0f * TimeController.Instance.GetBattleDeltaTime();

            Quaternion rotTarget = Quaternion.LookRotation(vecTarget);

            // For example, at 0.02 s the step is 7.2°. A 90° gap slerps with t = 0.08; once the
            // gap is ≤ 7.2° the rotation snaps and the coroutine ends.
            if (fAngleDiffi <= fAngleAdd)
            {
                Player.transform.rotation = rotTarget;
                break;
            }

            float t = fAngleAdd / fAngleDiffi;
            Player.transform.rotation = Quaternion.Slerp(Player.transform.rotation, rotTarget, t);

            yield return new WaitForEndOfFrame();
        }
    }

    private void TurnMove()
    {
        if (BattleSystemManager.IsPause)
            return;

        // The countdown only runs while unpaused. Reaching ≤ 0 ends the turn without a final
        // placement.
        Player.TurnMoveTime -= TimeController.Instance.GetBattleDeltaTime();
        if (Player.TurnMoveTime <= 0)
        {
            return;
        }

        float gone = BattleDefine.TURN_MOVE_TIME - Player.TurnMoveTime;
        // Progress from 0 to 1 along the curve. For example, with 0.2 of 0.5 s remaining it is 0.3
        // / 0.5 = 0.6.
        float normalizePos = gone / BattleDefine.TURN_MOVE_TIME;

        if (normalizePos > 1) normalizePos = 1;
        Vector3 currentMoveValue = Player.TurnMoveBezier.Get(normalizePos);

        Vector3 beforeAddPosition = Transform.position;
        // Both ends use the fixed height StartOffset.y instead of the real y, so the wall probe
        // runs horizontally at that level.
        beforeAddPosition = new Vector3(beforeAddPosition.x + PlayerMove.StartOffset.x, PlayerMove.StartOffset.y, Transform.position.z + PlayerMove.StartOffset.z);
        Vector3 nextPosition = new Vector3(currentMoveValue.x + PlayerMove.StartOffset.x, PlayerMove.StartOffset.y, currentMoveValue.z + PlayerMove.StartOffset.z);

        if (Physics.Linecast(beforeAddPosition, nextPosition, out mHitObject, 1 << Define._layer_Field))
        {
            // Hitting a wall ends the turn movement immediately.
            Player.TurnMoveTime = 0;
        }
        else
        {
            // Position jumps to the curve point, not a speed-limited step.
            Transform.position = currentMoveValue;

            LandingToGround(Define._layer_Field);
        }
    }

    /// <summary>
    /// Same timed curve walk as TurnMove, but over DOWN_MOVE_TIME on DownMoveBezier. UpdateMain
    /// only calls it while the knockback flag is set.
    /// </summary>
    private void DownMove()
    {
        if (BattleSystemManager.IsPause)
            return;

        Player.DownMoveTime -= TimeController.Instance.GetBattleDeltaTime();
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

    private void Start()
    {
        // The start callback sets IsTurnMotionPlay and the end callback clears it, so StartTurn is
        // blocked for exactly the length of a turn animation.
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
    }

    private void OnDestroy()
    {
        // Guards teardown order in case the core or its motion component was destroyed first.
        if (Player == null || Player.Motion == null)
            return;

        Player.Motion.ClearActionCallback(MotionTag.TURN_L);
        Player.Motion.ClearActionCallback(MotionTag.TURN_R);

        Player.Motion.RemoveAction(MotionTag.TURN_L);
        Player.Motion.RemoveAction(MotionTag.TURN_R);
    }


}
