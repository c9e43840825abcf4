/*
 * Reports a disconnect during battle to the server. The caller sets Cause or CauseValue, and
 * getNlibPostParameter then adds the rule id and the average, maximum and minimum RTT. These extra
 * values are read live from singletons when the parameters are built. isLoadingDialogView returns
 * false for this request.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// バトル中に切断が発生した場合に通知する
/// </summary>
public class LoadJsons_PhotonDisconnectLog : ILoadJsonUserNlib<JsonData, JsonData>
{
	public LoadJsons_PhotonDisconnectLog()
	{
	}
	
	
	/// <summary>
	/// Cause and CauseValue both write this field, so the last setter called wins. If neither is
	/// called, the value sent is 0.
	/// </summary>
	private int _Cause;
	/// <summary>
	/// 切断の原因
	/// </summary>
	public DisconnectCause Cause { set { this._Cause = (int)value; } }
	/// <summary>
	/// 切断の原因の値
	/// </summary>
	public int CauseValue { set { this._Cause = value; } }

	/// <summary>
	/// 平均RTT
	/// </summary>
	public int RTT
	{
		get
		{
			// RTT, RTTMax and RTTMin each return -1 when there is no PhotonController instance, so
			// -1 means no measurement was available.
			if (PhotonController.Instance == null)
			{
				return -1;
			}
			else
			{
				return PhotonController.Instance.RTT;
			}
		}
	}

	/// <summary>
	/// 最大RTT
	/// </summary>
	public int RTTMax
	{
		get
		{
			if (PhotonController.Instance == null)
			{
				return -1;
			}
			else
			{
				return PhotonController.Instance.RTTMax;
			}
		}
	}
	
	/// <summary>
	/// 最少RTT
	/// </summary>
	public int RTTMin
	{
		get
		{
			if (PhotonController.Instance == null)
			{
				return -1;
			}
			else
			{
				return PhotonController.Instance.RTTMin;
			}
		}
	}
	
	public int RuleId
	{
		get
		{
			// Returns -1 when there is no BattleConfig singleton.
			if (SingletonByMonoBehaviour<BattleConfig>.HasInstance())
			{
				return SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId;
			}
			else
			{
				return -1;
			}
		}
	}

	#region ILoadJson PublicMethod
	
	public override string getMyApiName ()
	{
		return ApiTarget.Name.PhotonDisconnectLog.ToString();
	}

	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var nd = new Dictionary<string, object>();
		// Every value is read at the moment this method runs, not when the object was created.
		nd.Add("disconnect_cause", this._Cause);
		nd.Add("rule_id", this.RuleId);
		nd.Add("rtt_avg", this.RTT);
		nd.Add("rtt_max", this.RTTMax);
		nd.Add("rtt_min", this.RTTMin);
		return nd;
	}

	protected override bool isLoadingDialogView()
	{
		return false;
	}

	#endregion ILoadJson PublicMethod
}
