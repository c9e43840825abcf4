/*
 * Plays the login-bonus stamp sequence. The stamp and result prefabs arrive through telegram
 * messages, and the caller supplies today's and the next bonus objects; CheckReady reports whether
 * today's object and both prefabs are present. In read-only mode CallBonus only marks the sequence
 * finished. Otherwise a coroutine sets the pilot icons, stamps today's object after 0.2 s, waits 1
 * s and opens the result window with the first stamp of each BonusData. Closing the window plays
 * the OUT animation, hides the window when that ends, and sets get_bonus_end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusController : SystemBase<LoginBonusController>
{
	private BRINENEX_Animator_Controll m_animater_controll;

	private GameObject m_stamp_prefab;

	/// <summary>
	/// Created at most once, so repeated CallStamp calls never add a second stamp.
	/// </summary>
	private GameObject m_stamp_object;

	private GameObject m_get_prefab;

	private GameObject m_window;

	private GameObject m_now_object;

	private GameObject m_next_object;

	/// <summary>
	/// Set by read-only CallBonus or by CloseWindow. Nothing in this class resets it.
	/// </summary>
	private bool m_get_bonus_end;

	public bool get_bonus_end
	{
		get
		{
			return this.m_get_bonus_end;
		}
	}

	public LoginBonusController()
	{
	}

	private void AttachStampPrefab(VALVORIASendMessageTelegram telegram)
	{
		Debug.Log("AttachStampPrefab : {0}", new object[] { telegram.gameObject.name });
		this.m_stamp_prefab = telegram.gameObject;
	}

	private void AttachGetPrefab(VALVORIASendMessageTelegram telegram)
	{
		Debug.Log("AttachGetPrefab : {0}", new object[] { telegram.gameObject.name });
		this.m_get_prefab = telegram.gameObject;
	}

	public void SetNowObject(GameObject obj, bool is_read_only)
	{
		this.m_now_object = obj;
		// In read-only mode the object's first child is switched on right here, and CallBonus then
		// skips the stamp coroutine.
		if (is_read_only)
		{
			this.m_now_object.transform.GetChild(0).gameObject.SetActive(true);
		}
	}

	public void SetNextObject(GameObject obj)
	{
		this.m_next_object = obj;
	}

	public void SetSheetName(string sheet_name)
	{
	}

	public bool CheckReady()
	{
		if (this.m_now_object == null || this.m_stamp_prefab == null || this.m_get_prefab == null)
		{
			return false;
		}
		return true;
	}

	public void CallBonus(bool is_read_only, string npcId)
	{
		// npcId is passed on as the pilot master id used for the icons.
		if (is_read_only)
		{
			this.m_get_bonus_end = true;
			return;
		}
		base.StartCoroutine(this.CallGetBonus(is_read_only, npcId));
	}

	private IEnumerator CallGetBonus(bool is_read_only, string mstId)
	{
		GameObject chara = base.gameObject.FindDeep("chara", false);
		if (chara != null)
		{
			UtilityUI.SetMstPilotIcon(chara.GetComponent<UISprite>(), mstId, 1);
			GameObject charaParts = chara.FindDeep("chara_parts", false);
			GameObject charaParts02 = chara.FindDeep("chara_parts_02", false);
			// Part icons are set only when both part sprites exist, using part numbers 1 and 2.
			if (charaParts != null && charaParts02 != null)
			{
				UtilityUI.SetMstPilotPartsIcon(charaParts.GetComponent<UISprite>(), mstId, 1);
				UtilityUI.SetMstPilotPartsIcon(charaParts02.GetComponent<UISprite>(), mstId, 2);
			}
		}
		yield return new WaitForSeconds(0.2f);
		this.CallStamp(this.m_now_object);
		yield return new WaitForSeconds(1f);
		BonusData bonusDatum = this.m_now_object.GetComponent<BonusData>();
		StampData item = null;
		// An empty stamp list leaves the stamp null, and setItemIcon then leaves the item slot
		// untouched.
		if (bonusDatum.stamp_list.Count > 0)
		{
			item = bonusDatum.stamp_list[0];
		}
		StampData stampDatum = null;
		if (this.m_next_object != null)
		{
			BonusData component = this.m_next_object.GetComponent<BonusData>();
			if (component.stamp_list.Count > 0)
			{
				stampDatum = component.stamp_list[0];
			}
		}
		this.OpenWindow(item, stampDatum);
	}

	public void CallStamp(GameObject target)
	{
		if (this.m_stamp_object == null)
		{
			this.m_stamp_object = FactoryPrefab.Create(this.m_stamp_prefab, target);
			AudioSource componentFromTarget = this.m_stamp_object.GetComponentFromTarget<AudioSource>("SEObj", false, true);
			componentFromTarget.volume = SystemBase<AudioManager2>.Instance.GetCustomVolume(AudioManager2.eOptionKind.SE);
		}
	}

	/// <summary>
	/// Builds the window once; later calls do nothing. Label_bonus shows the next stamp formatted
	/// as "{0} ×{1}". When there is no next stamp, Label_bonus stays empty and Label_next gets a
	/// localized message instead.
	/// </summary>
	public void OpenWindow(StampData aStampNow, StampData aStampNext)
	{
		if (this.m_window == null)
		{
			this.m_window = FactoryPrefab.Create(this.m_get_prefab, base.transform.parent.gameObject);
			this.m_animater_controll = this.m_window.GetComponent<BRINENEX_Animator_Controll>();
			GameObject gameObject = this.m_window.FindDeepest("item_01", 10, false);
			this.setItemIcon(gameObject, aStampNow);
			Transform transform = this.m_window.FindDeepest("Label_bonus", 10, false).transform;
			Transform transform1 = this.m_window.FindDeepest("Label_next", 10, false).transform;
			if (transform != null)
			{
				UILabel component = transform.GetComponent<UILabel>();
				if (component != null)
				{
					component.text = string.Empty;
					if (aStampNext != null)
					{
						component.text = aStampNext.getPrizeNameFormat("{0} ×{1}", "{0} ×{1}");
					}
					else if (transform1 != null)
					{
						UILabel uILabel = transform1.GetComponent<UILabel>();
						string str = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "LoginBonusController.OpenEventWindow", new object[0]);
						uILabel.text = str;
					}
				}
			}
			GameObject gameObject1 = this.m_window.FindDeepest("btn_ok", 10, false);
			// Wires btn_ok by method name, so renaming CloseWindow breaks the button.
			LPDNGUI.AddEventTrigger(gameObject1, this, "CloseWindow", "onClick");
			AudioSource componentFromTarget = this.m_window.GetComponentFromTarget<AudioSource>("SEObj", false, true);
			componentFromTarget.volume = SystemBase<AudioManager2>.Instance.GetCustomVolume(AudioManager2.eOptionKind.SE);
		}
	}

	public void CloseWindow()
	{
		// Hiding is deferred to the end of the OUT animation, while the finished flag is set at
		// once.
		Action action = () => this.m_window.SetActive(false);
		this.m_animater_controll.setBool(BRINENEX_Animator_Controll.types.OUT, action, true);
		this.m_get_bonus_end = true;
	}

	/// <summary>
	/// Turns the item slot into a static icon. It removes the base sprite, raises the stamp sprite
	/// to depth 55, builds the thumbnail and label, disables every button, and forces the
	/// alternating display visible before destroying it so the icon stays fixed.
	/// </summary>
	private void setItemIcon(GameObject aObj, StampData aStamp)
	{
		if (aObj == null || aStamp == null)
		{
			return;
		}
		UILabel componentInChildren = aObj.GetComponentInChildren<UILabel>();
		UnityEngine.Object.Destroy(aObj.GetComponent<UISprite>());
		Transform transform = aObj.transform.FindChild("stamp");
		if (transform)
		{
			UISprite component = transform.gameObject.GetComponent<UISprite>();
			if (component != null)
			{
				component.depth = 55;
			}
		}
		aStamp.FactoryThumbnailAndFrame(aObj);
		componentInChildren.text = aStamp.getPrizeNameFormat("{0} ×{1}", "{0} ×{1}");
		UIButton[] componentsInChildren = aObj.GetComponentsInChildren<UIButton>();
		if (componentsInChildren != null)
		{
			UIButton[] uIButtonArray = componentsInChildren;
			for (int i = 0; i < (int)uIButtonArray.Length; i++)
			{
				uIButtonArray[i].enabled = false;
			}
		}
		BRINENEX_DisplayAlternately _BRINENEXDisplayAlternately = aObj.GetComponentInChildren<BRINENEX_DisplayAlternately>();
		if (_BRINENEXDisplayAlternately != null)
		{
			_BRINENEXDisplayAlternately.UpdateVisible(true);
			UnityEngine.Object.Destroy(_BRINENEXDisplayAlternately);
		}
	}
}
