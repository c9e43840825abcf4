/*
 * Builds and drives the stamp picker grid. Update finds the stamp prefab, the empty-slot prefab
 * and the "Grid" UIGrid when they are missing. It then calls CreateStampObject once to fill the
 * grid from the owner's comma-separated stamp setting, padded to whole rows of five. Every child
 * is named by its slot index, so SendStamp and SelectStampHighlight find a slot by the name page *
 * 5 + column. SetPage and SelectStamp wrap around at both ends and clear the highlight before a
 * change, setting it again afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class StampListController : MonoBehaviour
{
    [SerializeField]
    private GameObject StampOrigin;
    [SerializeField]
    private GameObject _EmptyStamp;

    [SerializeField]
    private UIViewByStampList _UIStampList;

    [SerializeField]
    private UIGrid _Grid;
    private UICenterOnChild _Center;

    /// <summary>
    /// First child transform of each grid row, used as page anchors for UICenterOnChild; the list
    /// is created when Update looks up the grid.
    /// </summary>
    private List<Transform> mPageList;
    private int mPageNo = 0;
    /// <summary>
    /// Column of the pad highlight, kept between 0 and maxPerLine - 1 by SelectStamp.
    /// </summary>
    private int mSelectNo = 0;

    /// <summary>
    /// Slots per row. CreateStampObject pads to a multiple of this, and Update sets the grid's
    /// maxPerLine to the same 5.
    /// </summary>
    private const int MaxPerLine = 5;

    public UIViewByStampList UIStampList
    {
        set
        {
            if (_UIStampList != value)
            {
                _UIStampList = value;
            }
        }
        get
        {
            return _UIStampList;
        }
    }

    public GameObject EmptyStamp
    {
        set
        {
            _EmptyStamp = value;
        }
    }

    /// <summary>
    /// One entry per created slot, with null for padding slots, so Count equals the padded slot
    /// count and loops must skip nulls.
    /// </summary>
    private List<StampListItem> ItemList;
    
    /// <summary>
    /// In the tutorial this returns at once and ItemList stays null. Update does not retry it,
    /// because Update only calls this while the prefab or grid is missing.
    /// </summary>
    private void CreateStampObject()
    {
        if (Account.IsTutorial)
        {
            return;
        }

        ItemList = new List<StampListItem>();

        string[] st = ParameterUserProfile.OwnerProfile.stampSetting.Split(',');

        // 配置するスタンプの数
        int intLoop = st.Length % MaxPerLine != 0 ? st.Length / MaxPerLine + 1 : st.Length / MaxPerLine;
        // Rounds the stamp count up to whole rows. For 7 entries, 7 % 5 is 2, so 7 / 5 + 1 gives 2
        // rows and 10 slots, and indices 7 to 9 become empty slots.
        intLoop = intLoop * MaxPerLine;

        for (int i = 0; i < intLoop; i++)
        {
            StampListItem item = null;

            // Empty entries in the setting, such as two commas in a row, also become empty slots,
            // so later stamps keep their index.
            if(st.Length > i && !(st[i].IsNullOrEmpty()))
            {
                GameObject obj = FactoryPrefab.Create(StampOrigin, _Grid.gameObject);

                // 親のレイヤーを子供に設定
                obj.SetLayerRecursively(_Grid.gameObject.layer);

                // This index name is how SendStamp and SelectStampHighlight find the slot later.
                obj.name = i.ToString();

                // ページ数
                if (i % _Grid.maxPerLine == 0) mPageList.Add(obj.transform);

                item = obj.AddComponent<StampListItem>();
                item.Stamp = ILoadJsonUserDefault<MstStamp>.GetInstance().Get(st[i]);
                
                ItemList.Add(item);
            }
            else
            {
                GameObject obj = null;

                if (_EmptyStamp != null)
                {
                    obj = FactoryPrefab.Create(_EmptyStamp, _Grid.gameObject);
                }
                else
                {
                    // Without an empty-slot prefab, a bare GameObject still takes the slot's index
                    // and grid position.
                    obj = new GameObject();
                    obj.SetParent(_Grid.gameObject);
                }

                obj.SetLayerRecursively(_Grid.gameObject.layer);

                obj.name = i.ToString();

                // ページ数
                if (i % _Grid.maxPerLine == 0) mPageList.Add(obj.transform);

                // item is still null here, which keeps ItemList aligned with slot indices.
                ItemList.Add(item);
            }
        }

        // Count includes padding and is a multiple of five, so this only holds from ten slots (two
        // rows) upward; the starting page then becomes 1.
        if(ItemList.Count >= 8)
        {
            mPageNo = 1;
        }

        _Grid.Reposition();
    }

    /// <summary>
    /// Handles input while the picker is shown. Wheel up goes one page back and wheel down one page
    /// forward. Keys Stamp1 to Stamp5 send the slot in that column of the current page, and only
    /// the first pressed key counts per frame. With a pad, StampScroll pages forward, StampSelect
    /// moves the highlight right and StampSend sends the highlighted column.
    /// </summary>
    private void UpdateStampOperation()
    {
        if (_UIStampList == null)
        {
            return;
        }
        if (_UIStampList.StampIsShow == false)
        {
            return;
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll > 0)
        {
            SetPage(mPageNo - 1);
        }
        else if (scroll < 0)
        {
            SetPage(mPageNo + 1);
        }

        // The key and pad handling needs a PCInputManager; without one, only the mouse wheel acts.
        if (SingletonByMonoBehaviour<PCInputManager>.HasInstance() == false)
        {
            return;
        }

        if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.StampScroll))
        {
            SetPage(mPageNo + 1);
        }

        if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Stamp1))
        {
            SendStamp(0);
        }
        else if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Stamp2))
        {
            SendStamp(1);
        }
        else if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Stamp3))
        {
            SendStamp(2);
        }
        else if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Stamp4))
        {
            SendStamp(3);
        }
        else if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Stamp5))
        {
            SendStamp(4);
        }

        if (SingletonByMonoBehaviour<PCInputManager>.Instance.IsConnectPad() == true)
        {
            // スタンプページを移動
            if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyDown(KeyConfigName.StampScroll, true))
            {
                SetPage(mPageNo + 1);
            }

            // スタンプを選択
            if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyDown(KeyConfigName.StampSelect, true))
            {
                SelectStamp(mSelectNo + 1);
            }
            // スタンプを決定する
            if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.StampSend, true))
            {
                SendStamp(mSelectNo);
            }
        }
    }

    // 中央から指定したスタンプの位置へ移動させ、押した状態にする
    private void SetPage(int no)
    {
        if (_Center == null)
        {
            return;
        }

        if (mPageList == null)
        {
            return;
        }
        
        if (mPageList.Count == 0)
        {
            return;
        }

        // 位置移動前に選択状態を解除
        SelectStampHighlight(false);

        // ページの最後に着いたら、最初に戻す
        if (no >= mPageList.Count)
        {
            // Wraps around: with 3 pages, going past page 2 returns to page 0, and going below 0
            // lands on page 2.
            mPageNo = 0;
        }
        // ページの最初に着いたら、最後に戻す
        else if (no < 0)
        {
            mPageNo = mPageList.Count - 1;
        }
        else
        {
            mPageNo = no;
        }

        // Scrolls the grid so that the first slot of this page is centered.
        _Center.CenterOn(mPageList[mPageNo]);

        // 位置移動後に選択状態を設定
        SelectStampHighlight(true);
    }

    // データベースと照合してスタンプを送信
    private void SendStamp(int no)
    {
        // 再生するスタンプのステータスを取得する
        int index = mPageNo * 5 + no;
        // The slot name is page * 5 + column, so page 1, column 2 gives child "7". Padding slots
        // carry no StampListItem, so nothing is sent for them.
        StampListItem item = base.gameObject.GetComponentFromTarget<StampListItem>(index.ToString(), true, false);

        // スタンプを返答するEventを発生
        if (item)
        {
            item.OnClick();
        }
    }

    // スタンプを選択状態の上下左右切り替え
    private void SelectStamp(int no)
    {
        // 解除する前の状態を偽にしておく
        SelectStampHighlight(false);

        // 選択番号が最後まで行ったら、最初に戻す
        if (no >= _Grid.maxPerLine)
        {
            // Wraps within one row: from column 4 with maxPerLine 5, the next step returns to
            // column 0, and -1 becomes column 4.
            mSelectNo = 0;
        }
        else if (no < 0)
        {
            mSelectNo = _Grid.maxPerLine - 1;
        }
        else
        {
            mSelectNo = no;
        }

        // 新しい状態を真にしておく
        SelectStampHighlight(true);
    }

    // 選択状態にしたとき又は解除するとき
    private void SelectStampHighlight(bool isHighlight)
    {
        // The highlight is only shown when the stamp list reports pad use.
        if (_UIStampList.UsePad == false)
        {
            return;
        }

        // Uses the same page * 5 + column naming as SendStamp.
        int index = mPageNo * 5 + mSelectNo;
        StampListItem item = base.gameObject.GetComponentFromTarget<StampListItem>(index.ToString(), true, false);

        // 選択状態にする
        if (item)
        {
            item.Select(isHighlight);
        }
    }


    /// <summary>
    /// スタンプを選択できるようになる
    /// </summary>
    public void SetUp()
    {
        // Disables each real item's UIButtonScale (padding entries are null) before highlighting
        // the current slot; CloseList turns them back on.
        if (ItemList != null)
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                if (ItemList[i] != null) ItemList[i].ButtonScaleEnabled(false);
            }
        }

        SelectStampHighlight(true);
    }

    /// <summary>
    /// スタンプを選択できなくする
    /// </summary>
    public void CloseList()
    {
        if (ItemList != null)
        {
            for (int i = 0; i < ItemList.Count; i++)
            {
                if (ItemList[i] != null) ItemList[i].ButtonScaleEnabled(true);
            }
        }
    }

    public void Update()
    {
        // This setup repeats every frame until both the stamp prefab and the grid are found. The
        // prefabs are looked up by name on the QuestMainMenu location object.
        if (StampOrigin == null || _Grid == null)
        {
            if (StampOrigin == null)
            {
                StampOrigin = LocationEntityBase<QuestMainMenu>.getInstance().FindDeep(":StampOrigin", true);
            }

            if (_EmptyStamp == null)
            {
                _EmptyStamp = LocationEntityBase<QuestMainMenu>.getInstance().FindDeep(":EmptyStamp", true);
            }

            if (_Grid == null)
            {
                // The page list is created together with the grid lookup, before CreateStampObject
                // fills it.
                mPageList = new List<Transform>();

                _Grid = gameObject.GetComponentFromTarget<UIGrid>("Grid", true, false);
                // Rows of five match MaxPerLine and the * 5 used in slot names.
                _Grid.maxPerLine = 5;
            }

            if (StampOrigin != null && _Grid != null)
            {
                CreateStampObject();
            }
        }


        // SetPage needs the UICenterOnChild on "Grid"; until it is found, paging does nothing.
        if (_Center == null)
        {
            _Center = gameObject.GetComponentFromTarget<UICenterOnChild>("Grid", true, false);
        }
    }
}
