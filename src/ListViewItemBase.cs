/*
 * Stores one data object per list item and hands it to subclass display hooks.
 */
using UnityEngine;

/// <summary>
/// データを格納するListViewItemの基底クラス.
/// </summary>
public class ListViewItemBase<T> : MonoBehaviour where T : class {

	private T _Data;
	public  T Data {
		get {
			return _Data;
		}
		set {
			_Data = value;
			if(_Data != null) {
				OnChangeData(_Data);
			}
			else {
				ClearView();
			}
		}
	}
	
	private bool _ClearedValue = false;
	
	protected virtual void OnChangeData(T data) { }
	protected virtual void OnClearView() { }
	
	/// <summary>
	/// Clears the field directly, so the Data setter and OnChangeData are bypassed.
	/// </summary>
	public void ClearView() {
		_Data = null;
		OnClearView();
	}
}
