/*
 * Loader for GetItemUserData that reports itself not loadable, plus its JSON data and getter
 * types.
 */
using LitJson;

public class JsonData_GetItemUserData : JsonData{}

public class LoadJsons_GetItemUserData : ILoadJsonUserDefault<GetItemUserData>{

	public override bool isLoadable(){
		return false;
	}
}


public class ItemUserDataGetter : ISettingGetter<GetItemUserData>{

}
