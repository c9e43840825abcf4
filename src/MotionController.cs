/*
 * Drives a character's Animator from motion tags. Each tag is turned into a Bool or Trigger
 * parameter through the MotionSetting, and an enumerator that Update steps by hand once per frame
 * tracks the run of that motion. When nothing is playing, PlayMotion and its variants start a
 * motion at once. Otherwise they store a single reservation and raise a stop flag, the running
 * enumerator winds down when the Animator returns to the idle state captured in Awake, and Update
 * then plays the reservation. While a motion runs, its per-tag actions execute every frame against
 * a frame count derived from clip length and normalized time; when it ends, the actions are
 * released and end callbacks run. SwitchAnimatorOfParameter only logs an error when no setting has
 * been given, so SetMotionSetting has to come first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// モーションの管理クラス
/// </summary>
/// <typeparam name="T">キャラ(敵も含む)のスクリプトを入れる</typeparam>
public class MotionController<T> : MonoBehaviour where T : Component {

    /// <summary>
    /// 管理されるキャラクターの参照を保持しておく変数
    /// </summary>
    private T _Target;

    /// <summary>
    /// 再生されたフレームの総数.
    /// _FrameTimeの合計.
    /// 
    /// ループ再生に使われている時のみ使用
    /// </summary>
    [SerializeField]
    private float _TotalFrameTime;

    /// <summary>
    /// 再生されたフレームの数
    /// 二つの変数を足して,
    /// モーションが終わりかかっているかどうかか,
    /// もしくはモーションが連撃技が繰り出せるときどうか調べる.
    /// 
    /// */MotionControllerで管理されている技の途中でアクションが起動することはない
    /// </summary>
    [SerializeField]
    private float _FrameTime;

    /// <summary>
    /// 各キャラクターのアニメーターを保持しておく変数
    /// </summary>
    [SerializeField]
    private Animator _Animator;

    /// <summary>
    /// 再生中技を格納しておく変数
    /// </summary>
    [SerializeField]
    private MotionTag _PlayMotionTag;

    /// <summary>
    /// 古い再生中技を格納しておく変数
    /// 確か連撃時に使われている.
    /// 連撃可能な技同士なので,最後に登録した_PlayMotionTagがルーチン終了判定
    /// のところで役立たずなので
    /// 最初に登録した_OldPlayMotionTagをつかって判定する
    /// </summary>
    [SerializeField]
    private MotionTag _OldPlayMotionTag;

    /// <summary>
    /// idleモーションの情報
    /// </summary>
    [SerializeField]
    private AnimatorStateInfo _IdleState;

    /// <summary>
    /// 今再生しているモーションの情報
    /// </summary>
    [SerializeField]
    private AnimatorStateInfo _TransitionState;

    /// <summary>
    /// モーションのメインルーチン
    /// </summary>
    [SerializeField]
    private IEnumerator _MotionExecuteCoroutine;

    /// <summary>
    /// モーションのディレイ発動用メインルーチン
    /// やられモーションはこっちで遷移する
    /// </summary>
    [SerializeField]
    private IEnumerator _MotionDelayExecuteCoroutine;

    /// <summary>
    /// モーションの停止用フラグ
    /// </summary>
    [SerializeField]
    private bool _MotionStop;

    /// <summary>
    /// The setting stored by SetMotionSetting. A tag's name (via ToString) looks up a MotionData
    /// giving the Animator parameter name and whether it is a Bool or a Trigger, and
    /// ClearBoolParameter walks its whole MotionList.
    /// </summary>
    [SerializeField]
    private MotionSetting mSetting;

    /// <summary>
    /// 予約しておくモーション忘れないようにしておく変数
    /// </summary>
    [SerializeField]
    private MotionTag _ReservationMotionTag;

    /// <summary>
    /// モーションリスト
    /// </summary>
    Dictionary<MotionTag, List<ActionBase<T>>> _ActionList;

    /// <summary>
    /// モーションが死ぬときに送信するコールバックリスト
    /// </summary>
    Dictionary<MotionTag, List<Action<T>>> _EndActionCallback;

    /// <summary>
    /// モーションが始まる時に送信するコールバックリスト
    /// </summary>
    Dictionary<MotionTag, List<Action<T>>> _StartActionCallback;

    /// <summary>
    /// Actions queued by RemoveAction(ActionBase) while a motion plays. EndCallbackAndClearMember
    /// removes them from the ended tag's list and then empties this list.
    /// </summary>
    List<ActionBase<T>> _RemoveActionList;


    string _Replacement;

    #region Property
    /// <summary>
    /// ターゲットプロパティ
    /// </summary>
    public T Target {
        get { return _Target; }
    }

    /// <summary>
    /// 再生されたフレーム数
    /// </summary>
    public float FrameTime {
        // Whole frames of states already finished in a chain, plus progress in the current one.
        // After a 31-frame non-looping state ends, _TotalFrameTime is 31, and 12.4 frames into the
        // next state this returns 43.4. Both parts return to zero when a motion ends.
        get { return _TotalFrameTime + _FrameTime; }
    }

    /// <summary>
    /// モーションの1フレームあたりの時間
    /// </summary>
    public float MotionFrameRate {
        // A fixed 60 frames per second, independent of the real frame rate; clip lengths in
        // seconds are divided by it to get a frame count.
        get { return 1.0f / 60.0f; }
    }

    /// <summary>
    /// 再生中のモーションプロパティ
    /// </summary>
    public MotionTag PlayMotionTag {
        get { return _PlayMotionTag; }
        // Every assignment shifts the previous tag into _OldPlayMotionTag. After NONE is set at
        // the end of a motion, the old tag therefore still names the motion that just ended, and
        // that is the tag the end processing is called with.
        private set {
            _OldPlayMotionTag = _PlayMotionTag;
            _PlayMotionTag = value;
        }
    }

    /// <summary>
    /// 古い再生中のモーション
    /// </summary>
    public MotionTag OldMotionTag {
        get { return _OldPlayMotionTag; }
    }

    /// <summary>
    /// A format string with one placeholder; the base returns a fixed pattern that derived
    /// controllers can override.
    /// </summary>
    public virtual string Replacement {
        get {
            return "{0}_Lv1";
        }
    }
    #endregion

    /// <summary>
    /// 指定したモーション(技)の再生可否を返す
    /// 
    /// 在モーションと予約モーションを比較
    /// </summary>
    /// <param name="tag">確認するモーションタグ</param>
    /// <returns>true　可能
    ///          false　不可能</returns>
    public bool CheckPlayMotion(MotionTag tag) {
        // True when the tag is either playing or waiting as the reservation. Asking for NONE
        // returns true whenever nothing is playing or nothing is reserved.
        if (PlayMotionTag == tag)
        {
            return true;
        }

        if (_ReservationMotionTag == tag)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// モーションをセットするメソッド
    /// </summary>
    /// <param name="setting">モーションのセッティング</param>
    /// <param name="notUseCallBack">コールバック使わないなら</param>
    public void SetMotionSetting(MotionSetting setting ,bool notUseCallBack = false) {
        //アニメーション
        if (this._Animator == null || setting == null) {
            // Without an Animator or a setting nothing changes, including the existing actions.
            return;
        }

        // Actions built from an earlier setting are dropped; start and end callbacks are kept.
        if (0 != this._ActionList.Count) {
            this._ActionList.Clear();
        }

        this.mSetting = setting;

        // With notUseCallBack the new setting is stored but the action list stays empty, so no
        // per-frame actions run until SetAction adds some.
        if (notUseCallBack) {
            return;
        }

        foreach (KeyValuePair<string, MotionData> tag in this.mSetting.MotionList) {
            // アクションうごかす
            List<ActionBase<T>> actionElements = new List<ActionBase<T>>();

            // Each callback entry of a motion becomes one action object whose kind is picked by
            // call.type. Effect and Motion actions also take the model name, and Effect actions
            // take the replacement and down-or-death flags.
            foreach (MotionCallbackCall call in tag.Value.action) {
                ActionBase<T> newAction = null;
                switch (call.type) {
                case CallbackActionKind.Sound:
                    newAction = new ActionBySound<T>(call.name, call.start, call.end);
                    break;
                case CallbackActionKind.Effect:
                    newAction = new ActionByEffect<T>(call.name, call.start, call.end);
                    newAction.IsReplacement = call.isReplacement;
                    ((ActionByEffect<T>)newAction).IsDeathorDownDestory=call.isDownOrDeathDestory;
                    ((ActionByEffect<T>)newAction).ModelName = call.ModelName;
                    break;
                case CallbackActionKind.SendMessage:
                    newAction = new ActionByCallback<T>(call.name, call.start, call.end);
                    break;
                case CallbackActionKind.Motion:
                    newAction = new ActionByMotion<T>(call.name, call.start, call.end);
                    ((ActionByMotion<T>)newAction).ModelName = call.ModelName;
                    break;
                }

                // Every built action gets the one-call flag and a reference back to this
                // controller.
                newAction.IsOneCall = call.isOneCall;
                newAction.Controller = this;

                actionElements.Add(newAction);
            }

            // The string key is parsed into a MotionTag with MyRefretion.parseEnum; Dictionary.Add
            // throws ArgumentException if two keys give the same tag.
            this._ActionList.Add(MyRefretion.parseEnum<MotionTag>(tag.Key), actionElements);
        }
    }

    /// <summary>
    /// モーションを再生するメソッド.
    /// </summary>
    /// <param name="tag">再生したいモーションの名前</param>
    public void PlayMotion(MotionTag tag, bool forced = false) {
        if (_Animator == null) {
            return;
        }

        // 同じモーションなら抜ける
        if (_PlayMotionTag == tag) {
            return;
        }

        // 予約したものと違っていたら
        if (_ReservationMotionTag != MotionTag.NONE &&  //予約があって
            _ReservationMotionTag != tag &&             //予約したものと違ったら
            !forced) {                                  //強制ではないなら抜ける
            return;
        }

        // 予約されていたものと違ったら
        if (_ReservationMotionTag != MotionTag.NONE && //予約があって
            _ReservationMotionTag != tag &&            //予約したものと違ったら
            forced &&                                  //強制なら
            _EndActionCallback.ContainsKey(_ReservationMotionTag)) {//もし_ReservationMotionTagの終了時に何かのアクションが起動するなら

            // A forced play replaces a different reservation whose start callbacks already ran
            // when it was reserved, so its end callbacks run here before it is discarded.
            foreach (Action<T> action in _EndActionCallback[_ReservationMotionTag]) {
                action(_Target);
            }
        }

        // Any pending delay is cancelled, so Update no longer holds the main routine back.
        _MotionDelayExecuteCoroutine = null;

        //　モーションの始まりコールバック
        if (_StartActionCallback.ContainsKey(tag) &&//もしそのアクションが動くだったら
            _ReservationMotionTag != tag) {                                          //予約にないものだとしたら

            foreach (Action<T> action in _StartActionCallback[tag]) {
                action(_Target);
            }
        }

        _ReservationMotionTag = MotionTag.NONE; //再生したら予約は消す

        //再生終了している
        if (_PlayMotionTag == MotionTag.NONE) {
            // Nothing is playing, so the parameter is switched on and the tag recorded. The
            // enumerator is created and stepped once, which captures the last value of
            // _TransitionState as the state to ignore before Update starts stepping it.
            SwitchAnimatorOfParameter(tag, true);

            PlayMotionTag = tag;

            _MotionExecuteCoroutine = MotionExecuteCorortine();
            _MotionExecuteCoroutine.MoveNext();
        } else {
            if (forced) {
                // A forced switch ends the current motion at once: StopMotion with forced clears
                // the tag, drops the old enumerator and runs its end processing, and only then
                // does the new motion start.
                StopMotion(_PlayMotionTag, true);

                SwitchAnimatorOfParameter(tag, true);

                PlayMotionTag = tag;

                _MotionExecuteCoroutine = MotionExecuteCorortine();
                _MotionExecuteCoroutine.MoveNext();
            } else {
                // The request waits as the reservation while the current motion is told to stop.
                // Its enumerator finishes once the Animator is back in idle, and Update then plays
                // the reservation.
                _ReservationMotionTag = tag;

                StopMotion(_PlayMotionTag);
            }
        }

    }

    /// <summary>
    /// Replays a Trigger motion. If the tag is already playing it is reserved again, so Update
    /// restarts it after it ends; a Bool motion keeps playing and is left as is. Unlike PlayMotion,
    /// a different reservation is replaced without any checks or end callbacks.
    /// </summary>
    public void PlayMotionRepeat(MotionTag tag) {
        if (_Animator == null) {
            return;
        }

        if (_PlayMotionTag == tag) {
            MotionData motion = mSetting.GetMotion(tag.ToString()) ;
            if (motion == null)
            {
                return;
            }

            if (motion.type == MotionParameterType.Bool) {
                return;
            }

            // Start callbacks do not run for the repeat, because PlayMotion skips them when the
            // tag equals the reservation.
            _ReservationMotionTag = tag;

            return;
        }

        _MotionDelayExecuteCoroutine = null;

        //　モーションの始まりコールバック
        if (_StartActionCallback.ContainsKey(tag) &&//もしそのアクションが動くだったら
            _ReservationMotionTag != tag) {                                          //予約にないものだとしたら

            foreach (Action<T> action in _StartActionCallback[tag]) {
                action(_Target);
            }
        }

        _ReservationMotionTag = MotionTag.NONE; //再生したら予約は消す

        //再生終了している
        if (_PlayMotionTag == MotionTag.NONE) {
            SwitchAnimatorOfParameter(tag, true);

            PlayMotionTag = tag;

            _MotionExecuteCoroutine = MotionExecuteCorortine();

            _MotionExecuteCoroutine.MoveNext();
        } else {
            _ReservationMotionTag = tag;

            StopMotion(_PlayMotionTag);
        }

    }

    /// <summary>
    /// モーションディレイを再生
    /// </summary>
    /// <param name="tag">再生したいモーションの名前</param>
    /// <param name="_delay_time">ディレイ時間秒数</param>
    public void PlayMotionDelay(MotionTag tag,float _delay_time) {
        if (_Animator == null) {
            return;
        }

        // 同じモーションなら抜ける
        if (_PlayMotionTag == tag) {
            return;
        }

        // 予約したものと違っていたら
        if (_ReservationMotionTag != MotionTag.NONE &&  //予約があって
            _ReservationMotionTag != tag) {             //予約したものと違ったら
            // A pending reservation always wins here, as this method has no forced option.
            return;
        }

        //　モーションの始まりコールバック
        if (_StartActionCallback.ContainsKey(tag) &&//もし始まり時に何かのアクションが動くだったら
            _ReservationMotionTag != tag) {                                          //予約にないものだとしたら

            foreach (Action<T> action in _StartActionCallback[tag]) {
                action(_Target);
            }
        }

        _ReservationMotionTag = MotionTag.NONE;     //再生したら予約は消す


        //再生終了している
        if (_PlayMotionTag == MotionTag.NONE) {
            SwitchAnimatorOfParameter(tag, true);

            PlayMotionTag = tag;

            _MotionExecuteCoroutine = MotionExecuteCorortine();

            _MotionExecuteCoroutine.MoveNext();

        } else {
            // The delay enumerator is stepped once to count its first frame. While it runs, Update
            // returns before stepping the main routine, so the current motion's stop is only
            // noticed after the delay. Example: with 0.11 s and a steady 1/60 s delta, the count
            // passes 0.11 after seven additions, and the main routine is stepped again on the
            // eighth Update after this call.
            _MotionDelayExecuteCoroutine = MotionDelayExecuteCoroutine(_delay_time);

            _MotionDelayExecuteCoroutine.MoveNext();

            _ReservationMotionTag = tag;

            StopMotion(_PlayMotionTag);
        }

    }

    /// <summary>
    /// モーションの再生を予約するメソッド
    /// </summary>
    /// <param name="tag">再生したいモーションの名前</param>
    public void ReservationMotion(MotionTag tag) {
        // With nothing playing, the motion is started at once through PlayMotion instead of being
        // reserved.
        if (PlayMotionTag == MotionTag.NONE) {
            PlayMotion(tag);
            return;
        }

        // The start callbacks run on reserving, as in PlayMotion, which skips them when it plays the
        // reservation.
        if (_StartActionCallback.ContainsKey(tag) &&
            _ReservationMotionTag != tag) {

            foreach (Action<T> action in _StartActionCallback[tag]) {
                action(_Target);
            }
        }

        // A new reservation overwrites an earlier one without running that one's end callbacks.
        _ReservationMotionTag = tag;
    }

    /// <summary>
    /// 再生中のモーションを止めるメソッド
    /// </summary>
    public void StopMotion(MotionTag tag, bool forced = false) {
        if (tag == MotionTag.NONE) {
            return;
        }

        if (_Animator == null) {
            return;
        }

        // 再生中と違うタグの命令を受けた
        if (_PlayMotionTag != tag) {
            //予約にあるのなら,予約から除く
            if (_ReservationMotionTag == tag) {
                // Cancelling a reservation also cancels its delay and runs the end processing,
                // matching the start callbacks already run when it was reserved.
                _MotionDelayExecuteCoroutine=null;
                _ReservationMotionTag = MotionTag.NONE;
                EndCallbackAndClearMember(tag);
            }

            return;
        }

        // A non-forced stop is requested only once. Repeated calls return until the enumerator
        // finishes and EndCallbackAndClearMember clears the flag.
        if (_MotionStop && !forced) {
            return;
        }

        // タグの停止処理
        SwitchAnimatorOfParameter(tag, false);

        // A forced stop finishes everything now. A normal stop only sets the flag, and the
        // enumerator clears the tag and runs the end processing once the Animator reaches idle.
        // For a Trigger motion the parameter switch above does nothing.
        if (forced) {
            PlayMotionTag = MotionTag.NONE;

            _MotionExecuteCoroutine = null;

            EndCallbackAndClearMember(tag);
        } else {
            _MotionStop = true;
        }
    }

    /// <summary>
    /// 再生中のモーションとブレンド遷移の全ブーリアンをfalseにするメソッド
    /// 
    /// 予期せぬアクションハンドルを免れるめに
    /// ブーリアンを直接falseにしない
    /// _MotionStopを使ってコルーチン内でやるように
    /// </summary>
    public void StopMotionAll() {
        if (_Animator == null) {
            return;
        }

        if (_PlayMotionTag == MotionTag.NONE) {
            return;
        }

        if (_MotionStop) {
            return;
        }

        // Every Bool parameter is cleared, not just the playing one, and the flag is set so the
        // enumerator winds down as for a normal stop.
        ClearBoolParameter();

        _MotionStop = true;
    }

    /// <summary>
    /// ブーリアンをクリアするメソッド
    /// </summary>
    public void ClearBoolParameter() {
        if (_Animator == null) {
            return;
        }

        // Each Bool entry of the setting is reset by its parameter name and Trigger entries are
        // skipped; this needs mSetting to have been set.
        foreach (KeyValuePair<string, MotionData> motion in mSetting.MotionList) {
            if (motion.Value.type != MotionParameterType.Bool) {
                continue;
            }
            _Animator.SetBool(motion.Value.name, false);
        }
    }

    /// <summary>
    /// モーションにアクションをセットするメソッド
    /// </summary>
    /// <param name="tag">対象のモーション</param>
    /// <param name="action">セットするアクション</param>
    public void SetAction(MotionTag tag, ActionBase<T> action) {
        if (_Animator == null) {
            return;
        }

        // タグが登録されていないならタグをこのタイミングで登録する
        if (!_ActionList.ContainsKey(tag)) {
            _ActionList.Add(tag, new List<ActionBase<T>>());
        }

        // コントローラーを登録する
        action.Controller = this;

        // The same action object can be added twice and then executes twice.
        _ActionList[tag].Add(action);
    }

    /// <summary>
    /// モーションからアクションを削除するメソッド
    /// </summary>
    /// <param name="tag">対象のモーション</param>
    public void RemoveAction(MotionTag tag) {
        if (_Animator == null) {
            return;
        }

        if (!_ActionList.ContainsKey(tag)) {
            return;
        }

        // The list of the playing motion is kept, since the running enumerator and the end
        // processing still use it.
        if (_PlayMotionTag == tag) {
            return;
        }

        _ActionList.Remove(tag);
    }

    /// <summary>
    /// モーションから単一のアクションを削除するメソッド
    /// </summary>
    /// <param name="action">対象のアクション</param>
    public void RemoveAction(ActionBase<T> action) {
        if (_Animator == null) {
            return;
        }

        // With nothing playing the call has no effect and the action is not removed.
        if (_PlayMotionTag == MotionTag.NONE) {
            return;
        }

        // EndCallbackAndClearMember takes queued actions out of the list of the motion that ends,
        // not of the tag the action was added under.
        _RemoveActionList.Add(action);
        //プレイ中に削除は無理なので,モーション終了時に削除する
    }


    /// <summary>
    /// モーション終了時に送信するコールバックを登録するメソッド
    /// </summary>
    /// <param name="tag">対象のモーション</param>
    /// <param name="callback">送信するコールバック</param>
    public void AddEndActionCallback(MotionTag tag, System.Action<T> callback) {
        if (_Animator == null) {
            return;
        }

        // タグが登録されていないならタグをこのタイミングで登録する
        if (!_EndActionCallback.ContainsKey(tag)) {
            _EndActionCallback.Add(tag, new List<System.Action<T>>());
        }

        // 既に登録していたら除外
        if (_EndActionCallback[tag].Contains(callback)) {
            return;
        }

        _EndActionCallback[tag].Add(callback);
    }

    /// <summary>
    /// モーション開始時に送信するコールバックを追加
    /// </summary>
    /// <param name="tag">再生したいモーションの名前</param>
    /// <param name="callback">モーションが開始した時に送信するデリゲート</param>
    public void AddStartActionCallback(MotionTag tag, System.Action<T> callback) {
        if (_Animator == null) {
            return;
        }
        
        // タグが登録されていないならタグをこのタイミングで登録する
        if (!_StartActionCallback.ContainsKey(tag)) {
            _StartActionCallback.Add(tag, new List<System.Action<T>>());
        }

        // Unlike end callbacks, duplicates are not filtered, so the same delegate added twice runs
        // twice at each start.
        _StartActionCallback[tag].Add(callback);
    }

    /// <summary>
    /// 登録したコールバックを削除するメソッド
    /// </summary>
    /// <param name="tag">削除対象のモーションタグ</param>
    public void ClearActionCallback(MotionTag tag) {
        if (_Animator == null) {
            return;
        }

        // Removes both callback lists for the tag; its actions in _ActionList are left alone.
        if (_StartActionCallback.ContainsKey(tag)) {
            _StartActionCallback.Remove(tag);
        }

        if (_EndActionCallback.ContainsKey(tag)) {
            _EndActionCallback.Remove(tag);
        }
    }

    /// <summary>
    /// モーションに登録しているアクションの数を返す
    /// </summary>
    /// <param name="_tag">取得対象</param>
    /// <returns>モーションに登録されているアクションの数</returns>
    public int GetActionCount(MotionTag _tag) {
        // Throws KeyNotFoundException when the tag has no action list.
        return _ActionList[_tag].Count;
    }

    /// <summary>
    /// アニメーターのパラメーターを切り替えるメソッド
    /// </summary>
    /// <param name="tag">変更するタグ</param>
    /// <param name="state">変更する状態</param>
    private void SwitchAnimatorOfParameter(MotionTag tag, bool state) {
        if (tag == MotionTag.NONE) {
            return;
        }
        if(mSetting == null) {
            Debug.LogError("Please Execute SetMotionSetting Method");
            return;
        }

        // The tag's enum name is the key into the setting, and the MotionData found supplies the
        // Animator parameter name.
        MotionData mot = mSetting.GetMotion(tag.ToString());

        if (mot == null) {
            Debug.LogError("Trying to play a non-existent motion of setting. Target:{0} Name:{1}", this.Target.gameObject.name, tag.ToString());
            return;
        }

        switch (mot.type) {
            case MotionParameterType.Trigger:
                // トリガーはTrue以外が来たら不正
                if(state == true)
                    this._Animator.SetTrigger(mot.name);
                break;
            case MotionParameterType.Bool:
                this._Animator.SetBool(mot.name, state);
                break;
            default:
                Debug.LogError("Not Supported Type of Animator Parameter.ParameterType must be of Boolean or trigger. \nTarget:{0} \nMotionName:{1} \nType:{2}", Target.gameObject, this.name, tag,mot.type);
                break;
        }
    }

    /// <summary>
    /// モーションが再生中のメインルーチン
    /// </summary>
    /// <returns>終了云々</returns>
    private IEnumerator MotionExecuteCorortine() {
        // The last recorded state is kept so the first loop ignores a next state that was already
        // under way before this motion was requested.
        AnimatorStateInfo oldNextInfo = _TransitionState;
        int motionFrameNum = 0;
        float normalizedTime = 0.0f;
        bool changed = false;
        bool endMotion = false;
        // Update steps this enumerator directly with MoveNext, so yielding this object or 0 does
        // not wait for the end of the frame; each yield just ends the step for the current Update.
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        yield return wait;

        // First phase: wait until the Animator has started a transition (non-zero next-state
        // length) into a state that is neither the one recorded at start nor idle. That marks the
        // requested motion as begun.
        while (true) {
            _TransitionState = _Animator.GetCurrentAnimatorStateInfo(0);
            AnimatorStateInfo nextInfo = _Animator.GetNextAnimatorStateInfo(0);
            if (nextInfo.length != 0 && nextInfo.fullPathHash != oldNextInfo.fullPathHash && nextInfo.fullPathHash != _IdleState.fullPathHash) {
                break;
            }

            // A stop during this wait abandons the motion. The loop waits until the current state
            // is idle, then clears the tag and Bool parameters and ends the motion through
            // _OldPlayMotionTag, which the setter has just filled with the stopped tag.
            if (_MotionStop) {
                yield return 0;

                while (true) {
                    _TransitionState = _Animator.GetCurrentAnimatorStateInfo(0);
                    yield return wait;

                    if (_TransitionState.fullPathHash == _IdleState.fullPathHash) {
                        break;
                    }
                }

                PlayMotionTag = MotionTag.NONE;

                ClearBoolParameter();

                EndCallbackAndClearMember(_OldPlayMotionTag);

                _TransitionState = _IdleState;

                yield break;
            }

            yield return wait;
        }

        if(Target == null) {
            yield break;
        }

        // アクションの初期化
        if (_ActionList.ContainsKey(_PlayMotionTag)) {
            // The motion has begun, so each of its actions is initialised and executed once before
            // per-frame tracking starts.
            foreach (ActionBase<T> action in _ActionList[_PlayMotionTag]) {
                action.Init();
                action.Execute();
            }
        }

        // Second phase: follow the Animator through the motion's states, keeping _FrameTime as the
        // frame position in the current state, until it returns to idle.
        while (true) {
            _TransitionState = _Animator.GetCurrentAnimatorStateInfo(0);

            while (!_MotionStop) {
                // endMotion is set when the last non-looping state finished with no further state,
                // or only idle, next; the loop exits once the current state has also reached its
                // end.
                if (endMotion && _TransitionState.normalizedTime >= 1.0f) {
                    yield return 0;
                    break;
                }

                // Until the transition into the state finishes (next-state length 0, which sets
                // changed), the frame position is read from the next state; afterwards it comes
                // from the current state.
                if (!changed) {
                    _TransitionState = _Animator.GetNextAnimatorStateInfo(0);

                    if (_TransitionState.fullPathHash == _IdleState.fullPathHash) {
                        yield return 0;
                        continue;
                    }

                    if (_TransitionState.length == 0.0f) {
                        changed = true;
                        yield return 0;
                        continue;
                    }

                    // The frame count is the clip length in 1/60 s frames plus one, and only the
                    // fractional part of the normalized time is used, so looping clips restart
                    // from zero. Example: a 0.51 s clip gives (int)30.6 + 1 = 31 frames, and
                    // normalized time 1.4 gives _FrameTime of about 31 × 0.4 = 12.4.
                    motionFrameNum = (int)(_TransitionState.length / MotionFrameRate) + 1;
                    normalizedTime = _TransitionState.normalizedTime % 1.0f;
                } else {
                    _TransitionState = _Animator.GetCurrentAnimatorStateInfo(0);

                    motionFrameNum = (int)(_TransitionState.length / MotionFrameRate) + 1;
                    normalizedTime = _TransitionState.normalizedTime % 1.0f;
                }

                // Reaching idle after the transition ends the tracking of this state.
                if (changed && _TransitionState.fullPathHash == _IdleState.fullPathHash) {
                    break;
                }

                _FrameTime = motionFrameNum * normalizedTime;

                if (!changed) {
                    yield return 0;
                } else {
                    // When a non-looping state has played through, its frames are added to
                    // _TotalFrameTime and _FrameTime restarts at zero, so FrameTime keeps counting
                    // across chained states. endMotion is set when nothing but idle, or no state,
                    // follows.
                    if (changed && !_TransitionState.loop && _TransitionState.normalizedTime >= 1.0f) {
                        _TransitionState = _Animator.GetNextAnimatorStateInfo(0);
                        if (_TransitionState.length == 0.0f) {
                            endMotion = true;
                        }else  {
                            if (_TransitionState.fullPathHash == _IdleState.fullPathHash) {
                                endMotion = true;
                            }
                            
                        }

                        _TotalFrameTime += motionFrameNum;
                        _FrameTime = 0.0f;

                        break;
                    }

                    yield return 0;
                }
            }

            // After the inner loop, whether it was left by a finished state or by the stop flag, a
            // state other than idle starts tracking again for the next state in the chain.
            yield return 0;

            if (_TransitionState.fullPathHash != _IdleState.fullPathHash) {
                endMotion = false;
                changed = false;
                motionFrameNum = 0;
                normalizedTime = 0.0f;
            } else {
                // Idle with a transition still in progress is not yet treated as the end, and the
                // outer loop runs again.
                if (_Animator.GetNextAnimatorStateInfo(0).length != 0.0f) {
                    continue;
                }
                // End of the motion: the tag becomes NONE, Bool parameters are cleared, and end
                // processing runs for the ended tag via _OldPlayMotionTag.
                _TransitionState = _IdleState;

                PlayMotionTag = MotionTag.NONE;

                ClearBoolParameter();

                EndCallbackAndClearMember(_OldPlayMotionTag);

                break;
            }
        }
    }

    /// <summary>
    /// ディレイを管理しているルーチン
    /// </summary>
    /// <param name="_time">ディレイにしたい時間</param>
    /// <returns></returns>
    private IEnumerator MotionDelayExecuteCoroutine(float _time) {
        // Adds Time.deltaTime once per MoveNext until the total strictly exceeds _time, then
        // yields once more before finishing, which keeps Update holding the main routine for one
        // extra step.
        float time = 0;//カウント用
        while (true) {
            if (time>_time) {//作ったディレイ
                break;
            }
            time += Time.deltaTime;//加算
            yield return new WaitForEndOfFrame();
        }
        yield return 0;

    }
    /// <summary>
    /// モーションが終わった時に一括で命令を下すメソッド
    /// </summary>
    /// <param name="callTag">終了するモーション</param>
    void EndCallbackAndClearMember(MotionTag callTag) {
        // Order: actions are released, end callbacks run, then actions queued by RemoveAction are
        // taken out of this tag's list. Finally the frame counters, the stop flag and the removal
        // queue are reset for the next motion.
        if (_ActionList.ContainsKey(callTag)) {
            foreach (ActionBase<T> action in _ActionList[callTag]) {
                action.Release();
            }
        }

        if (_EndActionCallback.ContainsKey(callTag)) {
            foreach (Action<T> action in _EndActionCallback[callTag]) {
                action(_Target);
            }
        }

        foreach (ActionBase<T> action in _RemoveActionList) {
            _ActionList[callTag].Remove(action);
        }

        _FrameTime = 0;

        _TotalFrameTime = 0;

        _MotionStop = false;

        _RemoveActionList.Clear();

    }

    /// <summary>
    /// アクションを実行するメソッド
    /// </summary>
    private void ExecuteCallbackAction() {
        if (!_ActionList.ContainsKey(_PlayMotionTag)) {
            return;
        }
        foreach (ActionBase<T> action in _ActionList[_PlayMotionTag]) {
            action.Execute();
        }
    }

    /// <summary>
    /// 起動時に自動で呼ばれるメソッド
    /// 初期化用
    /// </summary>
    private void Awake() {
        // The Animator and target are searched in this object and its children first, then on the
        // object from GetParent().
        this._Animator = gameObject.GetComponentInChildren<Animator>();
        this._Target = gameObject.GetComponentInChildren<T>();

        if (this._Animator == null || this._Target == null) {
            if (this._Target == null)
            {
                this._Target = this.gameObject.GetParent().GetComponent<T>();
            }
            
            if (this._Animator == null) {
                this._Animator = gameObject.GetParent().GetComponent<Animator>();
            }
            
            //モデル用モーションコンポーネントです
            if (this._Animator == null || this._Target == null) {
                UnityEngine.Debug.LogError (string.Format("Not Find Animator or Target Component Name:{0}", this.gameObject.name));
                UnityEngine.Debug.LogError ("Destroy myself for can't running normally");
                // Returning here leaves the dictionaries and removal list uncreated; most public
                // methods return early on a missing Animator before touching them.
                return;
            }
        }

        _ActionList = new Dictionary<MotionTag, List<ActionBase<T>>>();

        _EndActionCallback = new Dictionary<MotionTag, List<Action<T>>>();

        _StartActionCallback = new Dictionary<MotionTag, List<Action<T>>>();

        _RemoveActionList = new List<ActionBase<T>>();

        // Whatever state layer 0 is in at Awake is taken as idle, and every end-of-motion check
        // compares against its fullPathHash.
        _IdleState = this._Animator.GetCurrentAnimatorStateInfo(0);
    }

    /// <summary>
    /// 毎フレーム呼ばれるメソッド
    /// 各モーション固有の処理
    /// </summary>
    private void Update() {
        if (_Target == null) {
            return;
        }

        if (this.gameObject == null) {
            return;
        }

        // With no motion running, a pending reservation is played here.
        if (_MotionExecuteCoroutine == null) {
            if (this._ReservationMotionTag != MotionTag.NONE)
            {
                this.PlayMotion(_ReservationMotionTag);
            }
            
            return;
        }

        //プレイユニットモーションがディレイしていればディレイを実行
        //ディレイせずに実行すると、PlayMotionによって新しいディレイが入ってしまいエラーがでる。
        if(_MotionDelayExecuteCoroutine != null) {
            if(!_MotionDelayExecuteCoroutine.MoveNext()) {
                _MotionDelayExecuteCoroutine = null;
            }else {
                return;
            }
        }

        // The routine is held in a local because its step can run callbacks that call PlayMotion
        // and replace _MotionExecuteCoroutine. Only an unchanged, finished routine is cleared,
        // after which the reservation is played.
        IEnumerator routine = _MotionExecuteCoroutine;
        if (!routine.MoveNext() && _MotionExecuteCoroutine == routine) {
            _MotionExecuteCoroutine = null;
            if (_ReservationMotionTag != MotionTag.NONE) {
                PlayMotion(_ReservationMotionTag);
            }
        }

        // While the playing tag has actions and the frame position is non-zero, every action is
        // executed each frame.
        if (_ActionList.ContainsKey(_PlayMotionTag) && FrameTime != 0.0f) {
            this.ExecuteCallbackAction();
        }
    }
}
