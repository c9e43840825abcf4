/*
 * Builds and runs a filter popup with one on/off toggle per name of an enum, and reports the
 * chosen toggles to a receiver object. CreateFilterDialog makes the dialog and its "FilterScroll"
 * child from two prefabs, adds this component and calls CreateButton. CreateButton clones a hidden
 * template toggle once per enum name under the scroll grid, then starts a coroutine that
 * repositions the grid. OpenDialog stores the receiver and copies incoming flags onto the toggles
 * by index. OK sends the toggle list to the receiver as "ListFilter" and hides the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PresentFilterDialog : IMultiDialog
{
	// ----- prefabs -----
	private UIPanel uiPanel;

	private UIButton allSelectBtn;

	private UIButton allCancelBtn;

	private UIButton okBtn;

	// 閉じるボタン
	private UIButton closeBtn;

	// フィルターボタンを張り付ける場所（スクロール用）
	private GameObject scrollObj;

	private UIGrid uiScrollGrid;

	// フィルターボタンの元
	private UIToggle toggleOrigin;

	/// <summary>
	/// Cleared by UIReposition and set by the grid's onReposition callback; RepositionCoroutine
	/// waits on it before finishing.
	/// </summary>
	private bool gridRepositionFinish;
	// フィルターボタンのラベルテキスト
	static string[] FilterButtonText = new string[]{	"ユニット",
														"装備",
														"強化素材★1",
														"強化素材★2",
														"強化素材★3",
														"強化素材★4以上",
														"進化素材",
														"アイテム・ガシャチケ",
														"コイン・ポイント",
														"スキル強化素材★1",
														"スキル強化素材★2",
														"スキル強化素材★3",
														"スキル強化素材★4以上",
	                                       			                             };
	private List<string> filterButtonNames;
	/// <summary>
	/// Holds toggles in creation order, so index i lines up with filterflags[i] in OpenDialog and
	/// with the list handed to the receiver on OK.
	/// </summary>
	private List<UIToggle> filterToggles;
	/// <summary>
	/// Set on every OpenDialog call; OnOk sends nothing when it is null or destroyed.
	/// </summary>
	private GameObject receiverObject;

	Animator animator;

	private void OnAllSelect()
	{
        filterToggles.ForEach( obj => obj.value = true );
	}

	private void OnAllCancel()
	{
        filterToggles.ForEach(obj => obj.value = false );
	}

	private void OnOk()
	{
		if( receiverObject )
		{
			// SendMessage calls a method named ListFilter on any component of the receiver and
			// passes the toggles themselves, not a copy of their values.
			receiverObject.SendMessage( "ListFilter", filterToggles );
		}
		
		CloseDialog();
	}

	private void UIPanelStatic( bool value )
	{
	}

	private void UIReposition()
	{
		uiScrollGrid.sorting = UIGrid.Sorting.None;
		// The flag is cleared before repositionNow is set so that the wait loop in
		// RepositionCoroutine cannot end early on an earlier reposition.
		gridRepositionFinish = false;
		uiScrollGrid.onReposition = OnRepositionGrid;
		uiScrollGrid.repositionNow = true;
	}

	private void OnRepositionGrid()
	{
		gridRepositionFinish = true;
	}

	private void refreshUIPanelStatic()
	{
		StartCoroutine( RepositionCoroutine() );
	}

	private IEnumerator RepositionCoroutine()
	{
		uiPanel.SetDirty();

		// UIPanelをstaticにした上でリポジション、staticを解除
		UIPanelStatic( false );
		// The yields spread the steps over separate frames: dirty the panel, reposition, update
		// scrollbars, then wait for the grid callback plus one more frame.
		yield return null;
		UIReposition();
		yield return null;

		// Scroll more
		UIScrollView scroll = this.gameObject.GetComponentInChildren<UIScrollView>();
		if( scroll )
		{
			scroll.UpdateScrollbars(true);
		}

		// リポジション待ち
		while( !gridRepositionFinish ){ yield return null; }
		yield return null;
		UIPanelStatic(true);
	}

	//
	// IMultiDialog
	//
	protected override void awakeControll()
	{
		// Dialogを開閉するためのAnimatorを切っておく
		animator = this.GetComponent<Animator>();
		if( animator != null )
		{
			animator.enabled = false;
		}

		// リストを確保する
		filterButtonNames = new List<string>();
		filterToggles = new List<UIToggle>();

		// uiPanelを取得
		uiPanel = GetComponent<UIPanel>();

		// 閉じるを取得
		closeBtn = getWidgetContainer<UIButton>( "Button" );
		if( closeBtn )
		{
			// 閉じる押下
			LPDNGUI.AddEventTrigger( closeBtn.gameObject, this, "CloseDialog", "onClick" );
		}

		// 全選択を取得
		allSelectBtn = getWidgetContainer<UIButton>( "all_select_btn" );
		if( allSelectBtn != null )
		{
			// 全選択押下
			AddEventTrigger(allSelectBtn.gameObject, this, "OnAllSelect", "onClick" );
		}

		// 全選択解除を取得
		allCancelBtn = getWidgetContainer<UIButton>( "cancel_btn" );
		if( allCancelBtn != null )
		{
			// 全選択解除押下
			AddEventTrigger(allCancelBtn.gameObject, this, "OnAllCancel", "onClick" );
		}

		// OKを取得
		okBtn = getWidgetContainer<UIButton>( "ok_btn" );
		if( okBtn != null )
		{
			// OK押下
			AddEventTrigger(okBtn.gameObject, this, "OnOk", "onClick" );
		}

		// フィルターボタンの元を取得
		toggleOrigin = getWidgetContainer<UIToggle>( "UI_parts_filter_toggle" );
		if( toggleOrigin )
		{
			// The template is hidden so only its clones appear; CreateButton reactivates each
			// clone.
			NGUITools.SetActive( toggleOrigin.gameObject, false );
		}

		// スクロール用オブジェクトを取得
		Transform scrollTransform = findObject<Transform>( "FilterScroll" );
		if( scrollTransform )
		{
			scrollObj = scrollTransform.gameObject;
			// The grid is taken from the scroll object's children, so later code depends on
			// "FilterScroll" already being a child when this runs.
			uiScrollGrid = scrollObj.GetComponentInChildren<UIGrid>();
		}

	}

	protected override void startControll()
	{
        // Sets the popup title to "絞り込み" ("narrow down") through the fixed child path
        // popup_window/Label_title.
        var titleLabel = base.gameObject.transform.FindChild("popup_window/Label_title").gameObject;
        if (titleLabel != null)
        {
            titleLabel.GetComponent<UILabel>().text = "絞り込み";
        }
	}

	// ----- original functions -----
	public void OpenDialog(GameObject receiver, bool[] filterflags)
	{
		// 受け取り先を保存しておく
		receiverObject = receiver;

		// Dialogを開く
		NGUITools.SetActive( this.gameObject, true );

		// The flags are applied only when there are at least as many flags as toggles. Extra flags
		// are ignored. With fewer flags, every toggle keeps its current value.
		if( filterToggles.Count <= filterflags.Length )
		{
			for( int i = 0; i < filterToggles.Count; i++ )
			{
				filterToggles[ i ].value = filterflags[ i ];
			}
		}
	}

	public void CloseDialog()
	{
		// Dialogを閉じる
		NGUITools.SetActive( this.gameObject, false );
	}

	// 渡されたEnumに応じて、スクロールにトグルボタンを張り付けていく
	// ※スクロールが必要なトグルを作る必要もないだろうから、決め打ちで。
	public void CreateButton<T>() where T : System.IConvertible
	{
		// Non-enum types and a missing template make this return without creating anything.
		if (!typeof(T).IsEnum) 
		{
			return;
		}

		if( toggleOrigin == null )
		{
			return;
		}

		int i = 0;
		foreach (string name in Enum.GetNames(typeof(T))) 
		{
			// 複製とネーミングとペアレンティング
			GameObject buttonObj = UnityEngine.Object.Instantiate( toggleOrigin.gameObject ) as GameObject;
			NGUITools.SetActive( buttonObj, true );
			UIControllBase.SetParent( buttonObj, uiScrollGrid.gameObject );
			// The two-digit prefix keeps object names in creation order, for example i = 3 and the
			// name "Item" give "03 Item".
			string objName = String.Format( "{0:00} {1}", i, name );
			buttonObj.name = objName;

			//ラベルの書き換え
			foreach( UILabel label in buttonObj.GetComponentsInChildren<UILabel>( true ) )
			{
				// Every label under the clone, inactive ones included, gets the same text.
				label.text = FilterButtonText[ i ];
			}

			UtilityGame.AddDefaultSE(buttonObj);

			// 保存しておく
			filterButtonNames.Add( objName );
			filterToggles.Add( buttonObj.GetComponent<UIToggle>() );

			i++;	// 番号だけはEnumにかかわらず別途振る
		}

		// トグルボタンを作った後はグリッドをリポジションかけてあげないと表示が乱れる
		refreshUIPanelStatic();
	}

	public static PresentFilterDialog CreateFilterDialog(UnityEngine.Object prefabDialog, UnityEngine.Object prefabScroll)
	{
		PresentFilterDialog ret = null;

		if( prefabDialog && prefabScroll )
		{
			UnityEngine.GameObject goDialog = UnityEngine.Object.Instantiate( prefabDialog ) as UnityEngine.GameObject;
			UnityEngine.GameObject goScroll = UnityEngine.Object.Instantiate( prefabScroll ) as UnityEngine.GameObject;
			// The scroll is named and parented before AddComponent, so the lookup of
			// "FilterScroll" in awakeControll can find it.
			goScroll.name = "FilterScroll";
			UIControllBase.SetParent( goScroll, goDialog );
			ret = goDialog.AddComponent<PresentFilterDialog>();

			// Returns null when either prefab is missing; otherwise the buttons come from the
			// PresentBox.FilterFlag enum.
			ret.CreateButton<PresentBox.FilterFlag>();

		}
		return ret;
	}
}
