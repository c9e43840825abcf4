/*
 * Controls a dialog whose prefab CreateDialog instantiates, parents and attaches this component
 * to, returning null when no prefab is given. awakeControll caches the dialog and scroll panels,
 * gives the scroll panel a higher depth so it draws over the dialog, and routes the button named
 * Button to CloseDialog. RepositionCoroutine asks the scroll grid to reposition and waits on a
 * flag set by the grid's onReposition callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SkillDialog : UIControllBase
{
	//object.
	UIPanel uiPanel = null;
	UIButton closeBtn = null;

	GameObject scrollObj = null;
	UIPanel uiScrollPanel = null;
	UIGrid uiScrollGrid = null;

	bool gridRepositionFinish = false;

	/// <summary>
	/// dialogパネルのオンオフ.
	/// </summary>
	private void UIPanelStatic(bool value){
	}
	
	/// <summary>
	/// reposition.
	/// </summary>
	private void UIReposition()
	{
		// With no sorting the grid lays out its children in their hierarchy order.
		uiScrollGrid.sorting = UIGrid.Sorting.None;

		//リポジショニングが終わったかチェックする.
		gridRepositionFinish = false;
		// The flag is cleared and the callback attached before repositionNow is set, so an earlier
		// finished pass cannot end the wait at once.
		uiScrollGrid.onReposition = OnRepositionGrid;

		uiScrollGrid.repositionNow = true;
	}

	void OnRepositionGrid()
	{		
		gridRepositionFinish = true;
	}

	/// <summary>
	/// リポジション
	/// </summary>
	private void refreshUIPanelStatic(){
		StartCoroutine(RepositionCoroutine());
	}
	
	/// <summary>
	/// Reposition コルーチン
	/// </summary>
	private IEnumerator RepositionCoroutine()
	{
		//まず隠す.
		UIPanelStatic(false);
		yield return 0;

		//UIのリポジションを行う.
		UIReposition();
		yield return 0;

		//リポジションが終わるまで待つ.
		while(!gridRepositionFinish){
			// Checks once per frame until OnRepositionGrid has run.
			yield return 0;
		}

		//表示する.
		yield return 0;
		UIPanelStatic(true);
		yield break;
	}

	protected override void awakeControll ()
	{
		uiPanel = GetComponent<UIPanel>();
		uiPanel.depth = 100;
		
		closeBtn = getWidgetContainer<UIButton>("Button");
		if(closeBtn){						
			LPDNGUI.AddEventTrigger(closeBtn.gameObject, this, "CloseDialog", "onClick");
		}

		//loadScroll.
		Transform obj = findObject<Transform>("win_scroll");
		if(obj) {
			scrollObj = obj.gameObject;
			
			uiScrollPanel = scrollObj.GetComponentInChildren<UIPanel>();
			uiScrollGrid = scrollObj.GetComponentInChildren<UIGrid>();

			uiScrollPanel.depth = 101;

			if(uiScrollGrid != null){
				Transform grid = uiScrollGrid.transform.GetChild(0);
			}
		}		
	}

	/// <summary>
	/// ダイアログを表示.
	/// </summary>
	public void OpenDialog()
	{
		NGUITools.SetActive(gameObject, true);
	}

	/// <summary>
	/// ダイアログを隠す.
	/// </summary>
	public void CloseDialog()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public static SkillDialog CreateDialog(Transform parent, UnityEngine.Object prefabDialog){
		SkillDialog Dialog = null;
		if (prefabDialog) {
			var obj = UnityEngine.Object.Instantiate(prefabDialog) as GameObject;
			obj.name = "SkillDialog";
			UIControllBase.SetParent(obj, parent);	
			Dialog = obj.AddComponent<SkillDialog>();
		}	
		return Dialog;
	}
}
