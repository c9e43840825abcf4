/*
 * Builds and runs a scrollable dialog of filter toggles and sends the chosen on/off states to a
 * receiver object. CreateButton makes one toggle per text and files it under a key, and OpenDialog
 * then sets their start states. OnOk fills empty filter groups through ChangeToggle and posts the
 * flags as a bool[] with SendMessage. Every bool array goes in and comes out in the order
 * filterToggleinfos.Values enumerates, so an array the receiver gets back can be passed to
 * OpenDialog or ResetList again. Grid layout runs in a coroutine on each enable and after each
 * rebuild.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FilterDialogControll : IMultiDialog
{
	private UIPanel uiPanel;

    private UIButton  allSelectBtn;
	private UIButton  allCancelBtn;
	private UIButton  okBtn;
	private UIButton  closeBtn;
	
	private GameObject    scrollObj;
	private UIPanel       uiScrollPanel;
	private UIGrid        uiScrollGrid;
	
	private Animator      animator;
	
	// グリッド並び替えフラグ
	private bool gridRepositionFinish = false;
	
	/// <summary>
	/// Names of the created toggle objects, kept so CreateButton can find and destroy them under
	/// the grid on the next rebuild.
	/// </summary>
	private List<string> filterToggleNames;
	private List<UIToggle> filterToggles;
	/// <summary>
	/// Toggles looked up by filter key (the ToString of a Define.FilterFlag or
	/// Define.FilterEquipFlag value); the group checks and fills below all go through this map.
	/// </summary>
	private Dictionary<string , UIToggle> filterToggleinfos;
	
	private GameObject receiverObject;
	/// <summary>
	/// Default message name; a non-empty methodName passed to OpenDialog replaces it for all later
	/// OnOk calls.
	/// </summary>
	private string receiverMethodName = "ListFilter";
	
	
	private enum FilterType
	{
		None,
		AttackType,
		SkillType,
		Rarity,
		UnitType,
		SkillUnitType,
	}
	
	//--------------------------------------------------------------
	// ボタンの初期状態をセット
	//--------------------------------------------------------------
	private void SetToggle(bool[] flags)
	{
		// Flags are applied only when there is one for every toggle: a shorter array changes
		// nothing, and extra entries past the toggle count are ignored.
		if(filterToggleinfos.Count <= flags.Length)
		{
			int i = 0;
			foreach(UIToggle uiToggle in filterToggleinfos.Values)
			{
			 	uiToggle.value = flags[i];
				i++;
			}
		}
	}
	
	//--------------------------------------------------------------
	// 全てをチェック状態にする
	//--------------------------------------------------------------
	private void OnAllSelect()
	{
		foreach(UIToggle uiToggle in filterToggleinfos.Values)
		{
			uiToggle.value = true;
		}
	}
	
	//--------------------------------------------------------------
	// 全てのチェックを外す
	//--------------------------------------------------------------
	private void OnAllCancel()
	{
		foreach(UIToggle uiToggle in filterToggleinfos.Values)
		{
			uiToggle.value = false;
		}
	}
	
	//--------------------------------------------------------------
	private void OnOk()
	{
		List<bool> flags = new List<bool>();
		
		// Runs before the flags are read, so the sent array already includes any groups that
		// ChangeToggle filled in.
		ChangeToggle();
		
		foreach(UIToggle uiToggle in filterToggleinfos.Values)
		{
			flags.Add(uiToggle.value);
		}
		
		// SendMessage finds the method by name, so the receiver must have a method called
		// receiverMethodName that takes a bool[].
		receiverObject.SendMessage(receiverMethodName, flags.ToArray());
		
		CloseDialog();
	}
	
	/// <summary>
	/// フィルター のトグル状態を変更する
	/// 派生クラスで上書きして使う
	/// </summary>
	//--------------------------------------------------------------
	protected virtual void ChangeToggle()
	{
		ChangeUnitToggle();
	}
	
	//--------------------------------------------------------------
	// ユニット フィルタの判定
	//--------------------------------------------------------------
	private bool isNotUnitFilter(FilterType type)
	{
		// Returns true when the given group has no toggle checked, meaning the group does not
		// narrow the list; None is true only when all four range groups are empty, and any value
		// not listed gives false.
		switch(type)
		{
			case FilterType.None:
				return (isCheckUnitFilter(Define.FilterFlag.AttackTypeA , Define.FilterFlag.AttackTypeE )  && 
						isCheckUnitFilter(Define.FilterFlag.SkillTypeA  , Define.FilterFlag.SkillTypeE )  && 
						isCheckUnitFilter(Define.FilterFlag.NUnit       , Define.FilterFlag.URUnit     )  && 
						isCheckUnitFilter(Define.FilterFlag.CharaUnit   , Define.FilterFlag.LimitbreakUnit ));
			case FilterType.AttackType:
				return isCheckUnitFilter(Define.FilterFlag.AttackTypeA , Define.FilterFlag.AttackTypeE );
			case FilterType.SkillType:
				return isCheckUnitFilter(Define.FilterFlag.SkillTypeA  , Define.FilterFlag.SkillTypeE );
			case FilterType.Rarity:
				return isCheckUnitFilter(Define.FilterFlag.NUnit       , Define.FilterFlag.URUnit     );
			case FilterType.UnitType:
				return isCheckUnitFilter(Define.FilterFlag.CharaUnit   , Define.FilterFlag.LimitbreakUnit );
			case FilterType.SkillUnitType:
				// For this group "not filtering" means StrengthSkillUnit is unchecked; the key
				// must exist in filterToggleinfos or the lookup throws.
				var obj = filterToggleinfos[Define.FilterFlag.StrengthSkillUnit.ToString()];
				return !obj.value;
		}
		return false;
	}
	
	//--------------------------------------------------------------
	// ユニット フィルタの範囲で判定
	//--------------------------------------------------------------
	private bool isCheckUnitFilter(Define.FilterFlag filter1 , Define.FilterFlag filter2)
	{
		// Walks the enum values from filter1 to filter2 inclusive by integer value, so the range
		// must be contiguous and every name in it must be a key. For example values 5 to 9 give
		// count 4 and five checks; if filter2 is below filter1, count is negative and the result
		// is true.
		int count = (int)filter2 - (int)filter1;
		
		for(var i = 0 ; i <= count ; i++)
		{
			var key = ((Define.FilterFlag)Enum.ToObject(typeof(Define.FilterFlag) , (int)filter1 + i)).ToString();
			if(filterToggleinfos[key].value)
			{
				// Stops at the first checked toggle in the range.
				return false;
			}
		}
		
		return true;
	}
	
    //--------------------------------------------------------------
	// フィルター トグル状態の変更
	//--------------------------------------------------------------
	protected void ChangeUnitToggleOld()
	{
		// This older rule set picks one of four branches by whether StrengthSkillUnit, skill types
		// and rarity are checked, filling the related groups before returning early.
		if(isNotUnitFilter(FilterType.SkillUnitType)&&!isNotUnitFilter(FilterType.SkillType)&&!isNotUnitFilter(FilterType.Rarity))
		{
			filterToggleinfos[Define.FilterFlag.StrengthSkillUnit.ToString()].value = true;
			
			if(!isNotUnitFilter(FilterType.AttackType))
			{
				SetUnitFilterFlag(Define.FilterFlag.CharaUnit   , Define.FilterFlag.StrengthUnit);
			}
			
			return;
		}
		
		if(isNotUnitFilter(FilterType.SkillUnitType)&&!isNotUnitFilter(FilterType.SkillType))
		{
			SetUnitFilterFlag(Define.FilterFlag.NUnit       , Define.FilterFlag.URUnit     );
			filterToggleinfos[Define.FilterFlag.StrengthSkillUnit.ToString()].value = true;
			
			if(!isNotUnitFilter(FilterType.AttackType))
			{
				SetUnitFilterFlag(Define.FilterFlag.CharaUnit   , Define.FilterFlag.StrengthUnit);
			}
			
			return;
		}
		
		// ちょっとした特殊化仕様
		// SkillUnit単体の場合
		if(isNotUnitFilter(FilterType.SkillUnitType))
		{
			if(isNotUnitFilter(FilterType.Rarity)||isNotUnitFilter(FilterType.None))
			{
				SetUnitFilterFlag(Define.FilterFlag.SkillTypeA  , Define.FilterFlag.SkillTypeE);
				filterToggleinfos[Define.FilterFlag.StrengthSkillUnit.ToString()].value = true;
			}
			
			if(isNotUnitFilter(FilterType.AttackType))
			{
				SetUnitFilterFlag(Define.FilterFlag.AttackTypeA , Define.FilterFlag.AttackTypeE );
			}
			
			if(isNotUnitFilter(FilterType.Rarity))
			{
				SetUnitFilterFlag(Define.FilterFlag.NUnit       , Define.FilterFlag.URUnit     );
			}
			
			if(isNotUnitFilter(FilterType.UnitType))
			{
				SetUnitFilterFlag(Define.FilterFlag.CharaUnit   , Define.FilterFlag.StrengthUnit);
			}
			
			return;
		}
		
		if(isNotUnitFilter(FilterType.Rarity))
		{
			SetUnitFilterFlag(Define.FilterFlag.NUnit       , Define.FilterFlag.URUnit     );
		}
		
		if(isNotUnitFilter(FilterType.SkillType))
		{
			SetUnitFilterFlag(Define.FilterFlag.SkillTypeA  , Define.FilterFlag.SkillTypeE);
		}
		
		// ちょっとした特殊化仕様
		// 攻撃属性をチェックして、それ以外の条件が指定なしならば、能力アップユニットのみ
		if(!isNotUnitFilter(FilterType.UnitType))
		{
			if(isNotUnitFilter(FilterType.AttackType))
			{
				SetUnitFilterFlag(Define.FilterFlag.AttackTypeA , Define.FilterFlag.AttackTypeE );
			}
		}
	}
	
    //--------------------------------------------------------------
	// フィルター トグル状態の変更
	//--------------------------------------------------------------
	protected void ChangeUnitToggle()
	{
		// レアリティ
		if(isNotUnitFilter(FilterType.Rarity))
		{
			SetUnitFilterFlag(Define.FilterFlag.NUnit       , Define.FilterFlag.URUnit     );
		}
		
		
		// These four states are read once here, before any group is filled, so the later tests use
		// what the user chose rather than what this method has already set.
		var isNotUnitType = isNotUnitFilter(FilterType.UnitType);
		var isNotSkillUnitType = isNotUnitFilter(FilterType.SkillUnitType);
		
		var isNotAttackType = isNotUnitFilter(FilterType.AttackType);
		var isNotSkillType = isNotUnitFilter(FilterType.SkillType);
		
		// 攻撃属性系
		if(isNotAttackType)
		{
			// && binds tighter than ||: attack types are filled when skill types and
			// StrengthSkillUnit are both unchecked, or when some unit type is checked.
			if(isNotSkillType&&isNotSkillUnitType || !isNotUnitType)
			{
				SetUnitFilterFlag(Define.FilterFlag.AttackTypeA , Define.FilterFlag.AttackTypeE );
			}
		}
		else
		{
			// With only one attack type checked and nothing else, this fills CharaUnit through
			// LimitbreakUnit; the skill test below is then false, so skill types stay unchecked.
			if(isNotUnitType)
			{
				SetUnitFilterFlag(Define.FilterFlag.CharaUnit   , Define.FilterFlag.LimitbreakUnit);
			}
		}
		
		// スキル
		if(isNotSkillType)
		{
			// isNotAttackType != false is just isNotAttackType: skill types are filled when unit
			// type and attack type were both empty at the start, or when StrengthSkillUnit is
			// checked.
			if(isNotUnitType&&isNotAttackType!=false || !isNotSkillUnitType)
			{
				SetUnitFilterFlag(Define.FilterFlag.SkillTypeA  , Define.FilterFlag.SkillTypeE);
			}
		}
		else
		{
			// Choosing a skill type turns on StrengthSkillUnit.
			if(isNotSkillUnitType)
			{
				filterToggleinfos[Define.FilterFlag.StrengthSkillUnit.ToString()].value = true;
			}
		}
		
		// Both states are read again here, so the fills at the attack and skill steps count; this
		// range is filled only if both are still empty.
		if(isNotUnitFilter(FilterType.UnitType) && isNotUnitFilter(FilterType.SkillUnitType))
		{
			SetUnitFilterFlag(Define.FilterFlag.CharaUnit , Define.FilterFlag.StrengthSkillUnit);
		}
	}
	
	//--------------------------------------------------------------
	// ユニット フィルタ状態の変更
	// フィルター範囲内はチェック状態に
	//--------------------------------------------------------------
	private void SetUnitFilterFlag(Define.FilterFlag filter1 , Define.FilterFlag filter2)
	{
		// Same inclusive integer walk as isCheckUnitFilter, but checks every toggle in the range;
		// a negative count sets nothing.
		int count = (int)filter2 - (int)filter1;
		
		for(var i = 0 ; i <= count ; i++)
		{
			var key = ((Define.FilterFlag)Enum.ToObject(typeof(Define.FilterFlag) , (int)filter1 + i)).ToString();
			filterToggleinfos[key].value = true;
		}
	}
	
    //--------------------------------------------------------------
	// フィルター トグル状態の変更
	//--------------------------------------------------------------
	protected void ChangeEquipToggle()
	{
		// 効果フィルタ
		if(!filterToggleinfos[Define.FilterEquipFlag.EquipEffectA.ToString()].value && !filterToggleinfos[Define.FilterEquipFlag.EquipEffectB.ToString()].value && !filterToggleinfos[Define.FilterEquipFlag.EquipEffectC.ToString()].value)
		{
			filterToggleinfos[Define.FilterEquipFlag.EquipEffectA.ToString()].value = true;
			filterToggleinfos[Define.FilterEquipFlag.EquipEffectB.ToString()].value = true;
			filterToggleinfos[Define.FilterEquipFlag.EquipEffectC.ToString()].value = true;
		}
		
		// レアリティ
		if(!filterToggleinfos[Define.FilterEquipFlag.NUnit.ToString()].value && !filterToggleinfos[Define.FilterEquipFlag.RUnit.ToString()].value && !filterToggleinfos[Define.FilterEquipFlag.HRUnit.ToString()].value)
		{
			filterToggleinfos[Define.FilterEquipFlag.NUnit.ToString()].value = true;
			filterToggleinfos[Define.FilterEquipFlag.RUnit.ToString()].value = true;
			filterToggleinfos[Define.FilterEquipFlag.HRUnit.ToString()].value = true;
		}
	}
	
	
	//--------------------------------------------------------------
	private void UIPanelStatic(bool value)
    {
    }

    private void UIReposition()
    {
		// With no sorting the grid keeps the toggles in creation order, which matches the order of
		// the flag arrays.
		uiScrollGrid.sorting = UIGrid.Sorting.None;
		
		// Cleared before repositionNow is set, so RepositionCoroutine waits for this pass's
		// onReposition callback and not an earlier one.
		gridRepositionFinish = false;
        uiScrollGrid.onReposition = OnRepositionGrid;
        uiScrollGrid.repositionNow = true;
    }
	
    private void OnRepositionGrid()
    {
        gridRepositionFinish = true;
    }

    private void refreshUIPanelStatic()
    {
		// Each call starts a new coroutine; they are not cancelled, so two can run at once if
		// enable and a rebuild happen in the same frame.
		StartCoroutine(RepositionCoroutine());
	}


    //--------------------------------------------------------------
    //--------------------------------------------------------------
    private IEnumerator RepositionCoroutine()
    {
    	UIPanelStatic(false);	// endにbool値が戻されてしまうため
        // Waits a frame so objects created or destroyed this frame are in place before the grid
        // lays them out.
        yield return 0;
        
        UIReposition();
		yield return 0;
		
		// Scrollbars are sized after the reposition is requested; the search covers all children
		// of this dialog, not only FilterScroll.
		var scroll = gameObject.GetComponentInChildren<UIScrollView>();
		if(scroll)
		{
			scroll.UpdateScrollbars(true);
		}
		
		while (!gridRepositionFinish) yield return 0;
		yield return 0;
		
		UIPanelStatic(true);
    }
	
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	protected void CreateButton(UnityEngine.Object prefabButton , string[] toggleTexts , string[] toggleKeys)
	{
		// A null text list leaves the existing toggles and map untouched.
		if(toggleTexts == null)
		{
			return;
		}
		
		foreach(var toggleName in filterToggleNames)
		{
			var oldButton = uiScrollGrid.transform.Find(toggleName);
			if(oldButton != null)
			{
				// Destroy takes effect at the end of the frame, which is one reason the coroutine
				// waits a frame before repositioning.
				GameObject.Destroy(oldButton.gameObject);
			}
		}
		filterToggleNames.Clear();
		filterToggles.Clear();
		filterToggleinfos.Clear();
		
		// After the Clear above the count is 0, so this makes a new map whenever toggleTexts is
		// not empty.
		if(filterToggleinfos.Count != toggleTexts.Length)
		{
			filterToggleinfos = new Dictionary<string, UIToggle>();
		}
		
        for(int i = 0 ; i < toggleTexts.Length ; i++)
        {
			var obj = GameObject.Instantiate(prefabButton) as GameObject;
			UIControllBase.SetParent(obj , uiScrollGrid.gameObject);
			
			// Two-digit index: 3 gives "filtertoggle03", 100 gives "filtertoggle100".
			string itemName = string.Format("filtertoggle{0:00}" , i);
			obj.name = itemName;
			
			// Every label in the prefab, inactive ones too, gets the same text.
			foreach(var label in obj.GetComponentsInChildren<UILabel>(true))
			{
				label.text = toggleTexts[i];
			}
			
			filterToggleNames.Add(itemName);
			filterToggles.Add(obj.GetComponentInChildren<UIToggle>());
			// toggleKeys must have at least as many entries as toggleTexts and no duplicates, or
			// Add throws; the key order sets the order of every flag array.
			filterToggleinfos.Add(toggleKeys[i] , obj.GetComponentInChildren<UIToggle>());
		}
		
		refreshUIPanelStatic();
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	protected override void awakeControll()
    {
		animator = GetComponent<Animator>();
		
		if(animator != null)
		{
			animator.enabled = false;
		}
		
		filterToggleNames = new List<string>();
		filterToggles     = new List<UIToggle>();
		filterToggleinfos = new Dictionary<string, UIToggle>();
		
		uiPanel      = GetComponent<UIPanel>();
		
		// The scroll panel is set to 101 below so the toggles draw above this panel.
		uiPanel.depth = 100;
		
		// 閉じる
        closeBtn = getWidgetContainer<UIButton>("Button");
		if(closeBtn != null)
		{
			// Handlers are bound by method name, so renaming CloseDialog, OnAllSelect, OnAllCancel
			// or OnOk breaks these buttons.
			AddEventTrigger(closeBtn.gameObject , this , "CloseDialog"       , "onClick");
		}

		var windowBg = getWidget<UISprite>("fade");
		if(windowBg != null)
		{
		}
		
		// 全選択
        allSelectBtn = getWidgetContainer<UIButton>("all_select_btn");
		if(allSelectBtn != null)
		{
			AddEventTrigger(allSelectBtn.gameObject , this , "OnAllSelect"       , "onClick");
		}
		
		// 選択解除
        allCancelBtn = getWidgetContainer<UIButton>("cancel_btn");
		if(allCancelBtn != null)
		{
			AddEventTrigger(allCancelBtn.gameObject , this , "OnAllCancel"       , "onClick");
		}

        // 決定
        okBtn = getWidgetContainer<UIButton>("ok_btn");
		if(okBtn != null)
		{
			AddEventTrigger(okBtn.gameObject , this , "OnOk"       , "onClick");
		}
		
        /*
         * FilterScroll 以下に
         */
		var trans = findObject<Transform>("FilterScroll");
		// CreateButton and the layout steps use uiScrollGrid, so the dialog needs a FilterScroll
		// object holding a UIGrid and a UIPanel.
		if(trans)
		{
			scrollObj         = trans.gameObject;
			uiScrollPanel     = scrollObj.GetComponentInChildren<UIPanel>();
			uiScrollGrid      = scrollObj.GetComponentInChildren<UIGrid>();
			uiScrollPanel.depth = 101;
		}
    }

    //--------------------------------------------------------------
    //--------------------------------------------------------------
    protected override void startControll()
    {
        GameObject textObj = base.gameObject.transform.FindChild("popup_window/Label_title").gameObject;
		if(textObj != null)
		{
			var itemTitleLabel = textObj.GetComponent<UILabel>();
			itemTitleLabel.text = "絞り込み";
		}
    }

    //--------------------------------------------------------------
    //--------------------------------------------------------------
    protected override void updateControll()
    {
    }

    private void OnEnable()
    {
		// Re-lays out the grid each time the dialog is shown, since OpenDialog activates it.
		refreshUIPanelStatic();
    }
	
	/// <summary>
	/// Call after CreateButton, because SetToggle only touches toggles already in the map; the
	/// dialog is activated before the flags are applied.
	/// </summary>
	public void OpenDialog(GameObject receiver , bool[] flags , string methodName = null)
	{
		receiverObject = receiver;
		
		if(!string.IsNullOrEmpty(methodName))
		{
			receiverMethodName = methodName;
		}
		
		NGUITools.SetActive(gameObject , true);
		
		SetToggle(flags);
	}
	
	public void CloseDialog()
	{
		NGUITools.SetActive(gameObject , false);
	}

	/// <summary>
	/// Applies flags and posts the current states at once without running ChangeToggle or closing;
	/// methodName is used only for this call, and receiverObject must already be set by OpenDialog.
	/// </summary>
	public void ResetList(bool[] flags, string methodName = null)
	{
		SetToggle(flags);
		
		List<bool> returnflags = new List<bool>();
		
		foreach(UIToggle uiToggle in filterToggleinfos.Values)
		{
			returnflags.Add(uiToggle.value);
		}
		
		receiverObject.SendMessage(string.IsNullOrEmpty(methodName) ? receiverMethodName : methodName, returnflags.ToArray());
	}
}
