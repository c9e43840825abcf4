/*
 * Abstract base for a timed action bound to a MotionController's frame clock. It holds a start and
 * end frame, one-shot, remove-after-call and replacement flags, and an _EndAction flag that
 * subclasses set once they are done. IsStart and IsEnd compare the controller's FrameTime against
 * that window, so Controller must be assigned before either is read. Subclasses do their work in
 * Execute and undo it in Release.
 */
using UnityEngine;

public abstract class ActionBase<T> where T : Component
{
    /// <summary>
    /// アクションを張るモーションコントローラーのポインタ
    /// </summary>
    private MotionController<T> _Controller;
    /// <summary>
    /// モーション開始時間
    /// </summary>
    private float _StartFrame;
    /// <summary>
    /// モーション終了時間
    /// </summary>
    private float _EndFrame;
    /// <summary>
    /// 一回のみ呼ぶ(start以降多数呼ぶアクションも存在)
    /// </summary>
    private bool _OneCall;
    /// <summary>
    /// アクション終了
    /// </summary>
    protected bool _EndAction;
    /// <summary>
    /// 呼んだ後破棄されるアクション
    /// </summary>
    private bool _DestroyedAfterCall;
    /// <summary>
    /// 置換するか
    /// </summary>
    private bool _IsReplacement;

    /// <summary>
    /// モーションコントローラに設定するActionのexecuteに渡す
    /// </summary>
    public abstract void Execute();

    //! コンストラクタ
    public ActionBase(float start, float end)
    {
        _StartFrame = start;
        _EndFrame = end;
    }
    #region member function
    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Init()
    {
        // Only the end flag is reset here; the frame window and the other flags keep their values.
        _EndAction = false;
    }
    /// <summary>
    /// 解放
    /// </summary>
    public virtual void Release()
    {
    }
    #endregion
    #region property
    public float StartFrame
    {
        get
        {
            return _StartFrame;
        }
        protected set
        {
            _StartFrame = value;
        }
    }
    public float EndFrame
    {
        get
        {
            return _EndFrame;
        }
        protected set
        {
            _EndFrame = value;
        }
    }
    public bool IsStart
    {
        get
        {
            // The start is inclusive: with a start of 10, a FrameTime of 10 already counts as
            // started.
            return _Controller.FrameTime >= _StartFrame;
        }
    }
    public bool IsEnd
    {
        get
        {
            // The end is inclusive too, so with an end of 30 the action is over at FrameTime 30. A
            // set _EndAction ends it early at any time.
            return _Controller.FrameTime >= _EndFrame || _EndAction;
        }
    }
    public bool IsOneCall
    {
        get
        {
            return _OneCall;
        }
        set
        {
            _OneCall = value;
        }
    }
    public bool DestroyedAfterCall
    {
        get
        {
            return _DestroyedAfterCall;
        }
        set
        {
            _DestroyedAfterCall = value;
        }
    }
    public MotionController<T> Controller
    {
        get
        {
            return _Controller;
        }
        set
        {
            _Controller = value;
        }
    }
    public bool IsReplacement
    {
        get
        {
            return _IsReplacement;
        }
        set
        {
            _IsReplacement = value;
        }
    }
    #endregion
    #region MonoBehaviour function
    #endregion
}
