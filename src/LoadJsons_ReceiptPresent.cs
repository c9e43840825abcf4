/*
 * Claims one or several presents from the present box and then shows what was received. The ids
 * sent are those in present_ids joined by "*" when any are queued, and otherwise the single
 * present_id. Each value seen before parsing is added to get_present_ids. OnLoad matches those ids
 * against the loaded present box table, formats one line per present by category and shows the
 * lines in a dialog. The dialog's button closes it and calls onFinish, and when nothing matched,
 * onFinish runs at once.
 */
using System;
using System.Collections.Generic;
using LitJson;
using SmartLocalization;
using System.Linq;
using UnityEngine;

public class LoadJsons_ReceiptPresent : ILoadJsonUserNlib<JsonData_ReceiptPresent , JsonData_ReceiptPresent> {
	
	public int present_id;
	
	public enum DataStatus
	{
		/// <summary>
		/// Server data statuses for a missing present, a present already received, an expired
		/// present and a full card box.
		/// </summary>
		no_present = 140001,
		received_present = 140002,
		time_limit = 140003,
		overflow_cardbox = 140004,
	}
	
	public Action<LoadJsons_ReceiptPresent> onFinish;
	public Action<int> onDataStatus;

	/// <summary>
	/// When non-empty, this list takes precedence over present_id.
	/// </summary>
	public List<int> present_ids = new List<int>();

	/// <summary>
	/// Nothing here clears this list, so reusing a loader keeps the ids from earlier calls.
	/// </summary>
	public List<int> get_present_ids = new List<int>();

	[SerializeField]
	ReceiptPresent receiptPresent;

	public override string getMyApiName ()
	{
		return ApiTarget.Name.GetPresent.ToString();
	}
	
	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var param = new Dictionary<string, object>();

		if(0 < present_ids.Count)
		{
			Debug.Log (string.Join ("*",present_ids.Select (c=>c.ToString()).ToArray()));
			// Ids 3, 7 and 12 are sent as "3*7*12".
			param.Add("present_ids", string.Join ("*",present_ids.Select (c=>c.ToString()).ToArray()));
		}
		else
		{
			param.Add("present_id", present_id.ToString());
		}

