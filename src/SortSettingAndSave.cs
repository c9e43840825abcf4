/*
 * Keeps a list screen's filter toggles, sort-type toggles and ascending/descending button label in
 * step with a CommonListSaveData record saved under the given class name. The constructor loads
 * the shared order texts once and calls ReadToggle, which pushes saved state into the UI, creating
 * and storing defaults when needed. StoreToggle reads the UI back and writes it. The descending
 * state is kept in no field: it is read from the button label, compared with the second order
 * text.
 */
using UnityEngine;

public class SortSettingAndSave
{
	//! 保存するクラス名
	private string _className;
	
	//! フィルターのトグル
	//! オブジェクトの親を渡すのは、子のトグルをリフェレンスを使ってループ処理するため
	private Transform[] _filterToggles;
	
	//! ソートのトグル
	//! オブジェクトの親を渡すのは、子のトグルをリフェレンスを使ってループ処理するため
	private Transform[] _sortToggles;
	
	//! 昇降順ボタン
	private Transform _isDescendingButton;

	//! ソートボタンの文言を分割して保存（昇順／降順）
	private static string[] SORT_ORDER_TEXT = new string[]{ null, null };

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public SortSettingAndSave(string className, Transform[] filterToggles, Transform[] sortToggles, Transform isDescendingButton)
	{
		// Loaded once per run and shared by all instances; the message must hold at least two
		// comma-separated parts, the first the ascending text and the second the descending one.
		if (SORT_ORDER_TEXT[0] == null)
		{
			string[] ascentDescenText = Messages.get(Lobby.getInstance().transform, "SortSettingAndSave.ascent_descent").Split(',');
			SORT_ORDER_TEXT[0] = ascentDescenText[0].Trim();
			SORT_ORDER_TEXT[1] = ascentDescenText[1].Trim();
		}
		_className = className;
		_filterToggles = filterToggles;
		_sortToggles = sortToggles;
		_isDescendingButton = isDescendingButton;
		
		ReadToggle();
	}
	
	/// <summary>
	/// トグルを読み込み反映する
	/// </summary>
	public void ReadToggle()
	{
		SaveGame saveGame = new SaveGame (_className, null);

		// IO
		CommonListSaveData saveData = saveGame.Read<CommonListSaveData>();
		// Defaults replace the saved data when it is missing or has fewer filter entries than
		// there are toggles now; a longer saved array is kept.
		if (saveData == null || saveData.filterOn.Length < _filterToggles.Length)
		{
			// ファイルがなければ初期化して作ってしまう
			saveData = new CommonListSaveData ();
			saveData.filterOn = new bool[_filterToggles.Length];
			// Defaults are all filters on and sort type 0; isDescending keeps its field default of
			// true.
			saveData.sortType = 0;
			for( int i = 0 ; i < _filterToggles.Length ; ++i )
			{
				saveData.filterOn[i] = true;
				UIToggle[] toggles = _filterToggles[i].GetComponentsInChildren<UIToggle>();
				foreach (UIToggle toggle in toggles)
				{
					toggle.value = true;
				}
			}
			
			// ソートタイプは最初のものを選ぶ
			if( _sortToggles.Length > 0 && _sortToggles[0] != null )
			{
				UIToggle[] toggles = _sortToggles[0].GetComponentsInChildren<UIToggle>();
				foreach (UIToggle toggle in toggles)
				{
					toggle.value = true;
				}
			}
			
			// 初期参照かIOが失敗した
			saveGame.Store<CommonListSaveData>( saveData );
		}
		// フィルタートグルの現在状態を設定する
		for( int i = 0 ; i < _filterToggles.Length ; ++i )
		{
			UIToggle[] toggles = _filterToggles[i].GetComponentsInChildren<UIToggle>();
			foreach (UIToggle toggle in toggles)
			{
				toggle.value = saveData.filterOn[i];
			}
		}

		// ソートトグルの現在状態を設定
		for( int i = 0 ; i < _sortToggles.Length ; ++i )
		{
			UIToggle[] toggles = _sortToggles[i].GetComponentsInChildren<UIToggle>();
			foreach (UIToggle toggle in toggles)
			{
				// Only the toggles under index sortType are turned on; a sortType beyond the list
				// leaves all of them off.
				toggle.value = (saveData.sortType == i);
			}
		}
		// 昇降順ボタンの文字列設定
		{
			UILabel label = _isDescendingButton.GetComponentInChildren<UILabel>(true);
			// The label text itself carries the order state that IsDescending reads back.
			label.text = (saveData.isDescending) ? SORT_ORDER_TEXT[1] : SORT_ORDER_TEXT[0];
		}
	}
	
	/// <summary>
	/// トグルを保存する
	/// </summary>
	public void StoreToggle()
	{
		// 保存前に入力されている値をとる
		CommonListSaveData saveData = new CommonListSaveData ();
		
		// フィルター状態の取得
		saveData.filterOn = new bool[_filterToggles.Length];
		for( int i = 0 ; i < _filterToggles.Length ; ++i )
		{
			// Only the first toggle under each parent is read.
			UIToggle toggle = _filterToggles[i].GetComponentInChildren<UIToggle>();
			saveData.filterOn[i] = toggle.value;
		}

		// ソート状態の取得
		saveData.sortType = GetSortType();
		
		// 昇降順状態の取得
		saveData.isDescending = IsDescending();
		
		SaveGame saveGame = new SaveGame (_className, null);
		saveGame.Store<CommonListSaveData>( saveData );
	}
	
	/// <summary>
	/// フィルター状況を取得する
	/// </summary>
	public bool[] GetFilterStatus()
	{
		bool[] filterStatus = new bool[_filterToggles.Length];
		for( int i = 0 ; i < _filterToggles.Length ; ++i )
		{
			UIToggle toggle = _filterToggles[i].GetComponentInChildren<UIToggle>();
			if ( toggle == null )
				continue;
			// A parent with no toggle reports false.
			filterStatus[i] = toggle.value;
		}
		return filterStatus;
	}

	/// <summary>
	/// ソートの状態を取得する
	/// </summary>
	public int GetSortType()
	{
		for( int i = 0 ; i < _sortToggles.Length ; ++i )
		{
			UIToggle toggle = _sortToggles[i].GetComponentInChildren<UIToggle>();
			if( toggle.value )
			{
				return i;
			}
		}
		// When no sort toggle is on, type 0 is reported.
		return 0;
	}
	
	/// <summary>
	/// 昇降順ボタンの反転と反映保存を行う
	/// </summary>
	public void ReverseIsDescending()
	{
		UILabel label = _isDescendingButton.GetComponentInChildren<UILabel>(true);
		// The label is flipped to the opposite text, so StoreToggle then saves the new order.
		label.text = (IsDescending()) ? SORT_ORDER_TEXT[0] : SORT_ORDER_TEXT[1];
		
		StoreToggle();
	}
	
	/// <summary>
	/// 昇降順の状態を取得する
	/// </summary>
	public bool IsDescending()
	{
		UILabel label = _isDescendingButton.GetComponentInChildren<UILabel>(true);
		// Any text other than the descending text counts as ascending.
		return ( label.text == SORT_ORDER_TEXT[1] );
	}
}

public class CommonListSaveData : ISetting
{
	public bool[] filterOn;
	/// <summary>
	/// New instances start at sort type 1 and descending; ReadToggle sets sort type 0 when it
	/// builds defaults.
	/// </summary>
	public int sortType = 1;
	public bool isDescending = true;
}
