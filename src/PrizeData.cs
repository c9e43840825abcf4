using UnityEngine;

/// <summary>
/// One prize: its category, item id and count. Presents, shop products and login bonus stamps
/// derive from it. The master row, icon and name all follow from the category.
/// </summary>
[System.Serializable]
public class PrizeData : ISetting
{
	/// <summary>
	/// The category numbers the server sends (the same ids as MstPresentCategory). Point and money
	/// categories carry no item id of their own; pointItemId gives the fixed MstItem for them.
	/// </summary>
	public enum prize_type
	{
		CATEGORY_INVENTORY = 0,				// ゾイド
		CATEGORY_FREEPOINT = 1,				// フリーポイント
		CATEGORY_PAIDPOINT = 2,				// 有償ポイント
		CATEGORY_MONEY = 3,					// マネー
		CATEGORY_ITEM = 4,					// アイテム
		CATEGORY_FRIENDPOINT = 5,			// フレンドポイント
		CATEGORY_EQUIPMENT = 6,				// 部品
		CATEGORY_EVOLUTION_MATERIAL = 7,	// 進化素材
		CATEGORY_SPIRIT = 8,				// 魂
		CATEGORY_HUGE_ZOID = 9,				// 大型ゾイド
		CATEGORY_SUBPILOT = 10,				// 副官
		CATEGORY_TITLE = 11,				// 称号
		CATEGORY_SKIN = 12,					// 衣装
		CATEGORY_STAMP = 13,				// スタンプ
	}

	public int category { get; set; }
	public int itemId { get; set; }
	public int count { get; set; }

	/// <summary>
	/// The MstItem id that stands for a point or money category: the jewel "900" for both point
	/// kinds, money "901", friend points "902" and spirit "903". Other categories give itemId.
	/// </summary>
	public string pointItemId
	{
		get
		{
			switch ((prize_type)category)
			{
			case prize_type.CATEGORY_FREEPOINT:
			case prize_type.CATEGORY_PAIDPOINT:
				return "900";
			case prize_type.CATEGORY_MONEY:
				return "901";
			case prize_type.CATEGORY_FRIENDPOINT:
				return "902";
			case prize_type.CATEGORY_SPIRIT:
				return "903";
			}
			return itemId.ToString();
		}
	}

	/// <summary>
	/// The master row of this prize, picked from the table its category names. T must be the type
	/// that table holds, or the result is null; an unknown id also gives null.
	/// </summary>
	public T getMstItem<T>() where T : class
	{
		string id = pointItemId;
		switch ((prize_type)category)
		{
		case prize_type.CATEGORY_INVENTORY:
		case prize_type.CATEGORY_HUGE_ZOID:
			return ILoadJsonUserDefault<MstMonster>.GetInstance().Get(id) as T;
		case prize_type.CATEGORY_SUBPILOT:
			return ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(id) as T;
		case prize_type.CATEGORY_EQUIPMENT:
			return ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(id) as T;
		case prize_type.CATEGORY_EVOLUTION_MATERIAL:
			return ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(id) as T;
		case prize_type.CATEGORY_TITLE:
			return ILoadJsonUserDefault<MstTitle>.GetInstance().Get(id) as T;
		case prize_type.CATEGORY_SKIN:
			return ILoadJsonUserDefault<MstSkin>.GetInstance().Get(id) as T;
		case prize_type.CATEGORY_STAMP:
			return ILoadJsonUserDefault<MstStamp>.GetInstance().Get(id) as T;
		default:
			return ILoadJsonUserDefault<MstItem>.GetInstance().Get(id) as T;
		}
	}

