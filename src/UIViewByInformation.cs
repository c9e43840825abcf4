/*
 * Message popup. Initilaze finds the label, the "base" sprite and the animator, sets a 2-second
 * IntervalController and an EnableCallback that shows the current text, plays IN and restarts the
 * timer, then starts the view hidden. MessageIndex stores the text and, while the popup is shown
 * and not fading, updates the label and extends the display time. UpdateUI counts down; on expiry
 * it fires OUT and sets _IsOutTrigger, and the next call deactivates UIObject directly. ShowTeam
 * uses blue for Republic and red for any other team.
 */
using UnityEngine;

public class UIViewByInformation : UIViewBase
{
  /// <summary>
  /// 表示するテキスト
  /// </summary>
  UILabel _Label = null;

  IntervalController _DisplayInterval = null;
  static readonly float DISPLAY_TIME_OF_MESSAGE = 2f;

  Animator _Animator = null;
  string _MessageText = null;

  /// <summary>
  /// OUTトリガーが入力されているならtrue
  /// </summary>
  bool _IsOutTrigger = false;

  UISprite _LabelSprite = null;

  public string MessageIndex
  {
    set
    {
      //テキストは入れさせてもらう
      _MessageText = value;

      // While hidden or fading, the text is kept for the next EnableCallback.
      if (!ActiveUI || _IsOutTrigger)
        return;

      _Label.text = _MessageText;

      //表示時間を延長
      _DisplayInterval.CountDownReset();

      _IsOutTrigger = false;
    }
  }

  public ChrDefine.UnitTeam ShowTeam
  {
    set
    {
      if (_LabelSprite == null) return;
      if (value == ChrDefine.UnitTeam.Republic)
        _LabelSprite.spriteName = "game_message_blue";
      else
        _LabelSprite.spriteName = "game_message_red";
    }
  }

  public override void Initilaze()
  {
    //============================
    // コンポーネントのロード
    //============================
    _Label = UIObject.GetComponentFromTarget<UILabel>("Label");
    _LabelSprite = UIObject.GetComponentFromTarget<UISprite>("base");

    _Animator = UIObject.GetComponent<Animator>();
    _DisplayInterval = new IntervalController();
    _DisplayInterval.Interval = DISPLAY_TIME_OF_MESSAGE;

    // With missing components, the callback is not set and the view is not hidden.
    if (_Label == null || _Animator == null)
    {
      Debug.LogError("Not Find Component");
      return;
    }

    //表示されるときのコールバック
    EnableCallback = obj =>
    {
      _Label.text = _MessageText;
      _IsOutTrigger = false;

      UIObject.SetActive(true);

      _Animator.SetTrigger("IN");
      _DisplayInterval.CountDownReset();
    };

    // Starting hidden lets the first SetActive(true) fire the callback.
    SetActive(false);
  }

  public override void UpdateUI()
  {
    if (!ActiveUI) return;

    //もしタイムアウトトリガーが入力されていたら
    if (_IsOutTrigger)
    {
      //表示されるときのコールバックが呼ばれいない可能性があるので。。
      if(!_Label.gameObject.activeInHierarchy)
      {
        // When the label is not in the hierarchy, the base sprite is reset to blue.
        _LabelSprite.spriteName = "game_message_blue";
      }

      // The object is deactivated directly rather than through SetActive, so DisableCallback does
      // not run.
      UIObject.SetActive(false);
      return;
    }

    //表示時間を更新
    if (_DisplayInterval.CountDownTime())
    {
      // Runs once CountDownTime reports true, after about 2 seconds.
      _Animator.SetTrigger("OUT");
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
