/*
 * Plays a gimmick Animator through the bool parameters in types_send, whose indexes follow the
 * types values: "in" at start and on each enable, "out" on request, and "damage" briefly before
 * all are cleared.
 */
using UnityEngine;

public class BRINENEX_Animator_Controll_Gimmick : BRINENEX_Animator_ControllBase
{
  public enum types
  {
    set_in = 0,
    set_out = 1,
    set_damage = 2,
  };


  public string[] types_send = { "in","out","damage" };



  void Start()
  {
    setIn();
  }

  void OnEnable()
  {
    setIn();
  }

  [ContextMenu("set In")]
  public void setIn()
  {
    setBool(types_send[0]);
  }

  [ContextMenu("set Out")]
  public void setOut()
  {
    setBool(types_send[1]);
  }

  [ContextMenu("set Damage")]
  public void setDamage()
  {
    setBool(types_send[2]);
    
    // setWait is called by name 0.25 seconds later and clears all three bools, so renaming it
    // breaks this.
    this.Invoke("setWait", 0.25f);
  }

  [ContextMenu("set Wait")]
  public void setWait()
  {
    setBool(null,types_send);
  }

  public void setBool(string t)
  {
    setBool(t,types_send);
  }

  void getStateInstance()
  {
    var state = anim.GetCurrentAnimatorStateInfo(0);

    Debug.Log("state :{0}",state.fullPathHash);
  }

}
