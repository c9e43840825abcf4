/*
 * Holds the shop catalog's filter and sort settings, built once from the popup window's buttons,
 * and applies them to a sequence of shop items. SetParams must run before GetSetting returns a
 * value and before SortCatalogList is called. SortCatalogList keeps items whose master record's
 * main_roll falls in the selected role groups, or in any group when none are selected. It then
 * orders them ascending by the chosen stat and reverses the list when descending is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class ShopZoidCatalogSort : SingletonByMonoBehaviour<ShopZoidCatalogSort>
{
    /// <summary>
    /// Null until SetParams runs.
    /// </summary>
    private SortSettingAndSave _setting = null;

    // ドロップダウン用タイプフィルター初期化
    private List<List<ChrDefine.ChrRoll>> _telmerioShopFilterCategory = new List<List<ChrDefine.ChrRoll>>
		{
			new List<ChrDefine.ChrRoll> { ChrDefine.ChrRoll.Fighter },
			new List<ChrDefine.ChrRoll> { ChrDefine.ChrRoll.Destroyer },
			new List<ChrDefine.ChrRoll> { ChrDefine.ChrRoll.Commander },
			new List<ChrDefine.ChrRoll> { ChrDefine.ChrRoll.Supporters },
		};

    #region shortcut code

    public ShopZoidCatalogSort()
    {

    }

    /// <summary>
    /// 並び替えパネルの初期化と操作用ボタンの追加
    /// </summary>
    public void SetParams(Transform prefabCatalogSort ,Transform hoistingButton)
    {
        // Once built, later calls are ignored even when a different window or button is passed.
        if(_setting != null)
        {
            return;
        }

        // Filter flag i selects _telmerioShopFilterCategory[i], so these buttons must stay in the
        // same role order as that list.
        Transform[] filterParams = new Transform[]
            {
                prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_01"),
                prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_02"),
                prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_03"),
                prefabCatalogSort.transform.FindChild("popup_window/filter/filter_btn_04"),
            };

        // Seven sort buttons are passed; the switch in SortCatalogList handles sort types 0 to 6,
        // the same count.
        Transform[] sortParams = new Transform[]
            {
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_02"),
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_03"),
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_04"),
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_06"),
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_07"),
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_08"),
                prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_09"),
                
            };

        // Sort buttons 01 and 05 are hidden and are not passed to the setting.
        prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_01").gameObject.SetActive(false);
        prefabCatalogSort.transform.FindChild("popup_window/sort/filter_btn_05").gameObject.SetActive(false);

        // The setting is created with this type's name, "ShopZoidCatalogSort", and the hoisting
        // button.
        _setting = new SortSettingAndSave(this.GetType().Name, filterParams, sortParams, hoistingButton);
    }

    public SortSettingAndSave GetSetting()
    {
        return _setting;
    }

    /// <summary>
    /// ソートをかける
    /// </summary>
    public IEnumerable<ShopItemData> SortCatalogList(IEnumerable<ShopItemData> shopItemList)
    {
        var list = new List<ShopItemData>();
        var filterFlags = _setting.GetFilterStatus();

        // When no flag is set, every category is scanned, so no role filtering happens.
        var isNoneFilter = true;

        for (var i = 0; i < filterFlags.Length; i++)
        {
            if (filterFlags[i])
            {
                isNoneFilter = false;
                break;
            }
        }

        // With flags [false, true, false, false] only category 1 (Destroyer) is scanned; with all
        // false, all four are.
        for (var i = 0; i < filterFlags.Length; i++)
        {
            if (!isNoneFilter && !filterFlags[i])
            {
                continue;
            }

            foreach (var item in shopItemList)
            {
                // Items are skipped when there is no master data instance or it has no record for
                // the item's id.
                if (ILoadJsonUserDefault<MstMonster>.GetInstance() == null || !ILoadJsonUserDefault<MstMonster>.GetInstance().Contains(item.itemId.ToString()))
                {
                    continue;
                }

                var telmerioMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(item.itemId.ToString());

                // Each category holds one role and main_roll is a single value, so an item is
                // added in at most one category pass.
                if (_telmerioShopFilterCategory[i].Contains(telmerioMst.main_roll))
                {
                    list.Add(item);
                }
            }
        }

        list.Distinct();

        // Before sorting, the list is grouped by category order and keeps input order inside each
        // group; any sort type outside 0 to 6 leaves it so.
        switch (_setting.GetSortType())
        {
            case 0:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    // Each comparer sorts ascending by one master record field; List.Sort does not
                    // keep the order of equal items.
                    return aMst.hit_point - bMst.hit_point;
                });
                break;

            case 1:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    return aMst.energy - bMst.energy;
                });
                break;

            case 2:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    return aMst.cost - bMst.cost;
                });
                break;

            case 3:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    return aMst.attack - bMst.attack;
                });
                break;

            case 4:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    return aMst.defence - bMst.defence;
                });
                break;

            case 5:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    // move_speed is compared with CompareTo rather than by subtraction.
                    return aMst.move_speed.CompareTo(bMst.move_speed);
                });
                break;

            case 6:
                list.Sort((a, b) =>
                {
                    var aMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(a.itemId.ToString());
                    var bMst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(b.itemId.ToString());

                    return aMst.search_range - bMst.search_range;
                });
                break;
        }

        // Descending is produced by reversing the ascending result.
        if (_setting.IsDescending())
        {
            list.Reverse();
        }

        // The result is an array copy of the working list.
        return list.ToArray();
    }
    #endregion
}
