/*
 * Filters and sorts a list of EquipJoin entries for a popup with four filter toggles and ten sort
 * toggles. SetParams runs once per instance: it finds the toggles by path, hooks the OK and cancel
 * buttons and builds the SortSettingAndSave that holds their state. OK and cancel call StoreToggle
 * and ReadToggle respectively, each only when its callback returns true. SortPartsList reads the
 * filter flags to choose display-type groups, then the sort type and direction to order the
 * result.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ZoidPartsSort : SingletonByMonoBehaviour<ZoidPartsSort>
{
	/// <summary>
	/// Entry i holds the display types accepted by filter toggle i; the groups do not overlap, so
	/// an item matches at most one, and a type missing from every group is never returned, even
	/// with no filter on.
	/// </summary>
	List<List<DispType>> _filterCategory = new List<List<DispType>>() {
		new List<DispType>(){DispType.Bullet},
		new List<DispType>(){DispType.Energy, DispType.MultiEnergy, DispType.MoveEnergy, DispType.MoveShield, DispType.DashRam,},
		new List<DispType>(){DispType.Reinforce, DispType.SearchReinforce},
		new List<DispType>(){DispType.Others, DispType.Melee, DispType.Repair, DispType.Shield, DispType.Range, DispType.Dash, DispType.Stealth}
	};

	private SortSettingAndSave _setting;

	private Func<bool> _OnSortOk;
	public Func<bool> OnSortOk
	{
		private get {
			// An unset callback acts as one that always returns true.
			return _OnSortOk == null ? () => true : _OnSortOk;
		}
		set {
			_OnSortOk = value;
		}
	}

	private Func<bool> _OnSortCancel;
	public Func<bool> OnSortCancel
	{
		private get {
			return _OnSortCancel == null ? () => true : _OnSortCancel;
		}
		set {
			_OnSortCancel = value;
		}
	}

	public void SetParams(GameObject partsSort, Transform hoistingButton)
	{
		// Only the first call binds buttons; later calls return at once.
		if(_setting != null) {
			return;
		}

		Transform filterButton1 = partsSort.transform.Find("popup_window/filter/filter_btn_01");
		Transform filterButton2 = partsSort.transform.Find("popup_window/filter/filter_btn_02");
		Transform filterButton3 = partsSort.transform.Find("popup_window/filter/filter_btn_03");
		Transform filterButton4 = partsSort.transform.Find("popup_window/filter/filter_btn_04");

		Transform sortButton1 = partsSort.transform.Find("popup_window/sort/filter_btn_01");
		Transform sortButton2 = partsSort.transform.Find("popup_window/sort/filter_btn_02");
		Transform sortButton3 = partsSort.transform.Find("popup_window/sort/filter_btn_03");
		Transform sortButton4 = partsSort.transform.Find("popup_window/sort/filter_btn_04");
		Transform sortButton5 = partsSort.transform.Find("popup_window/sort/filter_btn_05");
		Transform sortButton6 = partsSort.transform.Find("popup_window/sort/filter_btn_06");
		Transform sortButton7 = partsSort.transform.Find("popup_window/sort/filter_btn_07");
		Transform sortButton8 = partsSort.transform.Find("popup_window/sort/filter_btn_08");
		Transform sortButton9 = partsSort.transform.Find("popup_window/sort/filter_btn_09");
		Transform sortButton10 = partsSort.transform.Find("popup_window/sort/filter_btn_10");

		UIButton okButton = partsSort.GetComponentFromTarget<UIButton>("btn_right", false, false);
		EventDelegate.Add(okButton.onClick, OnZoidPartsSortOK);
		UIButton cancelButton = partsSort.GetComponentFromTarget<UIButton>("btn_left", false, false);
		EventDelegate.Add(cancelButton.onClick, OnZoidPartsSortCancel);

		_setting = new SortSettingAndSave( this.GetType().Name,
		                                  new[] {
			filterButton1,
			filterButton2,
			filterButton3,
			filterButton4,
		},
		                                  new[] {
			sortButton1,
			sortButton2,
			sortButton3,
			sortButton4,
			sortButton5,
			sortButton6,
			sortButton7,
			sortButton8,
			sortButton9,
			sortButton10,
		},
		                                  hoistingButton
		);
	}

	public SortSettingAndSave GetSetting()
	{
		return _setting;
	}

	public void OnZoidPartsSortOK()
	{
		// A false callback result blocks StoreToggle.
		if(OnSortOk() == false) {
			return;
		}
		ZoidPartsSort.Instance.GetSetting().StoreToggle();
	}

	public void OnZoidPartsSortCancel()
	{
		if(OnSortCancel() == false) {
			return;
		}
		ZoidPartsSort.Instance.GetSetting().ReadToggle();
	}

	public IEnumerable<EquipJoin> SortPartsList(IEnumerable<EquipJoin> equipJoin)
	{
		// There is no null check on _setting here, so SetParams must have run before this is
		// called.
		var temp = new List<EquipJoin>();

		var status = _setting.GetFilterStatus();

		// No toggle on means all stays true and every group is used; with only the third on, only
		// Reinforce and SearchReinforce parts pass.
		var all = true;
		for(var i = 0; i < status.Length; i++){
			if(status[i]) {
				all = false;
				break;
			}
		}

		for(var i = 0; i < status.Length; i++){
			if((all || status[i]) == false) {
				continue;
			}

			foreach(var item in equipJoin) {
				// Membership is tested with IndexOf, where -1 means the type is not in the group.
				if((_filterCategory[i].IndexOf(item.mst.DispType)) >= 0){
					temp.Add(item);
				}
			}
		}

		//重複の排棄
		temp.Distinct();

		// Each comparer subtracts the keys so the list sorts ascending, e.g. rarities 2, 5, 1
		// become 1, 2, 5; a type outside 0 to 9 keeps the filtered order.
		switch (_setting.GetSortType()) {
			case 0: {//レベル
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.level-b.trn.level;
					});
				}
				break;
			case 1: {//強化値
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.tuningValue-b.trn.tuningValue;
					});
				}
				break;
			case 2: {//HP
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.HitPoint-b.trn.HitPoint;
					});
				}
				break;
			case 3: {//Ｅ
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.Energy-b.trn.Energy;
					});
				}
				break;
			case 4: {//レア
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.mst.Rare-b.mst.Rare;
					});
				}
				break;
			case 5: {//コスト
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.EquipCost-b.trn.EquipCost;
					});
				}
				break;
			case 6: {//作成順
					temp.Sort((EquipJoin a, EquipJoin b) => {
						// Creation time is compared in whole elapsed seconds, so entries within
						// one second compare equal.
						return (int)a.trn.createDate.elapsedTime.TotalSeconds-(int)b.trn.createDate.elapsedTime.TotalSeconds;
					});
				}
				break;
			case 7: {//攻撃
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.Attack-b.trn.Attack;
					});
				}
				break;
			case 8: {//防御
					temp.Sort((EquipJoin a, EquipJoin b) => {
						return a.trn.DefenceReinf-b.trn.DefenceReinf;
					});
				}
				break;
			case 9: {//タイプ
					temp.Sort((EquipJoin a, EquipJoin b) => {
						// Type order follows the numeric values of EquipType.
						return a.mst.EquipType-b.mst.EquipType;
					});
				}
				break;
			default:
				break;
		}

		// Descending reverses the ascending list, so the rarity example becomes 5, 2, 1.
		if(_setting.IsDescending()) {
			temp.Reverse();
		}

		return temp.ToArray();
	}
	
	public void ReadToggleData()
	{
		// Does nothing until SetParams has created the setting.
		if(_setting == null) {
			return;
		}
		
		_setting.ReadToggle();
	}

}
