/*
 * In Initilaze, finds the "L_icon" and "R_icon" children and, for each, takes its "icon" child
 * sprite plus two instantiated copies, giving three sprites per side in SpriteList_R and
 * SpriteList_E. It then has each side's UIGrid reposition them. Awake registers the view when
 * BattleUIManager exists, and UpdateUI does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIViewByCountBase : UIViewBase
{
  List<UISprite> SpriteList_R = new List<UISprite>();
  List<UISprite> SpriteList_E = new List<UISprite>();

  public override void Initilaze()
  {
    //M_Rコスト
    Transform tmp = this.transform.FindChild("L_icon");
    if (tmp != null)
    {
      Transform node = tmp.FindChild("icon");
      if (node != null)
      {
        SpriteList_R.Add(node.GetComponent<UISprite>());

        // Two clones plus the original give three icons on this side.
        for (int i = 0; i < 2; i++)
        {
          GameObject obj = (GameObject)Object.Instantiate(node.gameObject);
          obj.SetParent(tmp, false);
          SpriteList_R.Add(obj.GetComponent<UISprite>());
        }
      }

      // Runs even when no "icon" child exists, and requires a UIGrid on the side node.
      tmp.GetComponent<UIGrid>().Reposition();
    }

    //M_Eコスト
    tmp = this.transform.FindChild("R_icon");
    if (tmp != null)
    {
      Transform node = tmp.FindChild("icon");
      if (node != null)
      {
        SpriteList_E.Add(node.GetComponent<UISprite>());

        for (int i = 0; i < 2; i++)
        {
          // The right side is filled the same way into the E list.
          GameObject obj = (GameObject)Object.Instantiate(node.gameObject);
          obj.SetParent(tmp, false);
          SpriteList_E.Add(obj.GetComponent<UISprite>());
        }
      }

      tmp.GetComponent<UIGrid>().Reposition();
    }
  }

  public override void UpdateUI()
  {
  }

  //=========================================================================

  void Awake()
  {
    if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance()) return;
    SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
  }
}
