/*
 * Wraps one entry of a gacha result (a point total, or an equip, material, pilot, Telmerio, item
 * or inventory result) behind one set of properties, so list code can show any kind the same way.
 * Each constructor sets the type, stores its result in the matching field and looks up a display
 * name and, for most kinds, a rarity in master data; a failed lookup logs an error and leaves the
 * name "???". The getters then switch on the stored type to read the field that constructor
 * filled, and return 0, false or -1 for types that do not carry the value.
 */
using UnityEngine;

public class LotteryResultData
{
	public enum ResultItemRarity
	{
		/// <summary>
		/// Numbering starts at 1 so a raw rarity number from master data cast to this enum maps 1
		/// to N, 2 to R, 3 to SR and 4 to UR. A _Rarity that no constructor sets stays at 0, which
		/// has no named member.
		/// </summary>
		N = 1,
		R,
		SR,
		UR,
	}

	public enum ResultItemType
	{
		Point,
		Gold,
		Ex,
		Equip,
		Material,
		Pilot,
		Telmerio,
		Item,
		Inventory,
	}

	private string _Name;
	private ResultItemType _Type;
    private ResultItemRarity _Rarity;
	private GachaMainResult.PointResult _Point;
	private GachaMainResult.InventoryResult _Inventory;
	private GachaMainResult.EquipResult _Equip;
	private GachaMainResult.MaterialResult _Material;
	private GachaMainResult.PilotResult _Pilot;
	private GachaMainResult.TelmerioResult _Telmerio;
	private GachaMainResult.ItemResult _Item;

	/// <summary>
	/// One PointResult serves three types, and Count later picks rarePoint for Point, paidPoint for
	/// Gold and exPoint for Ex. Any other type passed here gets no name, so ItemName falls back to
	/// "???", and the rarity stays 0.
	/// </summary>
	public LotteryResultData(ResultItemType type, GachaMainResult.PointResult point)
	{
		_Type = type;
		_Point = point;
		if(_Type == ResultItemType.Point)
			_Name = Messages.get(LocationEntityBase<Lobby>.getInstance().transform,"GachaResultGet.PointText").Trim();
		else if(_Type == ResultItemType.Gold)
			_Name = Messages.get(LocationEntityBase<Lobby>.getInstance().transform,"GachaResultGet.GoldText").Trim();
		else if(_Type == ResultItemType.Ex)
			_Name = Messages.get(LocationEntityBase<Lobby>.getInstance().transform,"GachaResultGet.ExPointText").Trim();
	}
	public LotteryResultData(GachaMainResult.InventoryResult result)
	{
		_Type = ResultItemType.Inventory;
		_Inventory = result;

		// Inventory results are looked up in the MstMonster table, the same table the Telmerio
		// constructor uses, keyed by the id as a string.
		MstMonster item = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(result.mstId.ToString());

		if (item == null)
		{
			Debug.LogError("Not Find EquipData!! Index:" + _Inventory.mstId);
			_Name = "???";
			return;
		}

		_Name = item.name;
		// The cast does not check range; a rare value outside 1 to 4 is kept as an unnamed enum
		// value.
		_Rarity = (ResultItemRarity)item.rare;
	}

	public LotteryResultData(GachaMainResult.EquipResult equip )
	{
		_Type = ResultItemType.Equip;
		_Equip = equip;
        WeaponStatus status = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_Equip.mstId.ToString());

		if (status == null)
		{
			Debug.LogError("Not Find EquipData!! Index:"+_Equip.mstId);
			_Name = "???" ;
			return;
		}

