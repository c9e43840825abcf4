/*
 * Loads the API endpoint settings at boot and rewrites the shared URL target with them. Load adds
 * the JSON type to the hidden loading list before the base load runs. When the response is
 * applied, setParamExtension copies the API URL and any Photon values present into
 * LoaderSetting_Method.urltarget_instance, then hands the record to the base. On failure, OnError
 * queues a deferred switch to the network error state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[locationUses(typeof(BootFrame))]
public class LoadJsons_ApiEndPoint : ILoadJsonUserNlib<JsonData_ApiEndPoint , ApiEndPoint >
{
	public override bool isFastLoad() { return true; }

	public override void Load()
	{
		// The Contains check keeps the type in the list only once, even if Load runs more than
		// once.
		if (!ILoadStreamingAssets.HiddenLoadingList.Contains(typeof(JsonData_ApiEndPoint))){
			ILoadStreamingAssets.HiddenLoadingList.Add(typeof(JsonData_ApiEndPoint));
		}
		base.Load();
	}

	public override void OnError(object message)
	{
		Debug.LogWarning("OnError @ LoadJsons_ApiEndPoint\n {0}", message);

		// The frame count gives each failure its own queue key. The condition holds back the state
		// change until both frames exist and the message table is ready, so the error screen has
		// its text.
		QueboxCollection.createQueboxAndAddQue("LoadJsons_ApiEndPoint.OnError." + Time.frameCount
		, delegate {
			return LocationEntityBase<BootFrame>.getInstance() 
				&& LocationEntityBase<BackGroundFrame>.getInstance()
				&& LocationEntityBase<BackGroundFrame>.getInstance().isMessagetableReady()
				;
		},  new Action(
			delegate {
				BackGroundFrame.next_state = new LLState_LoginError(LLState_LoginError.Viewtype.NETWORKERROR);
			}
		));
	}

	protected override bool accessCheck()
	{
		return true;
	}

	public override string getMyApiName() { return ApiTarget.Name.GetApiEndpoint.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}
	
	protected override void setParamExtension(ref ISetting val)
	{
		var entity = val as ApiEndPoint;

		// A value starting with "http" is a full URL and replaces Api. Anything else is appended
		// to the current Api, so a relative "v2/" is added to the end of the existing base.
		if (entity.api_endpoint.StartsWith("http")) {
			LoaderSetting_Method.urltarget_instance.Api  = entity.api_endpoint;
		}else{
			LoaderSetting_Method.urltarget_instance.Api += entity.api_endpoint;
		}

		// PhotonServerAddress
		if (!entity.photon_endpoint.IsNullOrEmpty()){
			Debug.Log("Photonエンドポイントを書き換えます");
			LoaderSetting_Method.urltarget_instance.PhotonServerAddress = entity.photon_endpoint;
		}else{
			Debug.Log("Photonエンドポイントがありません");
		}
		
		// PhotonServerPortNo
		if (entity.photon_port > 0){
			Debug.Log("Photonポート番号を書き換えます");
			LoaderSetting_Method.urltarget_instance.PhotonServerPortNo = entity.photon_port;
		}else{
			Debug.Log("Photonポート番号がありません");
		}
		
		// PhotonServerProtocol
		if (entity.photon_protocol == 0 || entity.photon_protocol == 1){
			Debug.Log("Photonプロトコルを書き換えます");
			LoaderSetting_Method.urltarget_instance.PhotonServerProtocol = entity.photon_protocol;
		}else{
			Debug.Log("Photonプロトコルがありません");
		}
		
		// PhotonAppID
		if (!entity.photon_app_id.IsNullOrEmpty()){
			Debug.Log("PhotonAppIDを書き換えます");
			LoaderSetting_Method.urltarget_instance.PhotonAppID = entity.photon_app_id;
		}else{
			Debug.Log("PhotonAppIDがありません");
		}

		base.setParamExtension(ref val);
	}
}

public class ApiEndPoint : ISetting
{
	public string api_endpoint  { get; set; }
	public string photon_endpoint { get; set; }
	public int photon_port { get; set; }
	public int photon_protocol { get; set; }
	public string photon_app_id { get; set; }
}
