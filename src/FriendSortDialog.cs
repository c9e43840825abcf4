/*
 * Builds and runs a modal sort picker. CreateSortDialog instantiates a dialog prefab, nests a
 * scroll prefab under it named "SortScroll", adds this component and fills the grid with one
 * toggle button per label. OpenDialog stores the receiver, shows the dialog, starts a short close
 * lock and switches on the toggle at the given index. Pressing a sort button finds the first
 * toggle that is on, sends its index to the receiver as a "Sort" message, then tries to close.
 * Creating the buttons also starts a coroutine that waits for the grid to lay itself out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendSortDialog : UIControllBase
{
	// 閉じるボタン
	private UIButton			closeBtn				= null;
	// UIのパネル
	private GameObject			scrollObj				= null;
	private UIGrid				uiScrollGrid			= null;
	/// <summary>
	/// Set by OnRepositionGrid and polled each frame by RepositionCoroutine; UIReposition clears it
	/// before asking for a layout.
	/// </summary>
	private bool				gridRepositionFinish	= false;
	// 並びキー配列
	private List<string>		sortButtonNames			= null;
	// 並びボタン配列
	private List<GameObject>	sortButtons				= null;
	// 受け取りオブジェクト
	private GameObject 			receiverObject 			= null;
    private Animator            animator                = null;

    /// <summary>
    /// ロック中フラグ
    /// </summary>
    private static bool closeLock;


	//===================================================
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void awakeControll()
	{
        animator = GetComponent<Animator>();
        if(animator != null)
        {
            animator.enabled = false;
        }
		sortButtonNames = new List<string>();
		sortButtons = new List<GameObject>();

		closeBtn = getWidgetContainer<UIButton>("Button");
		if(closeBtn)
		{
			LPDNGUI.AddEventTrigger(closeBtn.gameObject, this, "CloseDialog", "onClick");
		}
		//スクロールのオブジェクト名から必要な情報を取得
		Transform	scrollTr	= findObject<Transform>("SortScroll");
		if(scrollTr)
		{
			scrollObj			= scrollTr.gameObject;
			uiScrollGrid		= scrollObj.GetComponentInChildren<UIGrid>();
		}

		{
			GameObject titleObj = gameObject.transform.FindChild("popup_window/Label_title").gameObject;
			if (titleObj != null) {
				titleObj.GetComponent<UILabel> ().text = "並べ替え";
			}
		}
	}

	/// <summary>
	/// StartCoroutine runs this up to its first yield at once, so closeLock is already true when
	/// OpenDialog goes on to SetToggle; it clears after 0.3 s of scaled game time.
	/// </summary>
	private static IEnumerator cngToCloseWait()
	{
		closeLock = true;
		
		yield return new WaitForSeconds(0.3f);
		
		closeLock = false;
	}

	/// <summary>
	/// // ダイアログを開く
	/// </summary>
	/// <param name="activeToggle"></param>
	public void OpenDialog(GameObject receiver,int activeToggle)
	{
		receiverObject = receiver;
		NGUITools.SetActive(gameObject, true);
		StartCoroutine(cngToCloseWait());

		// Setting a toggle can raise its onChange and reach OnSortButton, which calls CloseDialog;
		// the lock started above keeps that path from hiding the dialog as it opens.
		SetToggle(activeToggle);
	}

	//-----------------------------------------
	/// <summary>
	/// ボタンを閉じる
	/// </summary>
	public void CloseDialog()
	{
		if (closeLock)
			return;

		NGUITools.SetActive(gameObject, false);
	}


	//-----------------------------------------
	/// <summary>
	/// 並びボタンの作成
	/// </summary>
	/// <param name="prefabButton">並びボタンのプレハブ</param>
	/// <param name="buttonTexts">ボタンに表示する文字列の配列</param>
	public void CreateButton(Object prefabButton, string[] buttonTexts)
	{
		// A null array creates no buttons; an empty one creates none either but still starts the
		// layout coroutine below.
		if(buttonTexts == null)	return ;

		for(int i=0; i<buttonTexts.Length; ++i)
		{
			GameObject obj = Instantiate(prefabButton) as GameObject;
			// Needs uiScrollGrid, which awakeControll finds under "SortScroll"; without it this
			// line throws.
			SetParent(obj, uiScrollGrid.gameObject);
			
			// Two-digit index names: i = 3 gives "sortbutton03", i = 12 gives "sortbutton12".
			string name = string.Format("sortbutton{0:00}", i);
			obj.name = name;
			
			foreach(UILabel label in obj.GetComponentsInChildren<UILabel>(true))
			{
				label.text = buttonTexts[i];
			}

			UIToggle toggle = obj.GetComponent<UIToggle> ();
			if (toggle != null) {
				toggle.onChange.Add(new EventDelegate(this, "OnSortButton"));
			} else {
				LPDNGUI.AddEventTrigger (obj, this, "OnSortButton", "onClick");
			}
			// Both lists are appended in the same order as buttonTexts, so an index into
			// sortButtons is the index of its label and is what OnSortButton sends.
			sortButtonNames.Add(name);
			
			sortButtons.Add(obj);
		}
		
		refreshUIPanelStatic();

	}

	/// <summary>
	/// トグルを設定する
	/// </summary>
	private void SetToggle(int activeToggle)
	{
		// ●SortButton
		UIToggle[] toggles = sortButtons[activeToggle].GetComponentsInChildren<UIToggle> ();
		// activeToggle must be a valid index into sortButtons or the lookup above throws; every
		// toggle under that button, its own included, is switched on.
		foreach (UIToggle t in toggles) {
			t.value = true;
		}
	}

	/// <summary>
	/// 並びボタンを押した時
	/// </summary>
	void OnSortButton()
	{
		// Stays -1 when no toggle is on; then no Sort message is sent, but the dialog still tries
		// to close. The first toggle found on wins, so if buttons 1 and 3 are both on, 1 is sent.
		int selectButtonIndex = -1;
		for (int i=0;i<sortButtons.Count;i++) {
			GameObject obj = sortButtons[i];
			UIToggle toggel = obj.GetComponent<UIToggle>();
			if(toggel != null && toggel.value == true) {
				selectButtonIndex = i;
				break;
			}
		}

		// 選択された並びを受け取りオブジェクトに通知
		if (selectButtonIndex > -1 && receiverObject != null)
		{
			receiverObject.SendMessage("Sort", selectButtonIndex);
		}
		CloseDialog();
	}

	//-----------------------------------------
	/// <summary>
	/// パネルのスクロールの有効無効を切り替える
	/// </summary>
	/// <param name="value"></param>
	private void UIPanelStatic(bool value)
	{
	}
	
	/// <summary>
	/// パネル内の座標を整理する
	/// </summary>
	private void UIReposition()
	{
		// No sorting keeps the grid in child order, which is the order the buttons were created
		// in.
		uiScrollGrid.sorting = UIGrid.Sorting.None;
		
		gridRepositionFinish = false;
		uiScrollGrid.onReposition = OnRepositionGrid;
		
		// repositionNow asks the grid to lay out on its next update, after which it calls the
		// onReposition callback set above.
		uiScrollGrid.repositionNow = true;
	}
	
	/// <summary>
	/// 位置合わせコールバック
	/// </summary>
	void OnRepositionGrid()
	{
		gridRepositionFinish = true;
	}
	
	private void refreshUIPanelStatic()
	{
		StartCoroutine(RepositionCoroutine());
	}
	
	private IEnumerator RepositionCoroutine()
	{
		UIPanelStatic(false);
		// Each yield return 0 waits one frame, so the layout request comes a frame after the
		// buttons were parented.
		yield return 0;
		UIReposition();
		yield return 0;
		// Polls once per frame until OnRepositionGrid has run.
		while(gridRepositionFinish == false)
		{
			yield return 0;
		}
		yield return 0;
		UIPanelStatic(true);
		yield break;
	}

	// シーン上に存在するみ FriendSortDialog をアタッチしたプレハブを渡す
	public static FriendSortDialog CreateSortDialog(Object prefabDialog, Object prefabScroll, Object prefabButton, string[] buttonTexts)
	{
		FriendSortDialog outInstance = null;
		// Returns null when any of the three prefabs is missing.
		if(prefabDialog && prefabScroll && prefabButton)
		{
			GameObject dialogInstance	= Instantiate(prefabDialog) as GameObject;
			GameObject scrollInstance	= Instantiate(prefabScroll) as GameObject;
			// The scroll is named "SortScroll" and parented under the dialog before AddComponent,
			// because initialisation looks it up by that name to find the grid that CreateButton
			// fills.
			scrollInstance.name	= "SortScroll";
			SetParent(scrollInstance, dialogInstance);
			outInstance	= dialogInstance.AddComponent<FriendSortDialog>();
			outInstance.CreateButton(prefabButton, buttonTexts);
		}
		return outInstance;
	}
}
