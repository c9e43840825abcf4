/*
 * Runs an agreement popup. Awake finds the fade overlay and three buttons under fixed child paths,
 * stops the child animator and hides all four objects. SetActive(true) plays the IN animation,
 * shows them and stores a callback. SetActive(false) plays OUT and hides them, and CallAction
 * later runs whichever callback was stored last.
 */
using System;
using UnityEngine;

public class AgeAgreementController : SystemBase<AgeAgreementController>
{
  private BRINENEX_Animator_Controll mAnimController;
  private BoxCollider mCol;
  private BoxCollider mYesBtnCol;
  private BoxCollider mNoBtnCol;
  private BoxCollider mAgreeBtnCol;
  private Action mCallbackAction;

  #region プライベートメソッド
  /// <summary>
  /// 初期処理
  /// </summary>
  private void Awake()
  {
    // Only the first animator controller found among the children is used; AwakeType and the STOP
    // bool keep it idle until SetActive(true).
    mAnimController = GetComponentInChildren<BRINENEX_Animator_Controll>();
    if (mAnimController != null)
    {
      mAnimController.AwakeType = BRINENEX_Animator_Controll.types.STOP;
      mAnimController.setBool(BRINENEX_Animator_Controll.types.STOP);
    }

    // These child paths must exist in the prefab, since each Find result is used directly for
    // GetComponent.
    mCol = transform.Find("fade").GetComponent<BoxCollider>();
    mYesBtnCol = transform.Find("popup_window/popup_btn_02_right").GetComponent<BoxCollider>();
    mNoBtnCol = transform.Find("popup_window/popup_btn_02_left").GetComponent<BoxCollider>();
    mAgreeBtnCol = transform.Find("popup_window/btn_text").GetComponent<BoxCollider>();

    // Everything starts hidden, so the popup blocks no clicks until SetActive(true) is called.
    setColActive(false);
  }

  /// <summary>
  /// Whole GameObjects are toggled, not just the colliders, so each part is both hidden and
  /// unclickable; any null field is skipped.
  /// </summary>
  private void setColActive(bool isActive)
  {
    if (mCol != null)
    {
      mCol.gameObject.SetActive(isActive);
    }
    if (mYesBtnCol != null)
    {
      mYesBtnCol.gameObject.SetActive(isActive);
    }
    if (mNoBtnCol != null)
    {
      mNoBtnCol.gameObject.SetActive(isActive);
    }
    if (mAgreeBtnCol != null)
    {
      mAgreeBtnCol.gameObject.SetActive(isActive);
    }
  }
  #endregion

  #region パブリックメソッド
  public void SetActive(bool isActive, Action callback)
  {
    if (isActive)
    {
      // Expects an BRINENEX_Animator_Controll child; unlike Awake, there is no null check here.
      mAnimController.setBool(BRINENEX_Animator_Controll.types.IN);
      setColActive(true);
      // The callback is replaced only when showing; SetActive(false) keeps the previous one, so
      // CallAction after hiding still runs it.
      mCallbackAction = callback;
    }
    else
    {
      mAnimController.setBool(BRINENEX_Animator_Controll.types.OUT);
      setColActive(false);
    }
  }

  public void CallAction()
  {
    mCallbackAction();
  }
  #endregion
}
