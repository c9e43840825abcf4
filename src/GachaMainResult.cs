using System;
using System.Collections.Generic;

/// <summary>
/// ガチャ実行結果. The points gained and the prizes drawn, one list per kind. otherParam carries
/// an item's extra result (for a time item, its seconds).
/// </summary>
[Serializable]
public class GachaMainResult : ISetting
{
	[Serializable]
	public class PointResult
	{
		public int rarePoint;
		public int paidPoint;
		public int exPoint;
	}

	[Serializable]
	public class InventoryResult
	{
		public int mstId;
		public int num;
	}

	/// <summary>
	/// The prize kinds below can be owned only once: a second one is merged (isSynthesis, raising
	/// the EX level from beforeExLv to afterExLv) or sold for saleRarePoint.
	/// </summary>
	[Serializable]
	public class EquipResult
	{
		public int mstId;
		public int num;
		public bool isNew;
		public bool isSynthesis;
		public bool isSale;
		public int beforeExLv;
		public int afterExLv;
		public int saleRarePoint;
	}

	[Serializable]
	public class PilotResult
	{
		public int mstId;
		public int num;
		public bool isNew;
		public bool isSynthesis;
		public bool isSale;
		public int beforeExLv;
		public int afterExLv;
		public int saleRarePoint;
	}

	[Serializable]
	public class TelmerioResult
	{
		public int mstId;
		public int num;
		public bool isNew;
		public bool isSynthesis;
		public bool isSale;
		public int beforeExLv;
		public int afterExLv;
		public int saleRarePoint;
	}

	[Serializable]
	public class MaterialResult
	{
		public int mstId;
		public int num;
	}

	[Serializable]
	public class ItemResult
	{
		public int mstId;
		public int num;
	}

	public PointResult pointResult;
	public List<InventoryResult> inventoryResult;
	public List<EquipResult> equipResult;
	public List<MaterialResult> materialResult;
	public List<TelmerioResult> largeInventoryResult;	// 大型ゾイド
	public List<ItemResult> itemResult;
	public List<PilotResult> pilotResult;
	public string otherParam;
}
