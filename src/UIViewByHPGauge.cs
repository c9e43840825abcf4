/*
 * Floating HP gauge over a target character. Because Awake sets AllowCreatePrefab, CreateUI
 * instantiates the ":HPGage" object found under QuestMainMenu (cached statically). Initilaze takes
 * the slider and the background sprite, and the Target setter binds the parent, shows the view and
 * colours it by team. UpdateUI hides the gauge when the target is gone, flagged or at full HP.
 * Otherwise it sets the slider, places the gauge between the player and the target, lifts it
 * toward the camera and scales it by camera distance.
 */
using UnityEngine;

public class UIViewByHPGauge : UIViewBase
{
  UISlider _HPSlider = null;

  GameObject _Camera = null;

  CharacterCore _Target = null;
  public CharacterCore Target
  {
    get
    {
      return _Target;
    }
    set
    {
      _Target = value;

      if (_Target == null)
      {
        return;
      }
      Parent = _Target.gameObject;

      // Setting NotUsed to false calls SetActive(true).
      NotUsed = false;

      // 色の変更
      // 敵なら赤、味方なら青
      if (_Target.OwnTeam == ChrDefine.UnitTeam.Empire)
      {
        _Sprite.spriteName = "game_red_gauge";
      }
      else
      {
        _Sprite.spriteName = "game_blue_gauge";
      }
    }
  }

  public override void Initilaze()
  {
    _HPSlider = UIObject.GetComponent<UISlider>();
    Transform target = UIObject.transform.FindChild("Background");
    if (target != null)
    {
      _Sprite = target.GetComponent<UISprite>();
    }
  }

  public override void UpdateUI()
  {
    //自身のダメージ分
    if (_Target == null || _Target.gameObject == null || !_Target.gameObject.activeInHierarchy)
    {
      NotUsed = true;
      return;
    }

    // When CheckChrFlag reports true for this mask, the target is unbound and the view hidden;
    // later frames then take the null branch.
    if (Target.CheckChrFlag(2097158u))
    {
      Target = null;
      NotUsed = true;
      return;
    }

    // For example, 30 / 120 gives 0.25.
    float per = (float)_Target.HitPoint / (float)_Target.MaxHitPoint;

    // Exact equality, so any HP below maximum shows the gauge.
    if (per == 1)
    {
      this.SetActive(false);
      return;
    }

    this.SetActive(true);
    _HPSlider.value = per;

    PlayerCore player = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar;
    Vector3 centor = player.transform.position;
    Vector3 offset = _Target.gameObject.transform.position;
    // Places it 40% of the way from the player to the target: player at (0,0,0) and target at
    // (10,0,0) give (4,0,0).
    UIObject.transform.position = (offset - centor) * 0.40f + centor;

    //カメラから対象の距離によるスケーリング変動
    Vector3 camBack = _Camera.transform.TransformDirection(Vector3.back);
    camBack = new Vector3(camBack.x, 0f, camBack.z);
    camBack = camBack.normalized * _UI_HEIGHT;

    // 上に持って来る
    camBack = new Vector3(camBack.x, 5f, camBack.z);
    UIObject.transform.position += camBack;

    if (BattleSystemManager.IsPause)
    {
      // Zero scale hides the gauge during pause without deactivating it.
      SetScale(Vector3.zero);
    }
    else
    {
      Vector3 camPos = _Camera.transform.position;
      // At a distance of 20: 20 * 0.15 + 3 = 6.
      float scaleValue = (offset - camPos).magnitude * _SCALING_ADJUSTMENT + _SCALING_BASE_ORIGIN;
      SetScale(Vector3.one * scaleValue);
    }
  }

  static GameObject _BasePrefab = null;

  public override GameObject GetPrefab()
  {
    // Looked up once and shared by all gauges.
    if (_BasePrefab == null)
    {
      _BasePrefab = LocationEntityBase<QuestMainMenu>.getInstance().gameObject.FindDeepest(":HPGage");
    }
    return _BasePrefab;
  }

  #region 大きさ調整変数

  UISprite _Sprite = null;

  /// <summary>
  /// スケーリングする持ち上げる高さ
  /// </summary>
  const float _UI_HEIGHT = 4.5f;

  /// <summary>
  /// カメラから敵、味方までの距離の調整を行う補正値
  /// この値が大きいほど短い距離で大きく表示されて、小さいほど遠い距離でもそこそこの大きさで表示される。
  /// </summary>
  const float _SCALING_ADJUSTMENT = 0.15f;

  /// <summary>
  /// 一番小さくなるときのスケール値を調整
  /// </summary>
  const float _SCALING_BASE_ORIGIN = 3f;

  #endregion

  /// <summary>
  /// スケールの指定(引き伸ばし)
  /// </summary>
  public void SetScale(Vector3 scale)
  {
    UIObject.transform.localScale = scale;
  }

  void Awake()
  {
    AllowHiddenByDistance = false;
    AllowCreatePrefab = true;
    // The camera is found by name once; UpdateUI needs it.
    _Camera = GameObject.Find("cam:main");
  }
}
