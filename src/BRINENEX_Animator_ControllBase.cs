/*
 * Each setter first calls LPDNGUI.UIPanelStatic on this object with false, then forwards the value
 * to an Animator on this object or a child, if one exists.
 */
using UnityEngine;

public class BRINENEX_Animator_ControllBase : MonoBehaviour
{
  protected Animator anim
  {
    get
    {
      // This is looked up anew on every access.
      return gameObject.GetComponentInChildren<Animator>();
    }
  }

  public void setBool(string name,string[] typelist)
  {
    if (!this) return;

    LPDNGUI.UIPanelStatic(gameObject,false);

    if (anim == null) return;

    for (var i = 0;i < typelist.Length;i++)
    {
      // Each entry equal to name is set true and the rest false, so a null name clears them all.
      anim.SetBool(typelist[i],name == typelist[i]);
    }
  }

  public void SetTrigger(string name)
  {
    if (!this) return;

    LPDNGUI.UIPanelStatic(gameObject,false);

    if (anim == null) return;

    anim.SetTrigger(name);
  }

  public void SetInteger(int id,int val)
  {
    LPDNGUI.UIPanelStatic(gameObject,false);

    if (anim == null) return;

    anim.SetInteger(id,val);
  }

  public void SetFloat(int id,int val)
  {
    LPDNGUI.UIPanelStatic(gameObject,false);

    if (anim == null) return;

    anim.SetFloat(id,val);
  }
}
