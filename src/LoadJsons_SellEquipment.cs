/*
 * Sends a sell request for a batch of equipment ids and reports the outcome. setParamExtension
 * keeps the parsed result, OnDataStatus records the status code, and OnLoad runs onFinish and the
 * data reloads only when that code is 0. Status 200010 opens a message dialog in place of the base
 * status handling.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// SellEquipmentのjsonロード
/// </summary>
public class LoadJsons_SellEquipment : ILoadJsonUserNlib<JsonData_SellEquipmentResult, SellEquipmentResult>
{
	/// <summary>
	/// 通信終了時のコールバック
	/// </summary>
	public System.Action<SellEquipmentResult> onFinish = null;

	/// <summary>
	/// 通信エラー時のコールバック
	/// </summary>
	public System.Action onError = null;

	/// <summary>
	/// 結果データ
	/// </summary>
	private SellEquipmentResult _result = null;
	
	/// <summary>
	/// データステータス
	/// </summary>
	public int data_status = 0;

	/// <summary>
	/// Ids to sell; an empty list sends no equip_ids field at all.
	/// </summary>
	public List<int> equip_ids = new List<int>();

	/// <summary>
	/// jsonファイル名決定用
	/// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SellEquipment.ToString();
	}

	/// <summary>
	/// サーバへ送信するPostデータ
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		if (0 < equip_ids.Count)
		{
			// All ids go into one field joined by '*': ids 3, 17 and 42 become "3*17*42".
			param.Add("equip_ids", string.Join("*", equip_ids.Select(c => c.ToString()).ToArray()));
		}
		return param;
	}

	/// <summary>
	/// パース用
	/// </summary>
	protected override void setParamExtension(ref ISetting val)
	{
		// Kept for OnLoad; it is null when the parsed value is not a SellEquipmentResult.
		this._result = (object)val as SellEquipmentResult;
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
	/// ステータス毎の処理
	/// </summary>
	public override void OnDataStatus(int status)
	{
		// Stored before the switch so that OnLoad can skip its callbacks for any non-zero status,
		// including codes handled by the base class.
		this.data_status = status;
		switch ((DataStatus)status)
		{
			//以下のstatusだったらメッセージを表示して処理終了
			case DataStatus.EquipmentSellEquipped:
				OpenMessageDialog((DataStatus)status);
				break;

			default:
				base.OnDataStatus(status);
				break;
		}
	}

	private enum DataStatus
	{
		/// <summary>
		/// 正常終了
		/// </summary>
		Normality = 0,

		/// <summary>
		/// 装着中の装備は売却できません
		/// </summary>
		EquipmentSellEquipped = 200010,
	}

	/// <summary>
	/// 通信終了時に呼ばれる
	/// </summary>
	public override void OnLoad()
	{
		// A non-zero status returns here, so onFinish, the reloads and base.OnLoad are all
		// skipped.
		if (0 != data_status)
			return;
		if (onFinish != null)
		{
			this.onFinish(_result);
			// Monster and owner-profile data are reloaded only when onFinish is set, and only
			// after it has run.
			MonsterManager.Reload();
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		}
		base.OnLoad();
	}

	private void OpenMessageDialog(DataStatus status)
	{
		UnityEngine.Transform tf = Lobby_LabEquip.getInstance().transform;

		bool mes_success = false;
		string[] message_array = null;
		// The message key is built from the enum name, for example
		// "SellEquipment.EquipmentSellEquipped". The text must hold at least three comma-separated
		// parts: parts 0 and 1 are the dialog text and part 2 is the close-button label.
		message_array = Messages.get(tf, "SellEquipment.{0}".Replacement(status.ToString()), null).Split(',');
		mes_success = true;

		if (message_array != null)
		{
			if (mes_success)
			{
				Dictionary<DialogController.selector, DialogController.Customize> action_dic = new Dictionary<DialogController.selector, DialogController.Customize>()
				{
					//閉じるボタン（左）
					{DialogController.selector.Select_LeftButton, new DialogController.Customize{
							text = message_array[2], 
							action = ()=>
							{
								DialogController.setActive(false);

							}}
					}
				};
				DialogController.setActive(new string[] { message_array[0], message_array[1] }, action_dic, DialogRequestManager.Request.RequestType.message);
			}
		}
	}
}
