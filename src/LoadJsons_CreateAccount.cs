/*
 * Creates an account from the login parameters and handles the server's answer. The request goes
 * out only when WiFi is found and a backup ID exists; otherwise OnMissmatched shows the error and
 * marks the load done. The response record is cached in Account.createTmp. OnLoad then either asks
 * the user through a dialog or goes straight to OnSelected, which notifies LLState_CreateAccount
 * before completing the base load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[locationUses(typeof(BackGroundFrame))]
public class LoadJsons_CreateAccount : ILoadJsonUserNlib<JsonData_CreateAccount , LoginCheckparams >
{
	public NlibAccountPostParameter nlibAccountPostParameter = new NlibAccountPostParameter();

	[SerializeField]
	public bool need_fix = false;

	[SerializeField]
	private bool free_create_account = false;

	public override void OnError(object message)
	{
		BackGroundFrame.next_state = new LLState_LoginError();

		base.OnError(message);
	}

	private System.Action postAction = delegate{};

	protected override bool accessCheck()
	{
		return
			   !nlibAccountPostParameter.isWiFiNotFound()
			&& !nlibAccountPostParameter.isNullBackId()
			;
	}

	protected override void OnMissmatched()
	{
		Debug.Log(".OnMissmatched");

		if (nlibAccountPostParameter.isWiFiNotFound())
		{
			BackGroundFrame.additive_state = new LLState_LoginError(LLState_LoginError.Viewtype.NETWORKERROR_NOTFOUNDWIFI);
		}
		else
		if (nlibAccountPostParameter.isNullBackId())
		{
			BackGroundFrame.additive_state = new LLState_LoginError(LLState_LoginError.Viewtype.BACKUPID_NOTFOUND);
		}
		
		setLoaded(true);
	}

	public override string getMyApiName() { return ApiTarget.Name.CreateAccount.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		// In skip mode the login parameters gain "skip" = 1. The pairs are concatenated and
		// rebuilt into a new dictionary, so the dictionary returned by LoginParameter is not
		// changed.
		if (free_create_account 
			|| LLState_CreateAccount.isFixCreate
			) return nlibAccountPostParameter.LoginParameter().Concat(
					new Dictionary<string, object>()
					{
						{ "skip" , 1 }
					}
				).ToDictionary(c=>c.Key, c=>c.Value);

		// 通常
				return nlibAccountPostParameter.LoginParameter();
	}

	protected override void setParamExtension(ref ISetting val) {

		Debug.Log("createaccount");

		// LoginCheckの対象値のためにキャッシュ
		Account.createTmp = val as LoginCheckparams;

		base.setParamExtension(ref val);
	}

	public override void OnLoad()
	{
		Debug.Log("update createaccount");

		if (data.Count > 0){

			// Only the first record, key "0", is read; need_fix is true only when its result_info
			// is exactly "need_fix".
			LoginCheckparams param = Get("0");
			need_fix = param.result_info == "need_fix";

			if (!need_fix && !free_create_account && !LLState_CreateAccount.isFixCreate){

				DialogController.setActive(getCreateAccountMessage(), delegate() {
					DialogController.setActive(false);
					// Accepting adds a second component with free_create_account set, so a request
					// it builds carries skip = 1. This instance then finishes its base load
					// without calling OnSelected.
					LoadJsons_CreateAccount loadJsons_CreateAccount = base.gameObject.AddComponent<LoadJsons_CreateAccount>();
					loadJsons_CreateAccount.free_create_account = true;
					base.OnLoad();
				} , delegate(){
					DialogController.setActive(false);
					OnSelected(param);
				});
			}else{

				OnSelected(param);
			}

		}else{

			base.OnLoad();
		}
	}

	private string[] getCreateAccountMessage()
	{
		return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform , "LoadJsons_CreateAccount.getCreateAccountMessage" ).Split(',');
	}

	private void OnSelected(LoginCheckparams param)
	{
		LLState_CreateAccount.OnConnected(this);
		postAction();
		base.OnLoad();
	}
}
