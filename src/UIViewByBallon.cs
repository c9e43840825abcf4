/*
 * Countdown balloon that shows a label counting down battle time while its animator loops. When
 * the count reaches 1 or less it fires "OUT", and once the next state is half played it hides
 * itself and restores the count for its next appearance. Awake binds UIObject to this object and
 * registers the view with BattleUIManager. Initilaze finds the animator and label under the UI
 * object's parent and sets EnableCallback so each activation plays "IN". CountDownNumber sets both
 * the live count and the value restored after each run.
 */
using UnityEngine;

public class UIViewByBallon : UIViewBase
{
  /// <summary>
  /// Ballonのアニメーター
  /// </summary>
  [SerializeField]
  Animator _Animator = null;

  /// <summary>
  /// ループ中のアニメーション
  /// </summary>
  AnimatorStateInfo _LoopInfo = new AnimatorStateInfo();

  /// <summary>
  /// 表示するラベルのコンポーネント
  /// </summary>
  [SerializeField]
  UILabel _Label = null;

  /// <summary>
  /// 表示カウント
  /// </summary>
  [SerializeField]
  float _CountDown = 0f;

  /// <summary>
  /// 表示カウント
  /// </summary>
  float _CountDownNumber = 0;

  /// <summary>
  /// バルーンのオブジェクト
  /// </summary>
  GameObject BallonObj = null;

  /// <summary>
  /// The getter returns the live count; the setter also stores the value as the reset value, and
  /// the label shows the truncated integer, so 5.7 displays "5".
  /// </summary>
  public float CountDownNumber
  {
    get { return _CountDown; }
    set
    {
      _CountDown = value;
      _CountDownNumber = _CountDown;
      _Label.text = ((int)_CountDownNumber).ToString();
    }
  }

  public void CloseBallon()
  {
    _Animator.SetTrigger("OUT");
  }

  public override void Initilaze()
  {
    // The search starts from the parent so components elsewhere in that subtree are found; the
    // label search includes inactive objects.
    _Animator = UIObject.GetParent().GetComponentInChildren<Animator>();
    _Label = UIObject.GetParent().GetComponentInChildren<UILabel>(true);
    _Label.text = ((int)_CountDown).ToString();

    //出てくるときのアニメーションを再生する
    EnableCallback = (obj) =>
        {
          //こちらはアニメーション
          _Animator.SetTrigger("IN");
        };
  }

  public override void UpdateUI()
  {
    if (!ActiveUI) return;

    // Finishing phase, entered once the count has dropped to 1 or less.
    if (_CountDown <= 1f)
    {
      var info = _Animator.GetCurrentAnimatorStateInfo(0);
      //ループ中ならスルー
      if (info.fullPathHash == _LoopInfo.fullPathHash) return;
      //アニメーションの進行が半分未満ならスルー
      if (info.normalizedTime < 0.5f) return;

      SetActive(false);
      UIObject.SetActive(false);

      //次、番が来たときのためにカウントダウンをリセット
      _CountDown = _CountDownNumber;
      _Label.text = ((int)_CountDownNumber).ToString();
    }
    else
    {
      //ループ中でなきゃダメ
      var info = _Animator.GetCurrentAnimatorStateInfo(0);
      // The count only advances while the current state loops, so the entry animation plays out
      // before time is counted.
      if (!info.loop) return;

      //ループ中のアニメーション情報を格納
      _LoopInfo = info;

      //カウントダウン
      _CountDown -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
      _Label.text = ((int)_CountDown).ToString();
      if (_CountDown <= 1f)
      {
        //カウントダウンが1以下になったら、アウトトリガーを入れる
        _Animator.SetTrigger("OUT");
      }
    }
  }

  //=========================================================================
  void Awake()
  {
    // Without a BattleUIManager instance the view neither binds nor registers.
    if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance()) return;

    UIObject = gameObject;
    BallonObj = gameObject.FindDeep("ballon");

    SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
  }

  void OnEnable()
  {
    // Reshows the "ballon" child each time the component is enabled, if that child was found in
    // Awake.
    if (BallonObj == null) return;
    BallonObj.SetActive(true);
  }
}
