/*
 * Shows or hides an indicator through the animator triggers "in" and "out", according to whether
 * the player's character has HaveGeneralElement. _AnimName remembers the last trigger so each one
 * is sent only on a change. Awake registers the view, and Initilaze takes the Animator on this
 * object.
 */
using UnityEngine;

public class UIViewByGeneralElement : UIViewBase
{
  Animator _Animator = null;
  /// <summary>
  /// Starting as "out" means nothing is triggered while the element is absent from the beginning.
  /// </summary>
  string _AnimName = "out";

  public override void Initilaze()
  {
    _Animator = GetComponent<Animator>();
  }

  public override void UpdateUI()
  {
    // Skips the frame while no BattleSystemManager exists.
    if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance()) return;

    // A null playable character counts as not having the element.
    if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar != null
        && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HaveGeneralElement)
    {
      if (_AnimName == "in") return;

      _AnimName = "in";
      _Animator.SetTrigger(_AnimName);
    }
    else
    {
      if (_AnimName == "out") return;

      _AnimName = "out";
      _Animator.SetTrigger(_AnimName);
    }
  }

  //=========================================================================

  void Awake()
  {
    if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance()) return;
    SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
  }
}
