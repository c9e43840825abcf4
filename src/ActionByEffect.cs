/*
 * Spawns a named particle effect through ParticleManager when the action window opens, then marks
 * itself ended. The effect attaches to the controller's target, or to a weapon whose model id
 * starts with ModelName. With IsReplacement set, the name is first mapped through
 * Controller.Replacement. Release stops the particle it keeps when its LifeTime is -1, or, with
 * IsDeathorDownDestory set, when the target character passes a flag check.
 */
using UnityEngine;

public class ActionByEffect<T> : ActionBase<T> where T : Component
{
    /// <summary>
    /// 再生されるエフェクトの名前
    /// </summary>
    private string _EffectName;
    /// <summary>
    /// 再生されているパーティクルのポインタ
    /// </summary>
    private ParticleController _Particle;
    /// <summary>
    /// ゾイドがDown又は死亡時にパーティクルを破棄するか
    /// </summary>
    private bool _IsDeathorDownDestory;
    /// <summary>
    /// モデル名
    /// </summary>
    private string _ModelName;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ActionByEffect(string name, float start, float end)
        : base(start, end)
    {
        _EffectName = name;
    }
    #region member function
    public override void Release()
    {
        // Returns early when no particle was spawned or its object is gone or inactive.
        if (_Particle == null || _Particle.gameObject == null || _Particle.gameObject.activeInHierarchy == false)
        {
            return;
        }

        // A LifeTime of exactly -1 is stopped with no further checks.
        if (_Particle.LifeTime == -1.0f)
        {
            _Particle.Stop();
            _Particle = null;
        }
        else if (_IsDeathorDownDestory == true)
        {
            CharacterCore charObj = Controller.Target as CharacterCore;
            if (charObj == null)
            {
                return;
            }

            // Any other particle is stopped only when this flag check passes; otherwise it keeps
            // playing.
            if (charObj.CheckChrFlag(524806u) == true)
            {
                _Particle.Stop();
                _Particle = null;
            }
        }
    }
    public override void Execute()
    {
        // Same re-arm rule as the other actions: a repeating action whose frame is back before
        // StartFrame clears its end flag.
        if (IsEnd && StartFrame > Controller.FrameTime && IsOneCall == false)
        {
            _EndAction = false;
        }
        if (IsStart == false || IsEnd == true)
        {
            return;
        }

        string effName = _EffectName;

        GameObject foundObj = Controller.Target.gameObject;
        bool isSpawn = true;

        if (IsReplacement == true)
        {
            // The replacement always maps the configured name, not an earlier result.
            effName = Controller.Replacement.Replacement(_EffectName);
        }

        if (_ModelName.IsNullOrEmpty() == false)
        {
            // With a model name set, the effect spawns only when a matching weapon is found. The
            // loop does not break, so the last match wins: with weapon ids "A1" and "A2" and model
            // name "A", it attaches to the "A2" weapon.
            isSpawn = false;
            CharacterCore charObj = Controller.Target as CharacterCore;
            if (charObj == null)
            {
                // A target that is not a character returns without ending, so it is tried again on
                // each Execute.
                return;
            }
            for (int i = 0; i < charObj.WeaponList.Count; ++i)
            {
                if (charObj.WeaponList[i] == null)
                {
                    continue;
                }
                if (charObj.WeaponList[i].Status.ModelId.StartsWith(_ModelName) == false)
                {
                    continue;
                }
                isSpawn = true;
                foundObj = charObj.WeaponList[i].gameObject;
            }
        }

        if (isSpawn)
        {
            _Particle = ParticleManager.View(foundObj, effName);
        }

        // Ends after one attempt, whether or not a particle was spawned.
        _EndAction = true;
    }
    #endregion
    #region property
    public string EffectName
    {
        set
        {
            _EffectName = value;
        }
    }

    public bool IsDeathorDownDestory
    {
        set
        {
            _IsDeathorDownDestory = value;
        }
    }

    public string ModelName
    {
        set
        {
            _ModelName = value;
        }
    }
    #endregion
}
