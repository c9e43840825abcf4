/*
 * Drives an Animator through four bool parameters named after the types values, or triggers of the
 * same names. A caller picks a type, optionally with a callback; a coroutine then polls the
 * layer-0 state each frame until it reaches the loop or disable state built from AnimatorLayer and
 * AnimatorState, and runs the callback once. The callback field is shared: each new call replaces
 * or clears it, so an earlier request's callback is dropped. With isAutoPlay, AwakeType is applied
 * at start and on each enable.
 */
using System;
using System.Collections;

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 専用Animator制御クラス
/// </summary>
public class BRINENEX_Animator_Controll : BRINENEX_Animator_ControllBase
{
  [SerializeField]
  public types AwakeType;

  /// <summary>
  /// Each name minus its state_ prefix fills the {0} in AnimatorState; only loop and disable are
  /// polled here.
  /// </summary>
  public enum states
  {
    state_in,
    state_loop,
    state_out,
    state_disable,
  }

  public enum types
  {
    IN,
    OUT,
    VIEW,
    STOP,
  }

  Action boolCallBackAction;
  public bool isMoveCallbackCoroutine;

  public string AnimatorLayer = "Base Layer";
  public string AnimatorState = "Window@{0}";

  public bool isAutoPlay = true;
  public string ParameterName = "IN";



  /// <summary>
  /// Animatorでの無効状態判定
  /// </summary>
  public bool isMecanimDisable
  {
    get
    {
      return isMecanim(states.
        state_disable);
    }
  }


  /// <summary>
  /// Animatorでの終了状態判定
  /// </summary>
  public bool isMecanimEnable
  {
    get
    {
      return isMecanim(states.
        state_loop);
    }
  }

  /// <summary>
  /// Animatorでの流れ判定を行う
  /// </summary>
  public bool isMecanim(states s)
  {
    if (anim == null) return false;

    var state = anim.GetCurrentAnimatorStateInfo(0);
    var state_name = string.Format(AnimatorState,getState(s));
    // For state_loop with the defaults this gives "Window@loop", then "Base Layer.Window@loop",
    // whose hash is compared with the full path hash of layer 0's current state.
    var ani = string.Format("{0}.{1}",AnimatorLayer,state_name);

    return state.fullPathHash == Animator.StringToHash(ani);
  }


  /// <summary>
  /// 状態を文字で返す
  /// </summary>
  string getState(states s)
  {
    return s.ToString().Replace("state_",string.Empty);
  }


  void Start()
  {
    if (isAutoPlay) setBool(AwakeType);
  }

  void OnEnable()
  {
    if (isAutoPlay) setBool(AwakeType);
  }

  /// <summary>
  /// Bool系アニメーションを動かす
  /// </summary>
  public void setBool(types t)
  {
    // Clearing the pending callback keeps a poll that is still running from firing an older
    // request's callback.
    boolCallBackAction = null;

    if (this)
    {
      StopCoroutine(setBoolCallback());
    }


    setBool(t.ToString(),Enum.GetNames(typeof(types)));
  }

  /// <summary>
  /// Trigger系アニメーションを動かす
  /// </summary>
  public void SetTrigger(types t)
  {
    boolCallBackAction = null;

    if (this)
    {
      StopCoroutine(setBoolCallback());

      SetTrigger(t.ToString());
    }
  }

  /// <summary>
  /// Bool系アニメーションを動かす
  /// </summary>
  public void setBool(types t,Action callback,bool changeactive = true)
  {
    // Activation comes first because the coroutine below can start only on an active object; the
    // callback may deactivate it again for OUT or STOP.
    gameObject.SetActive(true);

    setBool(t.ToString(),Enum.GetNames(typeof(types)));
    boolCallBackAction = () =>
      {
        if (changeactive)
        {
          if (t == types.OUT || t == types.STOP)
          {
            gameObject.SetActive(false);
          }
        }

        callback();
      };
    StartCoroutine( setBoolCallback());
  }

  /// <summary>
  /// Trigger系アニメーションを動かす
  /// </summary>
  public void SetTrigger(types t,Action callback,bool changeactive = true)
  {
    gameObject.SetActive(true);

    SetTrigger(t.ToString());
    boolCallBackAction = () =>
      {
        if (changeactive)
        {
          if (t == types.OUT || t == types.STOP)
          {
            gameObject.SetActive(false);
          }
        }

        callback();
      };
    StartCoroutine( setBoolCallback());
  }

  IEnumerator setBoolCallback()
  {
    isMoveCallbackCoroutine = true;

    // Waiting one frame lets the Animator act on the new parameters before its state is checked.
    yield return true;

    while (true)
    {
      if (isMecanimDisable)
      {
        break;
      }
      else if (isMecanimEnable)
      {
        break;
      }

      yield return true;
    }

    // This is null when a newer call cleared it, and clearing it after the call keeps it from
    // running twice.
    if (boolCallBackAction != null)
    {
      boolCallBackAction();
      boolCallBackAction = null;
    }

    isMoveCallbackCoroutine = false;
    yield break;
  }

  [ContextMenu("1.FREE INPUT PARAMETER")]
  void playParameterName()
  {
    // A ParameterName that matches no types name sets all four bools false.
    setBool(ParameterName,Enum.GetNames(typeof(types)));
  }

  [ContextMenu("2.IN")]
  void playIN()
  {
    setBool(types.IN);
  }

  [ContextMenu("3.OUT")]
  void playOUT()
  {
    setBool(types.OUT);
  }

  [ContextMenu("4.VIEW")]
  void playVIEW()
  {
    setBool(types.VIEW);
  }

  [ContextMenu("5.STOP")]
  void playSTOP()
  {
    setBool(types.STOP);
  }

  [ContextMenu("6.CHECK STATE")]
  void getStateInstance()
  {
    var state = anim.GetCurrentAnimatorStateInfo(0);

    Debug.Log("state :{0}",state.fullPathHash);
  }
}
