/*
 * "Complete" banner. ShowUI loads "UI_parts_anim_complete", and UpdateUI waits for loading to
 * finish, finds the animator, fires IN and requests the "SYS_BATTLE_END" sound. It unregisters
 * from BattleUIManager once the animator has left its startup state and returned to it.
 */
using UnityEngine;

public class UIViewByComplete : UIViewBase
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

  /// <summary>
  /// Called once from UpdateUI's load step; the sound is requested on this view's own object.
  /// </summary>
  public void SwitchParameter()
  {
    _Animator.SetTrigger("IN");
    SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(this.gameObject, "SYS_BATTLE_END");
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
      SwitchParameter();
      _IsLoaded = true;
      return;
    }

    var animInfo = _Animator.GetCurrentAnimatorStateInfo(0);

    // The baseline is kept rather than replaced, so a later return to the startup state counts as
    // the end.
    if (_Changed == false && animInfo.fullPathHash != _StartupAnimator.fullPathHash)
    {
      // アニメーションのポーズ情報が変化した場合の処理.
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
    gameObject.CreateAutoComponentObjectFromIndex(LocationEntityBase<QuestMainMenu>.getInstance(), "UI_parts_anim_complete");
  }

  void Awake()
  {
    // UIObject is bound to this object until the load step switches it to the animator's object.
    UIObject = gameObject;
    AllowHiddenByDistance = false;
    AllowCreatePrefab = false;
  }
}