	/// <summary>
	/// The name of the prize as its master row gives it.
	/// </summary>
	public string getPrizeName()
	{
		switch ((prize_type)category)
		{
		case prize_type.CATEGORY_INVENTORY:
		case prize_type.CATEGORY_HUGE_ZOID:
			return getMstItem<MstMonster>().name;
		case prize_type.CATEGORY_SUBPILOT:
			return getMstItem<MstSubPilot>().name;
		case prize_type.CATEGORY_EQUIPMENT:
			return getMstItem<WeaponStatus>().Name;
		case prize_type.CATEGORY_EVOLUTION_MATERIAL:
			return getMstItem<MstEvolutionMaterial>().name;
		case prize_type.CATEGORY_TITLE:
			return getMstItem<MstTitle>().name;
		case prize_type.CATEGORY_SKIN:
			return getMstItem<MstSkin>().name;
		case prize_type.CATEGORY_STAMP:
			return getMstItem<MstStamp>().name;
		default:
			return getMstItem<MstItem>().name;
		}
	}

	/// <summary>
	/// Name and count through a format with {0} for the name and {1} for the count. Points and
	/// money use pointFormat, everything else itemFormat.
	/// </summary>
	public string getPrizeNameFormat(string itemFormat, string pointFormat)
	{
		switch ((prize_type)category)
		{
		case prize_type.CATEGORY_FREEPOINT:
		case prize_type.CATEGORY_PAIDPOINT:
		case prize_type.CATEGORY_MONEY:
		case prize_type.CATEGORY_FRIENDPOINT:
		case prize_type.CATEGORY_SPIRIT:
			return string.Format(pointFormat, getPrizeName(), count);
		}
		return string.Format(itemFormat, getPrizeName(), count);
	}

	/// <summary>
	/// The label under a login bonus stamp, such as "name ×3".
	/// </summary>
	public string getLoginBonusPrizeName()
	{
		return getPrizeNameFormat("{0} ×{1}", "{0} ×{1}");
	}

	/// <summary>
	/// Builds an item icon under parent and shows this prize on it. Returns the icon.
	/// </summary>
	public GameObject FactoryThumbnailAndFrame(GameObject parent)
	{
		GameObject icon = FactoryPrefab.Initialize(MonsterManager.getObject(MonsterManager.ui_parts.UI_parts_item_icon), parent);
		SetSpriteIcon(icon);
		return icon;
	}

	/// <summary>
	/// Puts this prize's icon on the child sprite named "icon", or on the object's own sprite when
	/// there is no such child.
	/// </summary>
	public void SetSpriteIcon(GameObject icon)
	{
		UISprite iconS = icon.GetComponentFromTarget<UISprite>("icon");
		if (iconS == null)
		{
			iconS = icon.GetComponentSafe<UISprite>();
		}

		switch ((prize_type)category)
		{
		case prize_type.CATEGORY_INVENTORY:
		case prize_type.CATEGORY_HUGE_ZOID:
			{
				MstMonster m = getMstItem<MstMonster>();
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas(int.Parse(m.index)));
				iconS.spriteName = m.icon_name;
			}
			break;
		case prize_type.CATEGORY_SUBPILOT:
			UtilityUI.SetMstPilotIcon(iconS, getMstItem<MstSubPilot>(), 0);
			break;
		case prize_type.CATEGORY_EQUIPMENT:
			UtilityUI.SetPartsIcon(iconS, getMstItem<WeaponStatus>());
			break;
		case prize_type.CATEGORY_TITLE:
			{
				MstTitle m = getMstItem<MstTitle>();
				iconS.atlas = IconResManager.Instance.GetIconAtlas(m.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
				iconS.spriteName = m.img;
			}
			break;
		case prize_type.CATEGORY_SKIN:
			{
				MstSkin m = getMstItem<MstSkin>();
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas());
				iconS.spriteName = m.model_id;
			}
			break;
		case prize_type.CATEGORY_STAMP:
			{
				MstStamp m = getMstItem<MstStamp>();
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
		case prize_type.CATEGORY_EVOLUTION_MATERIAL:
			{
				MstEvolutionMaterial m = getMstItem<MstEvolutionMaterial>();
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
		default:
			{
				MstItem m = getMstItem<MstItem>();
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
		}
	}
}
