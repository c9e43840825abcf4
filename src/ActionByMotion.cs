/*
 * Drives an Animator bool named after the motion: it sets the bool to true when the frame reaches
 * StartFrame and back to false at EndFrame, then ends. The Animator is found on the first Execute
 * that gets past the guard and is cached. It is searched under the mount joint of a weapon whose
 * model id starts with ModelName, or under the target's own GameObject. Release clears the bool
 * and the play flags so the motion can run again, and it keeps the cached Animator.
 */
using UnityEngine;

public class ActionByMotion<T> : ActionBase<T> where T : Component
{
    /// <summary>
    /// 再生するモーションに選んでいるアニメーター
    /// </summary>
    private Animator _Animator;
    /// <summary>
    /// ノーンドの名前
    /// </summary>
    private string _NodeName;
    /// <summary>
    /// モーションの名前
    /// </summary>
    private string _MotionName;
    /// <summary>
    /// モーションをプレイしたか
    /// </summary>
    private bool _PlayMotion;
    /// <summary>
    /// モデル名
    /// </summary>
    private string _ModelName;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ActionByMotion(string motionName, float start, float end)
        : base(start, end)
    {
        _MotionName = motionName;
    }
    public string ModelName
    {
        set
        {
            _ModelName = value;
        }
    }

    /// <summary>
    /// The null guard keeps a Release before any Animator was found from throwing.
    /// </summary>
    private void SetAnimatorParam(string name, bool value)
    {
        if (_Animator == null)
        {
            return;
        }

        _Animator.SetBool(name, value);
    }
    public override void Release()
    {
        SetAnimatorParam(_MotionName, false);
        _EndAction = false;
        _PlayMotion = false;
    }
    public override void Execute()
    {
        // A playing motion still runs past the end so that the bool is switched off below.
        if (IsStart == false || (IsEnd == true && _PlayMotion == false))
        {
            return;
        }

        if (_Animator == null)
        {
            CharacterCore charObj = Controller.Target as CharacterCore;

            GameObject modelObj = null;

            // The loop condition covers a non-character target and a null model name. It does not
            // break, so the joint of the last matching weapon is used.
            for (int i = 0; charObj != null && _ModelName != null && i < charObj.WeaponList.Count; ++i)
            {
                if (charObj.WeaponList[i] == null)
                {
                    continue;
                }
                if (charObj.WeaponList[i].Status.ModelId.StartsWith(_ModelName) == false)
                {
                    continue;
                }

                modelObj = ModelJointCashier.GetJoint(
                    charObj.gameObject,
                    charObj.WeaponList[i].Status.MountPosition,
                    10
                );
            }

            // A model name with no matching joint returns without ending, so the search repeats on
            // the next Execute.
            if (_ModelName.IsNullOrEmpty() == false && modelObj == null)
            {
                return;
            }

            if (modelObj == null)
            {
                modelObj = Controller.Target.gameObject;
            }
            _Animator = modelObj.GetComponentInChildren<Animator>();

            // With no Animator found, the action ends so it stops searching.
            if (_Animator == null)
            {
                _EndAction = true;
                _PlayMotion = false;
                return;
            }
        }

        // Example, start 5 and end 20: frame 5 sets the bool to true, and the first frame at 20 or
        // later sets it to false and ends the action.
        if (EndFrame <= Controller.FrameTime && _PlayMotion == true)
        {
            SetAnimatorParam(_MotionName, false);
            _EndAction = true;
            _PlayMotion = false;

            return;
        }

        else if (StartFrame <= Controller.FrameTime && _PlayMotion == false)
        {
            _PlayMotion = true;
            SetAnimatorParam(_MotionName, true);
        }
    }
}
