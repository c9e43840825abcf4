/*
 * Drives the popup that lists what a gacha draw gave. awakeControll caches the animator, list view
 * and labels, registers itself with a GachaResult found in the scene and sets the title.
 * SetResultData hands the results to the list and shows the point and Ex totals in their own
 * labels, hiding each label's parent when that entry is missing. OnEnable refreshes the list only
 * once data is set, and the two animation methods switch visibility and animator flags together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャ演出　取得アイテムリスト
/// </summary>
public class LotteryResultDetail : UIControllBase
{
	private Animator _Animator;
	private LotteryResultListView _ListView;
	private GachaResult _GachaResult;

	private UILabel _TiteleLabel;

	private UILabel _MetalNum;
	private UILabel _ExMetailNum;

	protected override void awakeControll()
	{
		_Animator = gameObject.GetComponentInChildren<Animator>();

		if (_Animator)
		{
			_Animator.SetBool("STOP", true);
		}

		_GachaResult = GameObject.FindObjectOfType<GachaResult>();

		if (_GachaResult)
		{
			_GachaResult.SetGachaResultDetail(this);
		}

		_ListView = gameObject.FindGameObject("popup_window/scroll_view").GetComponentSafe<LotteryResultListView> ();
		_TiteleLabel = gameObject.FindComponent<UILabel>("popup_window/Label_title");
		_MetalNum = gameObject.FindComponent<UILabel>("popup_window/metal/Label_metal");
		_ExMetailNum = gameObject.FindComponent<UILabel>("popup_window/ex/Label_ex");
		// The list's row template is the item_00 object found under the list view.
		_ListView.Initialize(_ListView.FindDeepest("item_00" , 10, true));
		_TiteleLabel.text = Messages.get(LocationEntityBase<Lobby>.getInstance().transform,"LotteryResultDetail.Title");
	}

	void OnEnable()
	{
		// Both checks skip the refresh until the list view is cached and SetResultData has
		// supplied data.
		if(this._ListView == null)
		{
			return;
		}
		if(this._ListView.ResultDatas == null)
		{
			return;
		}
		_ListView.UpdateItems(this, null);
	}

	public void SetResultData(List<LotteryResultData> data)
	{
		_ListView.ResultDatas = data;

		// Only the first Point entry and the first Ex entry are shown; later duplicates are
		// ignored, and Gold has no label here.
		var coin = data.FirstOrDefault((d) => { return d.Type == LotteryResultData.ResultItemType.Point; });
		var ex = data.FirstOrDefault((d) => { return d.Type == LotteryResultData.ResultItemType.Ex; });
		
		if (coin != null)
		{
			_MetalNum.GetParent().SetActive(true);
			_MetalNum.text = coin.Count.ToString();
		}
		else
		{
			_MetalNum.GetParent().SetActive(false);
		}

		if (ex != null)
		{
			_ExMetailNum.GetParent().SetActive(true);
			_ExMetailNum.text = ex.Count.ToString();
		}
		else
		{
			_ExMetailNum.GetParent().SetActive(false);
		}
	}

	public void SetView(bool flag)
	{
		Debug.Log("SetView : " + flag.ToString());
		NGUITools.SetActive(gameObject, flag);
	}

	public void AninStart_IN()
	{
		Debug.Log("AninStart_IN");
		_Animator.Play("IN");
		SetView(true);		
		_Animator.SetBool("IN", true);
		_Animator.SetBool("OUT", false);
	}

	internal void AninStart_OUT()
	{
		Debug.Log("AninStart_OUT");
		// Unlike AninStart_IN, the object is hidden before the animator flags change.
		SetView(false);
		_Animator.SetBool("IN", false);
		_Animator.SetBool("OUT", true);
	}
}
