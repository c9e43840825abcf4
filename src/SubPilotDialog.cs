/*
 * Sets the list dialog's window title and shows one item per line.
 */
using UnityEngine;


// サブパイロットリスト
public class SubPilotDialog : ListDialog<SubPilotDialog>
{
    protected override void AttachedWindow()
    {
        _Title.text = "サブパイロット一覧";
    }
    protected override void Initialized()
    {
        this._ItemList.MaxPerLine = 1;
    }
}
