/*
 * Fires a callback and/or a SendMessage to the target's GameObject while the controller's frame
 * lies inside the action window. The named constructor and the SendMessageForFunction setter make
 * it one-shot; otherwise it fires on every Execute inside the window.
 */
using UnityEngine;
using System;

public class ActionByCallback<T> : ActionBase<T> where T : Component
{
    /// <summary>
    /// コールバックアクション
    /// 返り値でアクションのキャンセルを行う
    /// </summary>
    private Func<ActionBase<T>, T, bool> _CallbackAction;
    /// <summary>
    /// 送り先の関数名
    /// </summary>
    private string _SendMessageForFunction;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ActionByCallback(string name, float start, float end)
        : base(start, end)
    {
        _SendMessageForFunction = name;
        IsOneCall = true;
    }

    public ActionByCallback(float start, float end)
        : base(start, end)
    {
    }
    #region member function
    public override void Execute()
    {
        // Re-arms a repeating action that was ended through _EndAction once the frame clock is
        // back before StartFrame, so it can fire again on the next pass.
        if (IsEnd && StartFrame > Controller.FrameTime && IsOneCall == false)
        {
            _EndAction = false;
        }
        if (IsStart == false || IsEnd == true)
        {
            return;
        }

        if (DestroyedAfterCall == true)
        {
            // Removal comes before the callback, so the callback still runs during this call.
            Controller.RemoveAction(this);
        }

        if (_CallbackAction != null)
        {
            bool ret = _CallbackAction(this, Controller.Target);
            // falseが戻ってきたら終了
            if (ret == false)
            {
                _EndAction = true;
                return;
            }
        }

        if (_SendMessageForFunction.IsNullOrEmpty() == false)
        {
            Controller.Target.gameObject.SendMessage(_SendMessageForFunction);
        }

        if (IsOneCall == true)
        {
            _EndAction = true;
        }
    }
    #endregion
    #region property
    public Func<ActionBase<T>, T, bool> Callback
    {
        set
        {
            _CallbackAction = value;
        }
    }
    public string SendMessageForFunction
    {
        set
        {
            _SendMessageForFunction = value;
            // Setting a function name forces one-shot mode.
            IsOneCall = true;
        }
    }
    #endregion
}
