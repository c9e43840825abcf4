using UnityEngine;

/// <summary>
/// Warning shown when a general appears or a base falls. Target picks which of the two child
/// layouts ("General" or "Base") shows, and IsTeam the colour of its base: blue for Republic, red
/// otherwise. It plays IN when shown, OUT after its display time and then hides; the battle waits
/// while it is shown.
/// </summary>
public class UIViewByWarning : UIViewBase
{
  public enum WarningTarget
  {
    General,
    Base,
  }

  static readonly float DISPLAY_TIME_OF_WARNING = 3f;

  public WarningTarget Target { get; set; }

  public ChrDefine.UnitTeam IsTeam { get; set; }

  Animator _Animator = null;
  UISprite _BaseSprite = null;
  IntervalController _DisplayInterval = null;

  /// <summary>
  /// OUTトリガーが入力されているならtrue
  /// </summary>
  bool _IsOutTrigger = false;

  public override void Initilaze()
  {
    _Animator = UIObject.GetComponent<Animator>();
    _BaseSprite = UIObject.GetComponentFromTarget<UISprite>("base");
    _DisplayInterval = new IntervalController();
    _DisplayInterval.Interval = DISPLAY_TIME_OF_WARNING;

    //表示されるときのコールバック
    EnableCallback = obj =>
    {
      foreach (WarningTarget target in System.Enum.GetValues(typeof(WarningTarget)))
      {
        GameObject layout = UIObject.FindDeepest(target.ToString(), 3);
        if (layout != null)
        {
          layout.SetActive(target == Target);
        }
      }
      if (_BaseSprite != null)
      {
        _BaseSprite.spriteName = IsTeam == ChrDefine.UnitTeam.Republic ? "game_message_blue" : "game_message_red";
      }

      _IsOutTrigger = false;
      if (_Animator != null)
      {
        _Animator.SetTrigger("IN");
      }
      _DisplayInterval.CountDownReset();
    };

    // Starts hidden, so the first SetActive(true) runs the enable callback and plays IN.
    SetActive(false);
  }

  public override void UpdateUI()
  {
    if (!ActiveUI) return;

    if (_IsOutTrigger)
    {
      SetActive(false);
      return;
    }

    //表示時間を更新
    if (_DisplayInterval.CountDownTime())
    {
      if (_Animator != null)
      {
        _Animator.SetTrigger("OUT");
      }
      _IsOutTrigger = true;
    }
  }

  void Awake()
  {
    if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance()) return;

    UIObject = gameObject;
    SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
  }
}
