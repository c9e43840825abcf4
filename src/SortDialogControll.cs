/*
 * Shows a sort-choice dialog: it builds one button per label text under a scroll grid, opens with
 * a chosen item pre-selected, and on a pick sends the picked button's index to a receiver object
 * before closing. awakeControll creates the lists, sets the panel depths and wires the close
 * button; CreateButton fills the grid and starts a coroutine that repositions it and waits for the
 * grid's callback. OpenDialog starts a two-frame lock during which OnSortButton and CloseDialog do
 * nothing, so the toggle changes it makes itself cannot close the dialog. sortButtons,
 * sortButtonNames and sortButtonType are filled side by side, one entry per button.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortDialogControll : IMultiDialog
{
	//==========================================
	#region Private Class Field.

	//! オブジェクトを格納したパネル
	private UIPanel uiPanel;

	//! 閉じるボタン
	private UIButton closeBtn;
	
	//! ダイアログ共通スクロールビュー
	private GameObject scrollObj;
	private UIPanel uiScrollPanel;

	//! パネル静的化管理
	private UIGrid uiScrollGrid;
	
	//! ダイアログアニメ制御
	private Animator animator = null;
	
	//! パネル静的化終了フラグ
	private bool gridRepositionFinish = false;
	
	//! ソートボタン名一覧
	private List<string> sortButtonNames = null;
	
	//! ソートボタン一覧
	private List<GameObject> sortButtons = null;
	
	//! ソートボタン種別一覧
	private List<int> sortButtonType = null;

	//! 戻り先オブジェクト
	private GameObject receiverObject = null;

	//! 戻り先コール先メソッド名
	private string receiverMethodName = "ListSort";

	//! 演出中は閉じることができない
	private bool closeLock;

	//! 閉じるまでに少し間を開けるためのコルーチン
	private Coroutine lastcngToCloseWait;
	
	#endregion
	//==========================================

	/// <summary>
	/// 選びたいラジオボタンを ON にします。
	/// </summary>
	/// <param name="activeToggle">選びたいラジオボタンの項目番号</param>
	private void SetToggle( int activeToggle )
	{
		// 指定した項目だけ ON に、
		foreach( UIToggle toggle in sortButtons[ activeToggle ].GetComponentsInChildren<UIToggle>() )
		{
			// Every UIToggle under the chosen button is turned on; activeToggle is an index into
			// sortButtons, so a value outside its range throws.
			toggle.value = true;
		}
	}

	//! ソートボタン選択
	private void OnSortButton()
	{
		// While the lock from OpenDialog is set, a pick is ignored and the dialog stays open.
		if( closeLock )
		{
			return;
		}
		// ソート選択ボタンの配列の中で 参照先 が 選ばれているものを総あたりに見つける
		int val = -1;
		// The first button whose toggle is on wins, and its position in sortButtons is sent, not
		// its sortButtonType value; with three buttons and the second on, val is 1.
		for( int i = 0 ; i < sortButtons.Count ; ++i )
		{
			GameObject tobj = this.sortButtons[i];
			UIToggle toggle = tobj.GetComponent<UIToggle>();
			
			// Buttons without a UIToggle, wired through onClick, are never matched here, so for
			// them val stays -1 and the dialog just closes.
			if( toggle != null && toggle.value )
			{
				val = i;
				break;
			}
		}
		
		// 見つかった？
		if( val > -1 && receiverObject != null )
		{	// 再ソートを依頼
			// SendMessage calls the named method on every component of the receiver with the
			// index.
			receiverObject.SendMessage( receiverMethodName, val );
		}

		// Closing happens even when nothing was found or there is no receiver.
		CloseDialog();
	}

	//! ダイアログ共通 スクロールビュー
	private void UIPanelStatic( bool value )
	{
	}
	
	//! パネルのReposition
	private void UIReposition()
	{
		// With no sorting the grid keeps children in creation order, so grid order matches the
		// indexes in sortButtons.
		uiScrollGrid.sorting = UIGrid.Sorting.None;
		// Cleared before the request so the coroutine waits for this reposition's callback, not an
		// earlier one.
		gridRepositionFinish = false;
		uiScrollGrid.onReposition = OnRepositionGrid;
		// The grid repositions on its next update and then calls onReposition.
		uiScrollGrid.repositionNow = true;
	}
	
	//! Reposition終了のデリゲート
	private void OnRepositionGrid()
	{
		gridRepositionFinish = true;
	}
	
	//! 初期化 パネルを静的化
	private void refreshUIPanelStatic()
	{
		StartCoroutine(RepositionCoroutine());
	}

	//! パネル静的化の本処理
	private System.Collections.IEnumerator RepositionCoroutine()
	{
		UIPanelStatic(false);
		// One frame passes between each step so the grid and panel can update.
		yield return 0;
		
		UIReposition();
		yield return 0;
		UIScrollView scroll = gameObject.GetComponentInChildren<UIScrollView>();
		if (scroll) scroll.UpdateScrollbars(true);
		// Loops until OnRepositionGrid runs; if the grid never repositions, the coroutine keeps
		// waiting.
		while(!gridRepositionFinish)
		{
			yield return 0;
		}
		yield return 0;
		
		UIPanelStatic(true);
		yield break;
	}
	
	/// <summary>
	/// ソート選択枝ボタンの生成
	/// </summary>
	/// <param name="prefabButton">ボタンのPrefab</param>
	/// <param name="buttonTexts">ボタン文言リスト</param>
	/// <param name="buttonType">ボタン種別リスト</param>
	protected void CreateButton(UnityEngine.Object prefabButton, string[] buttonTexts, int[] buttonType)
	{
		// A null text list creates no buttons and also skips the reposition.
		if( buttonTexts == null )
		{
			return;
		}

		for(int i=0;i<buttonTexts.Length;++i)
		{
			GameObject buttonNode = Instantiate(prefabButton) as GameObject;
			SetParent(buttonNode, uiScrollGrid.gameObject);
			// Button 3 is named "sortbutton03".
			string obj_name = string.Format( "sortbutton{0:00}", i );
			buttonNode.name = obj_name;
			// 文言表示
			UILabel[] tlabels = buttonNode.GetComponentsInChildren<UILabel>(true);
			foreach( UILabel tlabel in tlabels )
			{
				// Every label in the button, inactive ones included, shows the same text.
				tlabel.text = buttonTexts[i];
			}

			UIToggle toggle = buttonNode.GetComponent<UIToggle>();
			if( toggle != null )
			{
				// Toggle buttons call OnSortButton whenever their value changes, including changes
				// made by SetToggle.
				toggle.onChange.Add( new EventDelegate(this, "OnSortButton") );
			}
			else
			{
				LPDNGUI.AddEventTrigger(buttonNode, this, "OnSortButton", "onClick");
			}
			// ソートボタンオブジェクトへの参照を覚えておく
			this.sortButtonNames.Add( obj_name );
			this.sortButtons.Add( buttonNode );
			// Types are kept only when the arrays match in length; otherwise sortButtonType stays
			// shorter and OpenDialog falls back to using activeToggle as an index.
			if( buttonType != null && buttonTexts.Length == buttonType.Length )
			{
				this.sortButtonType.Add( buttonType[i] );
			}
		}
		
		// Panel位置修正
		refreshUIPanelStatic();
	}

	//! 初期化
	protected override void awakeControll()
	{
		animator = GetComponent<Animator>();
		if (animator != null)				animator.enabled = false;
		
		// 初期化
		sortButtonNames = new List<string> ();
		sortButtons = new List<GameObject> ();
		sortButtonType = new List<int> ();
		// ダイアログオブジェクトの取得
		uiPanel = GetComponent<UIPanel>();
		// The scroll panel gets depth 101, one above this panel's 100, so the buttons draw over
		// the dialog body.
		uiPanel.depth = 100;

		// UI設定definitionを読み込んで各オブジェクトを取得する
		closeBtn = getWidgetContainer<UIButton>("Button");
		if( closeBtn != null )
		{
			AddEventTrigger(closeBtn.gameObject, this, "CloseDialog", "onClick");
		}

		UISprite fadeSprite = getWidget<UISprite>("fade");
		if( fadeSprite != null )
		{
		}
		
		Transform scrollTransform = findObject<Transform>("SortScroll");
		if ( scrollTransform)
		{
			scrollObj = scrollTransform.gameObject;
			uiScrollPanel = scrollObj.GetComponentInChildren<UIPanel>();
			uiScrollGrid = scrollObj.GetComponentInChildren<UIGrid>();
			// depthは共通ダイアログウィジェットで管理
			// ローカル座標管理のため
			uiScrollPanel.depth = 101;
		}
	}

	protected override void startControll()
	{
		GameObject title = gameObject.transform.FindChild("popup_window/Label_title").gameObject;
		if (title != null)  title.GetComponent<UILabel>().text = "並べ替え";
	}
	
	//! 更新
	protected override void updateControll()
	{
	}

	//! 有効化されたとき
	void OnEnable()
	{
		// Panel位置修正リトライ
		refreshUIPanelStatic();
	}

	/// <summary>
	/// UIの入力を一瞬ロックして、他にタップイベントが発生しないようにする
	/// </summary>
	System.Collections.IEnumerator cngToCloseWait()
	{
		// Two yields keep the lock on for about two frames.
		int count = 2;
		this.closeLock = true;
		while( (count--) > 0 )
		{
			yield return true;
		}
		this.closeLock = false;
		// Cleared so the next OpenDialog knows no lock coroutine is running.
		this.lastcngToCloseWait = null;
	}

	/// <summary>
	/// ダイアログを表示する
	/// </summary>
	/// <param name="receiver">結果の戻し先オブジェクト</param>
	/// <param name="activeToggle">選択項目番号</param>
	/// <param name="methodName">結果を受け取るメソッド名（指定しなければ"ListSort"）</param>
	public void OpenDialog( GameObject receiver, int activeToggle, string methodName = null )
	{
		if( this.lastcngToCloseWait != null)
		{
			// The lock runs on BackGroundFrame because the dialog object may still be inactive
			// here, and Unity cannot start a coroutine on an inactive object; any previous lock is
			// stopped first so only one runs.
			BackGroundFrame.getInstance().StopCoroutine( this.lastcngToCloseWait );
		}
		this.lastcngToCloseWait = BackGroundFrame.getInstance().StartCoroutine( this.cngToCloseWait() );

		this.receiverObject = receiver;
		// A null or empty name keeps whatever name was set last, "ListSort" at first.
		if( !string.IsNullOrEmpty( methodName ) )
		{
			this.receiverMethodName = methodName;
		}
		
		// ダイアログのアルファを初期化
		uiPanel.alpha = 1.0f;

		// ダイアログを表示する
		NGUITools.SetActive(gameObject, true);
		
		// 指定された項目を選択状態にする
		int nowToggle = this.sortButtonType.FindIndex( (int item) =>
		{
			return ( item == activeToggle );
		} );
		if( nowToggle == -1 )
		{
			SetToggle( activeToggle );
		}
		else
		{
			SetToggle( nowToggle );
		}
	}

	//! ダイアログを閉じる
	public void CloseDialog()
	{
		// Ignored during the lock, so the close button does nothing in the frames right after
		// opening.
		if( this.closeLock )
		{
			return;
		}
		// ダイアログを閉じる
		NGUITools.SetActive(gameObject, false);
	}
}
