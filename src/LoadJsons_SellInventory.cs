/*
 * Sends a sell request for a batch of inventory ids and reports the outcome. setParamExtension
 * keeps the parsed SellInventoryResult, OnDataStatus records the status code, and OnLoad runs
 * onFinish and then reloads monster and owner-profile data only when that code is 0. Unlike the
 * equipment sale, every status goes straight to the base handler.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// SellInventoryのjsonロード
/// </summary>
public class LoadJsons_SellInventory : ILoadJsonUserNlib<JsonData_SellInventoryResult, SellInventoryResult>
{
	/// <summary>
	/// 通信終了時のコールバック
	/// </summary>
	public System.Action<SellInventoryResult> onFinish = null;

	/// <summary>
	/// 通信エラー時のコールバック
	/// </summary>
	public System.Action onError = null;

	/// <summary>
	/// 結果データ
	/// </summary>
	private SellInventoryResult _result = null;
	
	/// <summary>
	/// ステータスID
	/// </summary>
	public int data_status = 0;

	/// <summary>
	/// Ids to sell, sent as one '*'-joined field, so 5 and 9 become "5*9"; an empty list omits the
	/// field.
	/// </summary>
	public List<int> inventory_ids = new List<int>();

	/// <summary>
	/// jsonファイル名決定用
	/// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SellInventory.ToString();
	}

	/// <summary>
	/// サーバへ送信するPostデータ
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		if (0 < inventory_ids.Count)
		{
			param.Add("inventory_ids", string.Join("*", inventory_ids.Select(c => c.ToString()).ToArray()));
		}
		return param;
	}

	/// <summary>
	/// パース用
	/// </summary>
	protected override void setParamExtension(ref ISetting val)
	{
		this._result = (object)val as SellInventoryResult;
		base.setParamExtension(ref val);
	}

	/// <summary>
	/// ステータス毎の処理
	/// </summary>
	public override void OnDataStatus(int status)
	{
		this.data_status = status;
		base.OnDataStatus(status);
	}

	/// <summary>
	/// データ通信エラー
	/// </summary>
	public override void OnError(object message)
	{
		if (onError != null)
			onError.Invoke();

		base.OnError(message);
	}

	/// <summary>
	/// 通信終了時に呼ばれる
	/// </summary>
	public override void OnLoad()
	{
		// Any non-zero status returns before onFinish, the reloads and base.OnLoad run.
		if (0 != data_status)
			return;
		if (onFinish != null)
		{
			this.onFinish(_result);
			MonsterManager.Reload();
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		}
		base.OnLoad();
	}
}
