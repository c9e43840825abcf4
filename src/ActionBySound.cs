/*
 * Plays a named 3D sound effect at the target once the action window opens, through the
 * AudioManager3D singleton, then ends. It uses the same re-arm rule as the other actions.
 */
using UnityEngine;

public class ActionBySound<T> : ActionBase<T> where T : Component
{
    /// <summary>
    /// 再生されるエフェクトの名前
    /// </summary>
    private string _PlaySoundName;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ActionBySound(string name, float start, float end)
        : base(start, end)
    {
        _PlaySoundName = name;
    }

    public override void Execute()
    {
        if (IsEnd && StartFrame > Controller.FrameTime && IsOneCall == false)
        {
            _EndAction = false;
        }
        if (IsStart == false || IsEnd == true)
        {
            return;
        }

        // With no audio manager, controller or target, nothing plays, but the action is still
        // marked ended.
        if (SingletonByMonoBehaviour<AudioManager3D>.HasInstance() && Controller != null && Controller.Target != null)
        {
            SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(Controller.Target.gameObject, _PlaySoundName);
        }

        _EndAction = true;
    }
}
