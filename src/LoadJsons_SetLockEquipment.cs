using System.Collections.Generic;

public class LoadJsons_SetLockEquipment : ILoadJsonUserNlib<JsonData_SetLockEquipment, JsonData_SetLockEquipment>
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
	public int user_equip_id;

	/// <summary>
	/// ロックフラグ
	/// </summary>
	public int lock_flag;


	/// <summary>
	/// 装備品情報リスト
	/// </summary>
	public static Dictionary<int, int> DictionaryLockEquipment = new Dictionary<int, int>();

	/// <summary>
	/// ロック情報取得
	/// </summary>
	/// <returns>The equipment data.</returns>
	/// <param name="id">ユーザー装備品データID</param>
	static public bool IsHaveLockEquipmentData(int id)
	{
		// The cache holds only ids changed by a successful request from this class.
		return DictionaryLockEquipment != null && DictionaryLockEquipment.ContainsKey(id);
	}

	/// <summary>
	/// 装備品取得
	/// </summary>
	/// <returns>The equipment data.</returns>
	/// <param name="id">ユーザー装備品データID</param>
	static public int GetLockEquipmentData(int id)
	{
		if (IsHaveLockEquipmentData(id))
		{
			return DictionaryLockEquipment[id];
		}
		// -1 means no lock state is cached for this id.
		return -1;
	}

	/// <summary>
	/// jsonファイル名決定用
	/// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SetLockEquipment.ToString();
	}

	/// <summary>
	/// サーバへ送信するPostデータ
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_equip_id" , this.user_equip_id);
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
			DictionaryLockEquipment[this.user_equip_id] = this.lock_flag;
		}

		if (onFinish != null)
		{
			// Passes true when error is set and false on success.
			this.onFinish(!(error==null));
		}
		base.OnLoad();
	}
}
