using System.Collections.Generic;

/// <summary>
/// SetLockInventoryのjsonロード
/// </summary>
public class LoadJsons_SetLockInventory : ILoadJsonUserNlib<JsonData_SetLockInventory, JsonData_SetLockInventory>
{
	/// <summary>
	/// 通信終了時のコールバック
	/// </summary>
	public System.Action<bool> onFinish = null;

	/// <summary>
	/// 通信エラー時のコールバック
	/// </summary>
	public System.Action onError = null;

	/// <summary>
	/// ユーザー装備品データID
	/// </summary>
	public int user_inventory_id;

	/// <summary>
	/// ロックフラグ
	/// </summary>
	public int lock_flag;


	/// <summary>
	/// 装備品情報リスト
	/// </summary>
	public static Dictionary<int, int> DictionaryLockInventory = new Dictionary<int, int>();

	/// <summary>
	/// ロック情報取得
	/// </summary>
	/// <returns>The equipment data.</returns>
	/// <param name="id">ユーザー装備品データID</param>
	static public bool IsHaveLockInventoryData(int id)
	{
		// The cache holds only ids changed by a successful request from this class.
		return DictionaryLockInventory != null && DictionaryLockInventory.ContainsKey(id);
	}

	/// <summary>
	/// 装備品取得
	/// </summary>
	/// <returns>The equipment data.</returns>
	/// <param name="id">ユーザー装備品データID</param>
	static public int GetLockInventoryData(int id)
	{
		if (IsHaveLockInventoryData(id))
		{
			return DictionaryLockInventory[id];
		}
		// -1 means no lock state is cached for this id.
		return -1;
	}

	/// <summary>
	/// jsonファイル名決定用
	/// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SetLockInventory.ToString();
	}

	/// <summary>
	/// サーバへ送信するPostデータ
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id" , this.user_inventory_id);
		param.Add("lock_flag" , this.lock_flag);
		return param;
	}

	/// <summary>
	/// パース用
	/// </summary>
	protected override void setParamExtension(ref ISetting val)
	{
		base.setParamExtension(ref val);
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
		if(error == null)
		{
			// Only a request without an error writes to the static cache that all instances share.
			DictionaryLockInventory[this.user_inventory_id] = this.lock_flag;
		}

		if (onFinish != null)
		{
			// Passes true when error is set and false on success.
			this.onFinish(!(error==null));
		}
		base.OnLoad();
	}
}
