using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// インベントリ拡張: adds unit slots for points. onFinish gets the new balance, or null when the
/// slots are at their limit (or the call failed).
/// </summary>
public class LoadJsons_ExtendInventory : ILoadJsonUserNlib<JsonData_ExtendInventory, ExtendInventory>
{
	public System.Action<ExtendInventory> onFinish;

	public override string getMyApiName() { return ApiTarget.Name.ExtendInventory.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}

	public override void OnLoad()
	{
		if (onFinish != null)
		{
			onFinish(response_container.data_status == 0 && data.Count > 0 ? data.First().Value : null);
		}
		base.OnLoad();
	}

	public override void OnError(object message)
	{
		if (onFinish != null)
		{
			onFinish(null);
		}
		base.OnError(message);
	}
}
