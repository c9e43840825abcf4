/*
 * Cut-in showing a sub-pilot image and a skill name. Awake binds UIObject to this object and
 * registers it. Initilaze takes the animator on UIObject and finds the "chara", "skill_name_Label"
 * and "skill_name_Label_light" children by depth-limited search. The setters then fill the sprite,
 * labels and team base sprites, and Exec fires "IN". Initilaze must run first, because the setters
 * and Exec use those fields without null checks.
 */
using UnityEngine;

public class UIViewByFullBurstCutin : UIViewBase
{
  /// <summary>
  /// カットインのアニメーター
  /// </summary>
  Animator _Animator = null;

  /// <summary>
  /// カットインのサブパイロット画像
  /// </summary>
  UISprite _MainSprite = null;

  UILabel _SkillName;
  UILabel _SkillName_Light;

  public string UseSubPilotImg
  {
    set
    {
      // The atlas is looked up by the given name, and the sprite name replaces every "01" with
      // "03", so "a01_01" becomes "a03_03".
      UIAtlas atlas = SystemBase<IconResManager>.Instance.GetSubPilotAtlas(value);
      _MainSprite.atlas = atlas;
      _MainSprite.spriteName = value.Replace("01", "03");
    }
  }

  public string UseActiveSkillName
  {
    set
    {
      // The main and light labels always show the same text.
      _SkillName.text = value;
      _SkillName_Light.text = value;
    }
  }

  public string OwnTeam
  {
    set
    {
      // Each sprite name is a prefix plus the team value, so "X" gives "cut_in_namebase01_X"; any
      // child that is not found is skipped.
      var SkillLight = UIObject.FindDeepest("skill_name_base01", 5);
      if (SkillLight != null)
      {
        SkillLight.GetComponent<UISprite>().spriteName = string.Format("cut_in_namebase01_{0}", value);
      }
      var SkillBase01 = UIObject.FindDeepest("skill_name_base02", 5);
      if (SkillBase01 != null)
      {
        SkillBase01.GetComponent<UISprite>().spriteName = string.Format("cut_in_namebase02_{0}", value);
      }
      var SkillBase02 = UIObject.FindDeepest("skill_name_base03", 5);
      if (SkillBase02 != null)
      {
        SkillBase02.GetComponent<UISprite>().spriteName = string.Format("cut_in_namebase03_{0}", value);
      }
      var BackBase = UIObject.FindDeepest("chara_base", 10);
      if (BackBase != null)
      {
        BackBase.GetComponent<UISprite>().spriteName = string.Format("cut_in_base_{0}", value);
      }
      var BackBaseShadow = UIObject.FindDeepest("chara_base_shadow", 10);
      if (BackBaseShadow != null)
      {
        // The shadow uses the same sprite name as the background.
        BackBaseShadow.GetComponent<UISprite>().spriteName = string.Format("cut_in_base_{0}", value);
      }
    }
  }

  public override void Initilaze()
  {
    // Without a UI object, no component is found and all the fields stay null.
    if (UIObject != null)
    {
      _Animator = UIObject.GetComponent<Animator>();

      var chara = UIObject.FindDeepest("chara", 3);
      if (chara != null)
      {
        _MainSprite = chara.GetComponent<UISprite>();
      }

      var skillnamesize = UIObject.FindDeepest("skill_name_Label", 5);
      if (skillnamesize != null)
      {
        _SkillName = skillnamesize.GetComponent<UILabel>();
      }

      var skillnamesizelight = UIObject.FindDeepest("skill_name_Label_light", 5);
      if (skillnamesizelight != null)
      {
        _SkillName_Light = skillnamesizelight.GetComponent<UILabel>();
      }
    }
  }

  public void Exec()
  {
    _Animator.SetTrigger("IN");
  }

  // Use this for initialization
  void Awake()
  {
    if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance()) return;
    UIObject = gameObject;
    SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
  }
}
