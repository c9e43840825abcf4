/*
 * Base class for battle UI views. Each view holds a bound parent object, a UI object and per-view
 * settings, and wraps activation so the enable and disable callbacks fire only when the UI
 * object's active state really flips. CreateUI builds a container GameObject under the
 * BattleUIManager root and adds the view component to it. Then it either instantiates the object
 * returned by GetPrefab as a child named "UIObject", when AllowCreatePrefab is set, or calls
 * ShowUI so the subclass loads its own content. Subclasses override Initilaze, UpdateUI, GetPrefab
 * and ShowUI, while NotUsed and HiddenByDistance both drive visibility through SetActive.
 */
using UnityEngine;
using System;

public abstract class UIViewBase : MonoBehaviour
{
  //UIのバインドオブジェクトです
  [SerializeField]
  GameObject _Parent = null;
  //UIのオブジェクトです
  [SerializeField]
  GameObject _UIObject = null;
  [SerializeField]
  Vector3 _OffsetAnchor = Vector3.zero;
  [SerializeField]
  int _Priority = 100;
  [SerializeField]
  bool _AllowHiddenByDistance = false;
  [SerializeField]
  bool _AllowCreatePrefab = false;
  [SerializeField]
  bool _NotUsed = false;
  [SerializeField]
  bool _LookAtCamera = false;

  /// <summary>
  /// Invoked by SetActive only on a real state change; null means no-op, because the getters
  /// substitute an empty lambda.
  /// </summary>
  Action<GameObject> _EnableCallback = null;
  Action<GameObject> _DisableCallback = null;

  public bool AllowHiddenByDistance
  {
    get { return _AllowHiddenByDistance; }
    set { _AllowHiddenByDistance = value; }
  }

  public bool AllowCreatePrefab
  {
    get { return _AllowCreatePrefab; }
    protected set { _AllowCreatePrefab = value; }
  }

  //UIの位置をVectorでズレさせる
  public Vector3 OffsetAnchor
  {
    set
    {
      _OffsetAnchor = value;
      // Repositions at once so a new offset takes effect immediately; this does nothing while no
      // parent is bound.
      UpdatePosition();
    }
  }

  protected GameObject UIObject
  {
    get { return _UIObject; }
    set { _UIObject = value; }
  }

  protected GameObject Parent
  {
    set { _Parent = value; }
  }

  public bool NotUsed
  {
    get { return _NotUsed; }
    protected set
    {
      // True hides through SetActive (firing DisableCallback if the view was shown); false shows
      // it (firing EnableCallback if it was hidden).
      _NotUsed = value;
      if (_NotUsed)
      {
        this.SetActive(false);
      }
      else
      {
        this.SetActive(true);
      }
    }
  }

  public bool ActiveUI
  {
    get
    {
      // Reports false while no UI object has been assigned yet.
      if (_UIObject == null)
      {
        return false;
      }
      return _UIObject.activeSelf;
    }
  }

  public int Priority
  {
    get { return _Priority; }
    set { _Priority = value; }
  }

  public bool AllowLookAtCamera
  {
    get { return _LookAtCamera; }
    set { _LookAtCamera = value; }
  }

  public Action<GameObject> EnableCallback
  {
    // Falls back to an empty action so SetActive can call it without a null check.
    private get { return _EnableCallback ?? ((_) => { }); }
    set { _EnableCallback = value; }
  }

  public Action<GameObject> DisableCallback
  {
    protected get { return _DisableCallback ?? ((_) => { }); }
    set { _DisableCallback = value; }
  }

  public bool HiddenByDistance(Vector3 position)
  {
    // Measures against the UI object's position flattened to y = 0, using the range from
    // BattleUIManager.HiddenDistance; in range shows the view and returns true, out of range hides
    // it and returns false. UIObject must be non-null here.
    if (FindRangeInTargetController.IsInRange(position, new Vector3(UIObject.transform.position.x, 0f, UIObject.transform.position.z), SingletonByMonoBehaviour<BattleUIManager>.Instance.HiddenDistance))
    {
      SetActive(true);
      return true;
    }

    SetActive(false);
    return false;
  }

  public virtual void Initilaze()
  {
  }

  public virtual void UpdateUI()
  {
  }

  public virtual GameObject GetPrefab()
  {
    return null;
  }

  public virtual void ShowUI()
  {
    //ここの実装はクラスの継承先に任せる
  }

  /// <summary>
  /// 親の位置からの座標差を足した場所にBGを配置します。
  /// </summary>
  public void UpdatePosition()
  {
    // Without a bound parent the position is left untouched.
    if (_Parent == null)
      return;

    _UIObject.transform.position = _Parent.transform.position + _OffsetAnchor;

    // Makes the UI face the same way as the field camera, so it reads as a billboard.
    _UIObject.transform.forward = ObjectCamera.Fieldbox.transform.forward;
  }

  /// <summary>
  /// Activeを有効にする。
  /// 前とActive状態が変わった場合は、コールバックを呼び出す。
  /// </summary>
  public void SetActive(bool active)
  {
    // With no UI object, nothing changes and no callback fires.
    if (_UIObject == null)
      return;

    if (active)
    {
      // Acts only on a transition from inactive, so repeated SetActive(true) calls do not rerun
      // EnableCallback; for example, a balloon's IN trigger fires once per appearance.
      if (_UIObject.activeSelf == false)
      {
        _UIObject.SetActive(true);
        EnableCallback(UIObject);
      }
    }
    else
    {
      if (_UIObject.activeSelf == true)
      {
        _UIObject.SetActive(false);
        DisableCallback(UIObject);
      }
    }
  }

  public static T CreateUI<T>(string objName, string layerName = "") where T : UIViewBase
  {
    var conteiner = new GameObject(objName);
    var result = conteiner.AddComponent<T>();
    // The container is parented and its position reset before the child prefab is created, so the
    // child is placed relative to the UI root.
    conteiner.SetParent(SingletonByMonoBehaviour<BattleUIManager>.Instance.UIRootObj);
    conteiner.transform.ResetPosition();

    // A subclass Awake runs inside AddComponent, so a value set there (as UIViewByHPGauge does) is
    // already visible here.
    if (result.AllowCreatePrefab)
    {
      var prefab = result.GetPrefab();
      if (prefab == null)
      {
        // With no prefab, the container is destroyed and null is returned, so callers must handle
        // a null view.
        conteiner.RemoveSelf();
        return null;
      }
      //ここから、子オブジェクトに生成する
      result.UIObject = FactoryPrefab.Create(result.GetPrefab(), conteiner);
      result.UIObject.name = "UIObject";
      if (string.IsNullOrEmpty(layerName) == false)
      {
        // The layer is applied to the whole container hierarchy; an empty layerName keeps the
        // default layer.
        conteiner.SetLayerRecursively(LayerMask.NameToLayer(layerName));
      }
    }
    else
    {
      // Views that do not create a prefab load their content through ShowUI instead.
      result.ShowUI();
    }

    return result;
  }
}
