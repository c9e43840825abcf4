/*
 * Battle result banner. ShowUI loads the "UI_parts_anim_clear" object under this view, and
 * UpdateUI waits for loading to finish before taking the child animator. It then fires WIN, LOSE
 * or DRAW according to Result and remembers the matching out trigger. After that it tracks two
 * state changes away from the startup state. When the current state's normalizedTime reaches 1, it
 * sets the out trigger and unregisters from BattleUIManager. Result must be set before loading
 * completes, because it is read only once.
 */
using System;
using UnityEngine;

public class UIViewByClear : UIViewBase
{
  public enum BattleResult
  {
    Win,    //勝ち
    Lose,   //負け
    Draw    //引き分け
  }

  /// <summary>
  /// BattleResultの結果
  /// </summary>
  public BattleResult Result
  {
    get;
    set;
  }

  /// <summary>
  /// Null until UpdateUI finds it after loading.
  /// </summary>
  Animator _Animator = null;

  /// <summary>
  /// アニメーションの最初のポーズ情報.
  /// </summary>
  AnimatorStateInfo _StartupAnimator = new AnimatorStateInfo();

  bool _Changed = false;

  bool _Changed2 = false;

  /// <summary>
  /// Filled by SwitchParameter; empty until then.
  /// </summary>
  string ReserveAnimName = String.Empty;

  /// <summary>
  /// ロードが終わったらtrue
  /// </summary>
  bool _IsLoaded = false;

  /// <summary>
  /// Clearing the flags makes UpdateUI take the animator again and replay the whole sequence.
  /// </summary>
  public override void Initilaze()
  {
    _Changed = false;
    _Changed2 = false;
    _IsLoaded = false;
  }

  /// <summary>
  /// アニメーターのトリガー制御
  /// </summary>
  public void SwitchParameter()
  {
    // If Result was never set, it holds its default value, Win.
    switch (Result)
    {
      case BattleResult.Win:
        _Animator.SetTrigger("WIN");
        ReserveAnimName = "WIN_OUT";
        break;

      case BattleResult.Lose:
        _Animator.SetTrigger("LOSE");
        ReserveAnimName = "LOSE_OUT";
        break;

      case BattleResult.Draw:
        _Animator.SetTrigger("DRAW");
        ReserveAnimName = "DRAW_OUT";
        break;
    }
  }

  public override void UpdateUI()
  {
    if (!_IsLoaded)
    {
      //ロード中ならアニメータを取得できない
      if (LoadBase.isLoading())
      {
        return;
      }

      _Animator = gameObject.GetComponentInChildren<Animator>();

      // Retries every frame until the loaded object's animator exists.
      if (_Animator == null || _Animator.gameObject == null)
      {
        return;
      }

      // Points UIObject at the animated child so ActiveUI and SetActive act on it.
      UIObject = _Animator.gameObject;

      //最初のアニメーションのポーズ情報を取得.
      _StartupAnimator = _Animator.GetCurrentAnimatorStateInfo(0);
      SwitchParameter();
      _IsLoaded = true;
      return;
    }

    var animInfo = _Animator.GetCurrentAnimatorStateInfo(0);

    //一回目の変化なら
    if (_Changed == false && _Changed2 == false && animInfo.fullPathHash != _StartupAnimator.fullPathHash)
    {
      //変化したアニメーションのポーズ情報を取得.
      _StartupAnimator = animInfo;
      _Changed = true;
      return;
    }
    //ニ回目
    else if (_Changed == true && _Changed2 == false && animInfo.fullPathHash != _StartupAnimator.fullPathHash)
    {
      //三回目は、アニメーションが終わったら取得予定
      _Changed2 = true;
      return;
    }

    // After both changes, waits for the current state to reach its end before leaving.
    if (_Changed == true && _Changed2 == true && animInfo.normalizedTime >= 1.0f)
    {
      //アニメーションをOUTに移行
      _Animator.SetTrigger(ReserveAnimName);

      //アニメーションが終わったらリストから外して開放
      SingletonByMonoBehaviour<BattleUIManager>.Instance.UnRegisterUI(this);
    }
  }

  public override void ShowUI()
  {
    //プレハブの読み込み
    gameObject.CreateAutoComponentObjectFromIndex(LocationEntityBase<QuestMainMenu>.getInstance(), "UI_parts_anim_clear");
  }

  void Awake()
  {
    AllowHiddenByDistance = false;
    // The prefab path is off, so CreateUI calls ShowUI to load the content.
    AllowCreatePrefab = false;
  }
}