		return param;
	}

	protected override void setParamExtensionParseBefore (ref JsonData val)
	{
		base.setParamExtensionParseBefore (ref val);

		try {
			// The cast works only for an int-valued JSON value. Any other value is logged and
			// skipped, so that present drops out of the summary.
			get_present_ids.Add ((int)val);
		} catch (Exception e) {
			Debug.LogError ("{0}",e);
		}
	}
	
	
	public override void OnDataStatus (int status)
	{
		if (onDataStatus != null)
		{
			onDataStatus(status);
		}
		base.OnDataStatus (status);
	}
	
	string getinformation()
	{
		// int.Parse throws if a present box index is not numeric.
		var list = ISettingGetter<JsonData_PresentBox , PresentBoxData>.GetAll()
			.Where(c=> get_present_ids.Contains (int.Parse (c.Value.index))).ToList();

		List<string>  aList  = new List<string> ();

		foreach (var item in list) {
			// Categories 0, 4, 6, 7 and 10 print the master name with the count. Categories 1, 2,
			// 3, 5 and 8 print the count and then the name of the item found by pointItemId.
			// Category 11 wraps the title in 称号「」, and 12 and 13 print only the name. Any other
			// category adds no line.
			switch (item.Value.category) { //categoryを直書きします。MstPresentCategoryさんのidと一緒。
			case 0:		// モンスター
				// A monster named X with count 2 gives "X x2", and an item with the same name and
				// count gives "X x2個".
				aList.Add (string.Format("{0} x{1}",ISettingGetter<JsonData , MstMonster>.table(item.Value.itemId.ToString()).name, item.Value.count));
				break;
			case 6:
				aList.Add (string.Format("{0} x{1}",ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(item.Value.itemId.ToString()).Name, item.Value.count));
				break;
			case 4:		// アイテム
				aList.Add (string.Format("{0} x{1}個",ILoadJsonUserDefault<MstItem>.GetInstance().Get(item.Value.itemId.ToString()).name,item.Value.count));
				break;
			case 7:		// 進化素材
				aList.Add (string.Format("{0} x{1}個",ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(item.Value.itemId.ToString()).name,item.Value.count));
				break;
			case 1:	// フリーポイント
				aList.Add (string.Format("{0}{1}",item.Value.count, ILoadJsonUserDefault<MstItem>.GetInstance().Get(item.Value.pointItemId).name));
				break;
			case 2:	// レアポイント
				aList.Add (string.Format("{0}{1}",item.Value.count, ILoadJsonUserDefault<MstItem>.GetInstance().Get(item.Value.pointItemId).name));
				break;
			case 3:	// 種火
				aList.Add (string.Format("{0}{1}",item.Value.count, ILoadJsonUserDefault<MstItem>.GetInstance().Get(item.Value.pointItemId).name));
				break;
			case 5:	// 経験値
				aList.Add (string.Format("{0}{1}",item.Value.count, ILoadJsonUserDefault<MstItem>.GetInstance().Get(item.Value.pointItemId).name));
				break;
			case 8:	// 拡張ポイント
				aList.Add (string.Format("{0}{1}",item.Value.count, ILoadJsonUserDefault<MstItem>.GetInstance().Get(item.Value.pointItemId).name));
				break;
			case 10:		// 剣士
				aList.Add (string.Format("{0} x{1}pt",ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(item.Value.itemId.ToString()).name,item.Value.count));
				break;
			case 11:		// 称号
				aList.Add (string.Format("称号「{0}」",ILoadJsonUserDefault<MstTitle>.GetInstance().Get(item.Value.itemId.ToString()).name));
				break;
			case 12:		// 衣装
				aList.Add (string.Format("{0}",ILoadJsonUserDefault<MstSkin>.GetInstance().Get(item.Value.itemId.ToString()).name));
				break;
			case 13:		// スタンプ
				aList.Add (string.Format("{0}",ILoadJsonUserDefault<MstStamp>.GetInstance().Get(item.Value.itemId.ToString()).name));
				break;
			}
		}
		return string.Join ("\n", aList.ToArray());
	}
	
	public override void OnLoad ()
	{
		string aString = getinformation();
		
		if (!string.IsNullOrEmpty(aString))
		{
			// The message must split on commas into at least three parts. Part 1 is a format
			// string that receives the summary, and part 2 labels the middle button. A comma
			// inside the text itself would shift the parts.
			var buttonStrings = Messages.@get(LocationEntityBase<Lobby_PresentBox>.getInstance().transform, "LoadJsons_ReceiptPresent.OnLoad").Split(',');
			buttonStrings[1] = string.Format (buttonStrings[1],aString);
			
			Dictionary<DialogController.selector, DialogController.Customize> selector =
				new Dictionary<DialogController.selector, DialogController.Customize>()
				{
					{DialogController.selector.middle , new DialogController.Customize{
							text = buttonStrings[2],
							action = delegate {
								// The dialog is hidden before onFinish runs.
								DialogController.setActive(false);
								if (onFinish != null)
								{
									onFinish(this);
								}
							}
						}}
				};
			DialogController.setActive(buttonStrings, selector);			
		
		}else
		if (onFinish != null)
		{
			onFinish(this);
		}
		// This runs right after the dialog opens, without waiting for the button.
		base.OnLoad ();
	}
}

/// <summary>
/// Every array starts empty rather than null when the object is constructed.
/// </summary>
[System.Serializable]
public class ReceiptPresent : ISetting{

	public Receipt_userData userData;
	public Receipt_presentIds[] presentIds = new Receipt_presentIds[0];
	public Receipt_item[] item = new Receipt_item[0];
	public Receipt_inventory[] inventory = new Receipt_inventory[0];
	public Receipt_equipment[] equipment = new Receipt_equipment[0];
	public Receipt_evolutionMaterial[] evolutionMaterial = new Receipt_evolutionMaterial[0];

}

[System.Serializable]
public class Receipt_presentIds {

	public int presentId;


}

[System.Serializable]
public class Receipt_item {

	public int itemId;
	public int category;
	public int num;

}

[System.Serializable]
public class Receipt_inventory {
	
	public int inventoryId;
	
}

[System.Serializable]
public class Receipt_equipment {

	public int equipId;
	
}

[System.Serializable]
public class Receipt_evolutionMaterial {
	
	public int evolutionMaterialId;
	public int num;
	
}

[System.Serializable]
public class Receipt_userData {

	public int freePoint;
	public int friendPoint;
	public int money;
	public int paidPoint;
	public int rarePoint;
	
}
