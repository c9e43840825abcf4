using UnityEngine;

/// <summary>
/// Battle start banner. It plays its IN animation and unregisters after the animation returns to
/// its start state; the battle waits while it is shown.
/// </summary>
public class UIViewbyBattleStart : UIViewBase
{
  Animator _Animator = null;

  /// <summary>
  /// アニメーションの最初のポーズ情報.
  /// </summary>
  AnimatorStateInfo _StartupAnimator = new AnimatorStateInfo();

  bool _Changed = false;

  /// <summary>
  /// ロードが終わったらtrue
  /// </summary>
  bool _IsLoaded = false;

  public override void Initilaze()
  {
    _Changed = false;
    _IsLoaded = false;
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

      if (_Animator == null || _Animator.gameObject == null)
      {
        return;
      }

      UIObject = _Animator.gameObject;

      //最初のアニメーションのポーズ情報を取得.
      _StartupAnimator = _Animator.GetCurrentAnimatorStateInfo(0);
      _Animator.SetTrigger("IN");
      _IsLoaded = true;
      return;
    }

    var animInfo = _Animator.GetCurrentAnimatorStateInfo(0);

    // Finishing requires leaving the start state and then coming back to it.
    if (_Changed == false && animInfo.fullPathHash != _StartupAnimator.fullPathHash)
    {
      _Changed = true;
      return;
    }
    else if (_Changed == true && animInfo.fullPathHash == _StartupAnimator.fullPathHash)
    {
      //アニメーションが終わったら
      SingletonByMonoBehaviour<BattleUIManager>.Instance.UnRegisterUI(this);
    }
  }

  public override void ShowUI()
  {
    //プレハブの読み込み
    gameObject.CreateAutoComponentObjectFromIndex(LocationEntityBase<QuestMainMenu>.getInstance(), "UI_parts_anim_start");
  }

  void Awake()
  {
    // Replaced by the animator's object once loading completes.
    UIObject = gameObject;
    AllowHiddenByDistance = false;
    AllowCreatePrefab = false;
  }
}
