/*
 * Fills a bundle's detail window. The set-name label gets the bundle name, and the detail label
 * gets a multi-line text built from the shop item, each bundled item and each bundled gacha. Awake
 * finds both labels under "detail_window". Assigning MstData afterwards runs UpdateUI, which
 * ignores a repeat of the same object and looks item names up in the master tables by category.
 */
using System.Text;
using UnityEngine;

public class ShopTelmerioSetDetail : MonoBehaviour
{
    [SerializeField]
    private ShopItemData _CurrentData;

    [SerializeField]
    private UILabel _SetName;

    [SerializeField]
    private UILabel _Detail;

    /// <summary>
    /// データ設定
    /// </summary>
    public ShopItemData MstData
    {
        // Setting renders at once, so the labels must already be found by Awake.
        set { UpdateUI(value); }
        get { return _CurrentData; }
    }

    /// <summary>
    /// UI更新
    /// </summary>
    /// <param name="itemData">表示Model</param>
    protected void UpdateUI(ShopItemData itemData)
    {
        // A null argument returns early when nothing is stored, and it never replaces the stored
        // data.
        if (itemData == null)
        {
            if (_CurrentData == null)
            {
                return;
            }
        }
        else
        {
            if (itemData == _CurrentData)
            {
                return;
            }
            _CurrentData = itemData;
        }
        if (_CurrentData == null)
        {
            _SetName.text = string.Empty;
            _Detail.text = string.Empty;
            return;
        }
        ShopBundleData data = _CurrentData.bundleData;
        // Without bundle data, both labels keep their previous text.
        if (data == null)
        {
            return;
        }
        _SetName.text = data.name;
        // Example: item "A" with monster type "T" and count 1, one bundled "B" with count 3, and
        // gacha "G" gives "A\nT × 1\nB × 3\nG". Without a monster row the type line is left out,
        // so the first line becomes "A × 1".
        StringBuilder sb = new StringBuilder();
        sb.Append(_CurrentData.name);
        //テーブル参照用
        MstMonster monGet = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(_CurrentData.itemId.ToString());
        if (monGet != null)
        {
            sb.Append("\n").Append(monGet.type_name);
        }
        sb.Append(" × ").Append(_CurrentData.itemCount);
        for (int i = 0; i < data.items.Count; ++i)
        {
            sb.Append("\n");
            BundleItemInfo info = data.items[i];
            string itemName = string.Empty;
            // An explicit name on the entry wins. Otherwise the master table is chosen by
            // category, keyed by the item id as a string.
            if (info.name == null)
            {
                // An unknown category or a missing row leaves itemName empty, so the line shows
                // only " × count".
                switch (info.category)
                {
                    case 1:
                        {
                            MstMonster mon = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(info.itemId.ToString());
                            if (mon != null)
                            {
                                itemName = mon.disp_name;
                            }
                        }
                        break;
                    case 2:
                        {
                            MstSkin skin = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(info.itemId.ToString());
                            if (skin != null)
                            {
                                itemName = skin.name;
                            }
                        }
                        break;
                    case 3:
                        {
                            WeaponStatus weapon = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(info.itemId.ToString());
                            if (weapon != null)
                            {
                                itemName = weapon.Name;
                            }
                        }
                        break;
                    case 4:
                    case 6:
                    case 7:
                        {
                            MstItem item = ILoadJsonUserDefault<MstItem>.GetInstance().Get(info.itemId.ToString());
                            if (item != null)
                            {
                                itemName = item.name;
                            }
                        }
                        break;
                    case 5:
                        {
                            // Category 5 ignores info.itemId and always reads the fixed MstItem
                            // key "903".
                            MstItem item = ILoadJsonUserDefault<MstItem>.GetInstance().Get("903");
                            if (item != null)
                            {
                                itemName = item.name;
                            }
                        }
                        break;
                }
            }
            else
            {
                itemName = info.name;
            }
            sb.Append(itemName).Append(" × ").Append(info.count);
        }
        for (int i = 0; i < data.gachas.Count; i++)
        {
            sb.Append("\n");
            BundleGachaInfo info = data.gachas[i];
            sb.Append(info.name);
        }
        _Detail.text = sb.ToString();
    }
    protected void Initialize(GameObject obj)
    {
        // These lookups overwrite any serialized references, so the children must exist with these
        // names.
        _SetName = obj.FindComponent<UILabel>("zoid_name");
        _Detail = obj.FindComponent<UILabel>("Label_content");
    }

    protected void Awake()
    {
        GameObject obj = this.FindGameObject("detail_window");
        Initialize(obj);
    }
}
