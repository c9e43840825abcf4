/*
 * Fills one row of the result list from a LotteryResultData. Serialized references may be unset,
 * so EnsureUI looks each missing widget up by its child path before OnChangeData uses them.
 * OnChangeData picks the icon by type, shows a rarity sprite only for equipment, shows a count
 * only above 1 and writes a status line, while OnClearView blanks the icon, labels and new marker
 * when the row is cleared.
 */
using UnityEngine;
using System;

public class LotteryResultItem : ListViewItemBase<LotteryResultData>
{
	[SerializeField] private UISprite _Icon;
	[SerializeField] private UILabel _LabelName;
	[SerializeField] private UILabel _LabelStatus;
	[SerializeField] private UILabel _LabelCount;
	[SerializeField] private GameObject _NewImage;
	[SerializeField] private UISprite _Rarity;

	private void EnsureUI()
	{
		if (_Icon == null)
		{
            GameObject icon = gameObject.FindGameObject("icon");
            // Searches the children of "icon", not the object itself, for a sprite also named
            // "icon"; if none matches, _Icon stays null.
            foreach (UISprite sprite in icon.GetComponentsInChildrenWithoutSelf<UISprite>(true))
            {
                if (sprite.name == "icon")
                {
                    _Icon = sprite;
                    break;
                }
            }
		}
		if (_LabelName == null)
		{
			_LabelName = gameObject.FindComponent<UILabel>("name/Label_name");
		}
		if (_LabelStatus == null)
		{
			_LabelStatus = gameObject.FindComponent<UILabel>("name/Label_status");
		}
		if(_NewImage == null)
		{
			_NewImage = gameObject.FindGameObject("new");
		}
		if(_LabelCount == null)
		{
			_LabelCount = gameObject.FindComponent<UILabel>("Label_num");
		}
		if(_Rarity == null)
		{
			_Rarity = gameObject.FindComponent<UISprite>("rarity");
		}
	}

	protected override void OnChangeData(LotteryResultData data)
	{
		EnsureUI ();

		// Hidden first so a row reused for a non-equip entry does not keep a rarity shown for an
		// earlier equip entry.
		_Rarity.SetActive(false);

		// Inventory entries get no icon here, so the sprite keeps whatever it showed until
		// OnClearView resets it.
		switch (data.Type) {
		case LotteryResultData.ResultItemType.Equip:
			UtilityUI.SetPartsIcon (_Icon, data.MstId);
			UtilityUI.SetRarity(_Rarity, (int)data.Reality);
			_Rarity.SetActive(true);
			break;
		case LotteryResultData.ResultItemType.Material:
			UtilityUI.SetEvolutionMaterialIcon (_Icon, data.MstId.ToString ());
			break;
		case LotteryResultData.ResultItemType.Pilot:
			UtilityUI.SetMstPilotIcon (_Icon, data.MstId.ToString (),0);
			break;
		case LotteryResultData.ResultItemType.Telmerio:
			UtilityUI.SetMstMonsterIcon (_Icon, data.MstId.ToString ());
			break;
		case LotteryResultData.ResultItemType.Item:
			UtilityUI.SetItemIcon (_Icon,data.MstId.ToString ());
			break;
		}
		UtilityUI.RemoveButtonInChildren(gameObject);
		_NewImage.SetActive (data.IsNew);
		_LabelName.text = data.ItemName;

		// A count of 0 or 1 hides the label; a count of 3 shows "×3".
		if(data.Count <=1)
		{
			_LabelCount.SetActive(false);
		}
		else
		{
			_LabelCount.SetActive(true);
			_LabelCount.text = "×"+ data.Count;
		}

		// The status checks run as synthesis, sale, new, each one overwriting the last, so new
		// wins over sale and sale over combine. If none applies, the label keeps its earlier text.
		// The key template takes the type as its argument.
		if(data.IsSynthesis)
		{
			_LabelStatus.text = GetCombineItemText(StringExtension.Replacement("GachaResultGet.Combine{0}Text",data.Type),data);
		}

		if(data.IsSale)
			_LabelStatus.text = GetSaleItemText(StringExtension.Replacement("GachaResultGet.Sale{0}Text",data.Type),data);
		
		if(data.IsNew)
			_LabelStatus.text = Messages.get(LocationEntityBase<Lobby>.getInstance().transform,"GachaResultGet.NewText").Trim();
	}

	protected override void OnClearView()
	{
		_Icon.atlas = null;
		_Icon.spriteName = null;
		_LabelName.text = string.Empty;
		_LabelStatus.text = string.Empty;
		_NewImage.SetActive(false);
	}

	public string GetCombineItemText(string keyword,LotteryResultData data)
	{
		// The before and after Ex levels are passed as message arguments, in that order.
		return Messages.get(LocationEntityBase<Lobby>.getInstance().transform,keyword,data.BeforeExLv,data.AfterExLv).Trim();
	}

	public string GetSaleItemText(string keyword,LotteryResultData data)
	{
		return Messages.get(LocationEntityBase<Lobby>.getInstance().transform,keyword, data.Price).Trim();
	}
}
