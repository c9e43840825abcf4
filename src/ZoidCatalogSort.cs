/*
 * Filters and sorts a list of MonsterJoin entries for a popup with four role filter toggles and
 * nine sort toggles. SetParams runs once per instance, finding the toggles by path, hooking the OK
 * and cancel buttons and handing everything to a SortSettingAndSave. OK calls StoreToggle and
 * cancel calls ReadToggle, each only when the matching callback returns true. SortCatalogList then
 * reads that state to pick role categories, a sort key and a direction.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class ZoidCatalogSort : SingletonByMonoBehaviour<ZoidCatalogSort>
{
	/// <summary>
	/// Entry i lists the roles accepted by filter toggle i, matched by index against
	/// GetFilterStatus.
	/// </summary>
	List<List<ChrDefine.ChrRoll>> _telmerioFilterCategory = new List<List<ChrDefine.ChrRoll>>() {
		new List<ChrDefine.ChrRoll>(){ChrDefine.ChrRoll.Fighter},
		new List<ChrDefine.ChrRoll>(){ChrDefine.ChrRoll.Destroyer},
		new List<ChrDefine.ChrRoll>(){ChrDefine.ChrRoll.Commander},
		new List<ChrDefine.ChrRoll>(){ChrDefine.ChrRoll.Supporters},
	};

	private SortSettingAndSave _setting;

	private Func<bool> _OnSortOk;
	public Func<bool> OnSortOk
	{
		private get {
			// An unset callback reads as one that always returns true, so OK goes ahead by
			// default.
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

	public void SetParams(Transform prefabCatalogSort, Transform hoistingButton)
	{
		// Later calls are ignored, so the first prefab and buttons stay bound.
		if(_setting != null) {
			return;
		}

		Transform filterButton1 = prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_01");
		Transform filterButton2 = prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_02");
		Transform filterButton3 = prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_03");
		Transform filterButton4 = prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_04");

		Transform sortButton1 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_01");
		Transform sortButton2 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_02");
		Transform sortButton3 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_03");
		Transform sortButton4 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_04");
		Transform sortButton5 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_05");
		Transform sortButton6 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_06");
		Transform sortButton7 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_07");
		Transform sortButton8 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_08");
		Transform sortButton9 = prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_09");
		
		UIButton okButton = prefabCatalogSort.GetComponentFromTarget<UIButton>("btn_right", false, true);
		EventDelegate.Add(okButton.onClick, OnZoidSortOK);
		UIButton cancelButton = prefabCatalogSort.GetComponentFromTarget<UIButton>("btn_left", false, true);
		EventDelegate.Add(cancelButton.onClick, OnZoidSortCancel);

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
		},
		                                  hoistingButton
		);
	}

	public SortSettingAndSave GetSetting()
	{
		return _setting;
	}

	public void OnZoidSortOK()
	{
		// A false result from the OK callback leaves StoreToggle uncalled.
		if(OnSortOk() == false) {
			return;
		}
		ZoidCatalogSort.Instance.GetSetting().StoreToggle();
	}

	public void OnZoidSortCancel()
	{
		if(OnSortCancel() == false) {
			return;
		}
		// Reloads the toggle state through ReadToggle, the counterpart of the StoreToggle call
		// made on OK.
		ZoidCatalogSort.Instance.GetSetting().ReadToggle();
	}

	public IEnumerable<MonsterJoin> SortCatalogList(IEnumerable<MonsterJoin> monsterJoin)
	{
		// Before SetParams there is no setting, so the input comes back unfiltered and unsorted.
		if(_setting == null) {
			return monsterJoin;
		}

		var temp = new List<MonsterJoin>();

		var status = _setting.GetFilterStatus();

		// When no filter toggle is on, all stays true and every category is taken; with only the
		// second on, only entries whose main_roll is Destroyer pass.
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
			// The input is enumerated once per selected category, so it must be re-enumerable.
			foreach(var item in monsterJoin) {
				if(_telmerioFilterCategory[i].Contains(item.mst.main_roll)) {
					temp.Add(item);
				}
			}
		}

		//重複の排棄
		temp.Distinct();

		// Each comparer sorts ascending by subtracting keys, for example levels 3, 1, 2 become 1,
		// 2, 3; an unknown sort type keeps the filtered order.
		switch (_setting.GetSortType()) {
			case 0: {//レベル
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.level-b.trn.level;
					});
				}
				break;
			case 1: {//HP
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.HitPoint-b.trn.HitPoint;
					});
				}
				break;
			case 2: {//Ｅ
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.Energy-b.trn.Energy;
					});
				}
				break;
			case 3: {//コスト
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.mst.cost-b.mst.cost;
					});
				}
				break;
			case 4: {//作成順
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						// Creation order compares elapsed time truncated to whole seconds, so
						// entries within the same second compare equal.
						return (int)a.trn.createDate.elapsedTime.TotalSeconds-(int)b.trn.createDate.elapsedTime.TotalSeconds;
					});
				}
				break;
			case 5: {//攻撃
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.Attack-b.trn.Attack;
					});
				}
				break;
			case 6: {//防御
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.Defence-b.trn.Defence;
					});
				}
				break;
			case 7: {//速度
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.MoveSpeed.CompareTo(b.trn.MoveSpeed);
					});
				}
				break;
			case 8: {//サーチ距離
					temp.Sort((MonsterJoin a, MonsterJoin b) => {
						return a.trn.SearchRange.CompareTo(b.trn.SearchRange);
					});
				}
				break;
			default:
				break;
		}

		// Descending is made by reversing the ascending result, giving 3, 2, 1 in the level
		// example.
		if(_setting.IsDescending()) {
			temp.Reverse();
		}

		return temp.ToArray();
	}

	public void ReadToggleData()
	{
		// A no-op until SetParams has created the setting.
		if(_setting == null) {
			return;
		}
	
		_setting.ReadToggle();
	}

}