        _Name = status.Name;
        _Rarity = (ResultItemRarity)status.Rare;
	}

	public LotteryResultData( GachaMainResult.MaterialResult material )
	{
		_Type = ResultItemType.Material;
		_Material = material;
        
		MstEvolutionMaterial status = ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(_Material.mstId.ToString());

		if (status == null)
		{
			Debug.LogError("Not Find MaterialData!! Index:" + _Material.mstId);
			_Name = "???" ;
			return;
		}

		// Materials never get a rarity, so Reality reports 0 for them.
		_Name = status.name;
	}

	public LotteryResultData(GachaMainResult.PilotResult pilot)
	{
		_Type = ResultItemType.Pilot;
		_Pilot = pilot;
		MstSubPilot status = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(_Pilot.mstId.ToString());
		if (status == null)
		{
			Debug.LogError("Not Find PilotData!! Index:" + _Pilot.mstId);
			_Name = "???";
			return;
		}

		// Pilot rarity is fixed at SR whatever the master data says, and is set only after a
		// successful lookup, so a missing pilot keeps 0.
		_Rarity = ResultItemRarity.SR;
		_Name = status.name;
	}

	public LotteryResultData( GachaMainResult.TelmerioResult telmerio)
	{
		_Type = ResultItemType.Telmerio;
		_Telmerio = telmerio;
		MstMonster status = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(telmerio.mstId.ToString());

		if (status == null)
		{
			Debug.LogError("Not Find TelmerioData!! Index:"+_Telmerio.mstId);
			_Name = "???" ;
			return;
		}

		_Name = status.name;
		_Rarity = (ResultItemRarity)status.rare;

	}

	public LotteryResultData( GachaMainResult.ItemResult item )
	{
		_Type = ResultItemType.Item;
		_Item = item;
		MstItem status = ILoadJsonUserDefault<MstItem>.GetInstance().Get(_Item.mstId.ToString());

		// The rarity is set before the null check, so an item whose lookup fails still reports R.
		_Rarity = ResultItemRarity.R;

		if (status == null)
		{
			Debug.LogError("Not Find PilotData!! Index:" + _Item.mstId);
			_Name = "???";
			return;
		}

		_Name = status.name;
	}


	public ResultItemType Type { get { return _Type; } }

    /// <summary>
    /// Returns the master id of the result the type selects. Ex returns the fixed 800, and Point
    /// and Gold fall through to -1.
    /// </summary>
    public int MstId
    {
        get
        {
            switch (_Type)
            {
                case ResultItemType.Equip: return _Equip.mstId;
                case ResultItemType.Pilot: return _Pilot.mstId;
                case ResultItemType.Telmerio: return _Telmerio.mstId;
                case ResultItemType.Item: return _Item.mstId;
                case ResultItemType.Material: return _Material.mstId;
                case ResultItemType.Ex: return 800;
                case ResultItemType.Inventory: return _Inventory.mstId;
            }
            return -1;
        }
    }

	/// <summary>
	/// Also covers a null or empty name, for example from the point constructor called with a type
	/// other than Point, Gold or Ex.
	/// </summary>
	public string ItemName { get { if(StringExtension.IsNullOrEmpty(_Name))	return "???"; return _Name; } }
	/// <summary>
	/// Only Equip, Pilot and Telmerio carry the new, merged and sold flags. Every other type reports
	/// false here and in the flag properties below.
	/// </summary>
	public bool IsNew
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.isNew;
				case ResultItemType.Pilot:
					return _Pilot.isNew;
				case ResultItemType.Telmerio:
					return _Telmerio.isNew;
			}

			return false;
		}
	}

	public bool IsSynthesis
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.isSynthesis;
				case ResultItemType.Pilot:
					return _Pilot.isSynthesis;
				case ResultItemType.Telmerio:
					return _Telmerio.isSynthesis;
			}

			return false;
		}
	}

	public bool IsSale
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.isSale;
				case ResultItemType.Pilot:
					return _Pilot.isSale;
				case ResultItemType.Telmerio:
					return _Telmerio.isSale;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Before and after Ex levels exist only for Equip, Pilot and Telmerio. LotteryResultItem
	/// passes them into the combine status text.
	/// </summary>
	public int BeforeExLv
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.beforeExLv;
				case ResultItemType.Pilot:
					return _Pilot.beforeExLv;
				case ResultItemType.Telmerio:
					return _Telmerio.beforeExLv;
			}
			
			return 0;
		}
	}

	public int AfterExLv
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.afterExLv;
				case ResultItemType.Pilot:
					return _Pilot.afterExLv;
				case ResultItemType.Telmerio:
					return _Telmerio.afterExLv;
			}
			
			return 0;
		}
	}

	/// <summary>
	/// The saleRarePoint of a sold result, passed to the sale status text; 0 for the other types.
	/// </summary>
	public int Price
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.saleRarePoint;
				case ResultItemType.Pilot:
					return _Pilot.saleRarePoint;
				case ResultItemType.Telmerio:
					return _Telmerio.saleRarePoint;
			}
			
			return 0;
		}
	}

	/// <summary>
	/// For Point, Gold and Ex the count is the amount in the shared PointResult, picked by type;
	/// for every other type it is the result's num. For example, a Gold entry whose paidPoint is 50
	/// reports 50.
	/// </summary>
	public int Count
	{
		get
		{
			switch (_Type)
			{
				case ResultItemType.Equip:
					return _Equip.num;
				case ResultItemType.Pilot:
					return _Pilot.num;
				case ResultItemType.Telmerio:
					return _Telmerio.num;
				case ResultItemType.Item:
					return _Item.num;
				case ResultItemType.Material:
					return _Material.num;
				case ResultItemType.Point:
					return _Point.rarePoint;
				case ResultItemType.Gold:
					return _Point.paidPoint;
				case ResultItemType.Ex:
					return _Point.exPoint;
				case ResultItemType.Inventory:
					return _Inventory.num;
			}
			
			return 0;
		}
	}


	/// <summary>
	/// Exposes the stored rarity, which is 0 when no constructor branch set it.
	/// </summary>
	public ResultItemRarity Reality { get { return _Rarity; } }
}
