/*
 * Calls the game init API with no parameters. On load, it reloads the owner profile with reload
 * type ownerprofile_noachive before completing the base load.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadJsons_InitGame : ILoadJsonUserNlib<JsonData_InitGame , InitGame >
{
	public override string getMyApiName() { return ApiTarget.Name.InitGame.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();

		return param;
	}
	public override void OnLoad()
	{
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		base.OnLoad();
    }
}
