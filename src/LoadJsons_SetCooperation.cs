/*
 * Sends a request that links one inventory item to another in slot 1 or 2, and keeps a static map
 * from parent id to its linked children that every instance shares. After a load with no error,
 * OnLoad writes the link into that map. It then calls onFinish with the three requested values
 * whether or not an error occurred. The static helpers read the map both ways: from a parent to
 * the child in a slot, and from a child back to its parent and slot.
 */
using System.Collections.Generic;

public class LoadJsons_SetCooperation : ILoadJsonUserNlib<JsonData_SetCooperation, JsonData_SetCooperation>
{
	/// <summary>
	/// 通信終了時のコールバック
	/// </summary>
	public System.Action<int, int, int> onFinish = null;

	/// <summary>
	/// 通信エラー時のコールバック
	/// </summary>
	public System.Action onError = null;

	/// <summary>
	/// ユーザー装備品データID
	/// </summary>
	public int org_inventory_id;

	/// <summary>
	/// 連携スロット番号
	/// </summary>
	public int order;

	/// <summary>
	/// 連携先のユーザー装備品データID
	/// </summary>
	public int cooperation_id;

	/// <summary>
	/// Child ids for slot 1 and slot 2 of one parent; an unset slot stays 0.
	/// </summary>
	private class CooperationInventory
	{
		public int CooperationId_1;
		public int CooperationId_2;
	}
	
	/// <summary>
	/// Keyed by parent inventory id and static, so links stay across requests and instances until
	/// the process ends.
	/// </summary>
	private static Dictionary<int, CooperationInventory> DictionaryCooperationInventory = new Dictionary<int, CooperationInventory>();
	
	/// <summary>
	/// 装備品取得
	/// </summary>
	/// <returns>データがあるかどうか</returns>
	static public bool IsHaveCooperationInventoryData(int id)
	{
		return DictionaryCooperationInventory != null && DictionaryCooperationInventory.ContainsKey(id);
	}
	
	/// <summary>
	/// 親装備品取得
	/// </summary>
	/// <returns>データがあるかどうか</returns>
	static public bool IsCooperationInventory(int child_id )
	{
		if( DictionaryCooperationInventory != null )
		{
			foreach( var value in DictionaryCooperationInventory.Values )
			{
				// Checks every parent's slots, so a child_id of 0 matches any parent that has an
				// empty slot.
				if( child_id == value.CooperationId_1 ) return true;
				if( child_id == value.CooperationId_2 ) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 装備品取得
	/// </summary>
	/// <returns>連携先の装備品ID。データがなければ-1</returns>
	static public int GetCooperationInventoryData(int id, int slotno)
	{
		if( IsHaveCooperationInventoryData(id) )
		{
			// Only slots 1 and 2 exist; any other slot number logs an error and falls through to
			// -1.
			switch( slotno )
			{
			case 1:
				return DictionaryCooperationInventory[id].CooperationId_1;
			case 2:
				return DictionaryCooperationInventory[id].CooperationId_2;
			default:
				Debug.LogError("nothing slotno={0}", slotno);
				break;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 親装備品取得
	/// </summary>
	/// <returns>親の装備品ID。なければ0</returns>
	static public int GetCooperationParent(int child_id, out int slotno)
	{
		// slotno is 0 and the result is 0 when no parent holds child_id; otherwise the first match
		// in dictionary enumeration order wins.
		slotno = 0;
		if( DictionaryCooperationInventory != null )
		{
			foreach( var pair in DictionaryCooperationInventory )
			{
				if( pair.Value.CooperationId_1 == child_id )
				{
					slotno = 1;
					return pair.Key;
				}
				else if( pair.Value.CooperationId_2 == child_id )
				{
					slotno = 2;
					return pair.Key;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 装備品設定
	/// </summary>
	static public void SetCooperationInventoryData(int id, int slotno, int child_id)
	{
		// Creates the entry first so the slot write has a target; a slotno other than 1 or 2 still
		// leaves a new entry with both slots at 0.
		if(!DictionaryCooperationInventory.ContainsKey(id))
		{
			DictionaryCooperationInventory.Add(id, new CooperationInventory());
		}
		switch( slotno )
		{
		case 1:
			DictionaryCooperationInventory[id].CooperationId_1 = child_id;
			break;
		case 2:
			DictionaryCooperationInventory[id].CooperationId_2 = child_id;
			break;
		}
	}


	/// <summary>
	/// jsonファイル名決定用
	/// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SetCooperation.ToString();
	}

	/// <summary>
	/// サーバへ送信するPostデータ
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("org_inventory_id" , this.org_inventory_id);
		param.Add("order" , this.order);
		param.Add("cooperation_id" , this.cooperation_id);
		return param;
	}

	/// <summary>
	/// データ通信エラー
	/// </summary>
	public override void OnError(object message)
	{
		if (onError != null)
			onError();

		base.OnError(message);
	}

	/// <summary>
	/// 通信終了時に呼ばれる
	/// </summary>
	public override void OnLoad()
	{
		// The local map changes only on success, so it follows the server only for requests that
		// completed without error.
		if(error == null)
		{
			SetCooperationInventoryData(this.org_inventory_id,this.order,this.cooperation_id);
		}
		
		if (onFinish != null)
		{
			this.onFinish(this.org_inventory_id,this.order,this.cooperation_id);
		}
		base.OnLoad();
	}
}
