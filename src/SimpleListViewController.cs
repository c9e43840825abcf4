/*
 * Generic base for an NGUI list that reuses item objects. Initialize checks for a UIPanel and a
 * child UIGrid and stores the prefab. UpdateItems then runs a coroutine that takes data from
 * subclass hooks, filters and sorts it, and binds each entry to a pooled item, creating one from
 * the prefab when its slot is empty. Binding is spread over frames by a time budget, leftover
 * items are parked under a LeaveAlone object, and the grid is repositioned at the end. Any setup
 * error sets _Errored, after which updates are refused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// UIPanel, UIGrid植えとかないと動かないゾ
public class SimpleListViewController<TItem, TData> : MonoBehaviour where TItem : ListViewItemBase<TData> where TData : class
{
    [SerializeField]
    private UIGrid _Grid;
    [SerializeField]
    private UIPanel _Panel;

    [SerializeField]
    private TItem[] _ItemList;

    [SerializeField]
    private GameObject _Origin;

    [SerializeField]
    private GameObject _LeaveAlone;

    /// <summary>
    /// Set by Initialize when the panel, grid or prefab is missing and never cleared, so every
    /// later update is refused.
    /// </summary>
    [SerializeField]
    private bool _Errored;
    [SerializeField]
    private bool _Updated;

    public bool IsUpdated { get { return _Updated; } }

    /// <summary>
    /// Grows _ItemList to at least size while keeping existing items at their indices, and never
    /// shrinks it; for example, 3 items and size 5 are copied into a new 5-slot array with two null
    /// slots.
    /// </summary>
    private void EnsureCapacity(int size)
    {
        if (size < 0)
        {
            throw new System.ArgumentOutOfRangeException("size");
        }

        if (_ItemList == null)
        {
            _ItemList = new TItem[size];
            return;
        }
        
        if (_ItemList != null && _ItemList.Length >= size)
        {
            return;
        }

        var temp = new TItem[size];
        System.Array.Copy(_ItemList, temp, _ItemList.Length);

        _ItemList = temp;
    }

    private void InitializeUI()
    {
        _Panel = gameObject.GetComponent<UIPanel>();

        if (_Panel == null)
        {
            Debug.LogError("UIPanelがアタッチされているオブジェクトのみにアタッチできます");
            _Errored = true;
            return;
        }

        _Grid = gameObject.GetComponentInChildren<UIGrid>(true);

        if (_Grid == null )
        {
            Debug.LogError("配下にUIGridを持つオブジェクトが存在しません。");
            _Errored = true;
            return;
        }

        // 見えないところに置いたワスレラルモノ用
        _LeaveAlone = new GameObject("LeaveAlone");
        _LeaveAlone.SetParent(this);
    }

    private TItem SetDataOrCreateItem(TData data, int requestIndex)
    {
        // Slots are filled on demand, so an item is created only the first time its index is
        // needed; a reused item is reactivated and moved back under the grid from LeaveAlone.
        if (_ItemList[requestIndex] == null)
        {
            AddItem(requestIndex);
        }

        var item = _ItemList[requestIndex];
        item.Data = data;

        item.SetActive(true);
        item.SetParent(_Grid, false);

        // Placed directly so the item sits in position before _Grid.Reposition runs at the end of
        // the pass.
        RepositionViewItem(item, requestIndex);

        return item;
    }

    private void AddItem(int requestIndex)
    {
        var count = _ItemList.Length;

        var obj = FactoryPrefab.Create(_Origin, _Grid.transform
                                     , "item_{0:000}".Replacement(requestIndex));
        
        // TItem is added as a new component on the prefab copy, and the copy takes the grid's
        // layer.
        var item = obj.AddComponent<TItem>();

        obj.SetLayerRecursively(_Grid.gameObject.layer);
        _ItemList[requestIndex] = item;
    }
    private IEnumerator UpdataViewItem(System.Action onFinishCallback = null)
    {
        if (_Errored)
        {
            Debug.LogError("エラーが発生しているのでリストの更新を停止しました。");
            yield break;
        }

        var datasEnumerator = GetDatas();

        // Null data clears every item. Empty data also clears; EnsureCapacity(0) then creates an
        // empty array, so the rest of the pass only repositions the grid.
        if (datasEnumerator == null)
        {
            Clear();
            yield break;
        }

        datasEnumerator = FilterDatas(datasEnumerator);
        datasEnumerator = SortDatas(datasEnumerator);

        var datas = datasEnumerator.ToArray();

        // みつからなかったので、空っぽ。Clear
        if (datas.Length == 0)
        {
            Clear();
        }

        EnsureCapacity(datas.Length);

        var time = Time.realtimeSinceStartup;
        var index = 0;
        foreach (var data in datas)
        {
            OnChangedData(SetDataOrCreateItem(data, index));
            index ++;
            
            // Elapsed time is compared with 1 / LoaderSetting.instance.targetFrameRate; once that
            // is reached the loop yields a frame and restarts the timer, so long lists are bound
            // across several frames.
            if (Time.realtimeSinceStartup - time >= (1 / LoaderSetting.instance.targetFrameRate))
            {
                yield return 0;
                time = Time.realtimeSinceStartup;
            }
        }

        // Items from index onward were not bound in this pass, so they are hidden and parked under
        // _LeaveAlone for later reuse.
        OnDisableViewItems(index);
        
        _Grid.Reposition();

        if (onFinishCallback != null)
        {
            onFinishCallback();
        }
    }

    private void OnDisableViewItems(int borderIndex)
    {
        for (var index = borderIndex; index < _ItemList.Length; index++)
        {
            if (_ItemList[index] == null)
            {
                continue;
            }

            _ItemList[index].SetActive(false);
            _ItemList[index].SetParent(_LeaveAlone);
        }
    }

    protected virtual IEnumerable<TData> GetDatas()
    {
        // Subclasses override this to supply data; the base returns null, which clears the list.
        return null;
    }

    protected virtual IEnumerable<TData> SortDatas(IEnumerable<TData> datas)
    {
        return datas;
    }

    protected virtual IEnumerable<TData> FilterDatas(IEnumerable<TData> datas)
    {
        return datas;
    }

    protected virtual void OnChangedData(TItem item)
    {
        // デフォルトの動作ではなにもしない
    }

    protected virtual void RepositionViewItem(TItem item, int index)
    {
        var target = item.transform;

        // Example: with maxPerLine 3, index 5 gives x 2 and y 1, so a horizontal grid places it at
        // (2 × cellWidth, −cellHeight) and a vertical one at (cellWidth, −2 × cellHeight); with
        // maxPerLine 0 every item sits on one line.
        var x = index;
        var y = 0;
        if (_Grid.maxPerLine > 0)
        {
            y = index / _Grid.maxPerLine;
            x = index % _Grid.maxPerLine;
        }

        // keep z value multilple objects
        var z = target.localPosition.z;

        if (_Grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            target.SetLocalPosition(_Grid.cellWidth * x
                                  , - _Grid.cellHeight * y
                                  , z);
        }
        else
        {
            target.SetLocalPosition(_Grid.cellWidth * y
                                  , - _Grid.cellHeight * x
                                  , z);
        }
    }

    public virtual void Initialize(GameObject prefab)
    {
        // Must run before UpdateItems. It sets the panel, grid and LeaveAlone holder, then moves
        // the prefab under this object, renames it Origin and deactivates it so that only its
        // copies show.
        InitializeUI();

        if (_Errored)
        {
            // do nothing
            return;
        }

        if (prefab == null)
        {
            Debug.LogError("複製用のプレハブがNULLを指定しています。");
            _Errored = true;
            return;
        }

        _Origin = prefab;
        _Origin.SetParent(gameObject);
        _Origin.name = "Origin";
        _Origin.SetActive(false);
    }

    public void Clear()
    {
        // Destroys every created item and drops the array, so the next update creates items again
        // from the prefab.
        if (_ItemList == null)
        {
            return;
        }

        for (var i = 0; i < _ItemList.Length; i++)
        {
            if (_ItemList[i] == null)
            {
                continue;
            }

            _ItemList[i].gameObject.RemoveSelfImmediate();
        }

        _ItemList = null;
    }

    public void UpdateItems(System.Action onFinishCallback = null)
    {
        if (_Errored)
        {
            // エラーが発生しているなら動作させない
            return;
        }

        StartCoroutine(UpdataViewItem(onFinishCallback));
    }

    public void UpdateItems(MonoBehaviour coroutineTarget, System.Action onFinishCallback = null)
    {
        if (_Errored)
        {
            // エラーが発生しているなら動作させない
            return;
        }

        // The coroutine runs on coroutineTarget, so its lifetime follows that behaviour instead of
        // this one.
        coroutineTarget.StartCoroutine(UpdataViewItem(onFinishCallback));
    }
}
