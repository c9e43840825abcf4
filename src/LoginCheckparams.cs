/*
 * Defines serializable settings types for login and account-takeover exchanges, plus empty
 * JsonData subclasses and loader classes. LoginSessionParams holds session credentials: Set copies
 * them in from a LoginCheckparams, and JoinLoginCheckParams writes them back onto one.
 * LoginCheckparams carries both request and response fields, and getData picks whichever of its
 * three payload fields is filled.
 */
using UnityEngine;
using System;
using LitJson;

public class JsonData_LoginCheckparams: JsonData
{
	public JsonData_LoginCheckparams(){}
}

[Serializable]
public class LoginSessionParams : ISetting
{
    public string session_id;
    public string session_id2;
    public string session_key;
    public string user_token;

    /// <summary>
    /// user_token, session_id and session_id2 are overwritten only when the incoming value is
    /// non-empty, so a response that omits them keeps the stored ones; session_key is always
    /// replaced, even by null or empty.
    /// </summary>
    public void Set( LoginCheckparams to )
    {
        if (!string.IsNullOrEmpty(to.user_token)) { user_token = to.user_token; }
        if (!string.IsNullOrEmpty(to.session_id)) { session_id = to.session_id; }
        if (!string.IsNullOrEmpty(to.session_id2)) { session_id2 = to.session_id2; }
        session_key = to.session_key;
    }

    /// <summary>
    /// All four fields are copied without checks, so stored nulls overwrite values already on the
    /// argument; the same instance passed in is modified and returned.
    /// </summary>
    public LoginCheckparams JoinLoginCheckParams(LoginCheckparams to)
    {
        to.user_token = user_token;
        to.session_id = session_id;
        to.session_id2 = session_id2;
        to.session_key = session_key;
        return to;
    }
}

[Serializable]
public class LoginCheckparams : ISetting
{
	public string app_id;
	public string gameuser_id;
	public string password;	
	public string session_id;
	public string session_id2;
	public string session_key;
	public string version_info;
    public string privilege_info;
    public string user_token;

	public bool tutorial;

	public object login_date;
	public string result;
	public string result_info;
	public string result_info_debug;
	public string secret_code;
	public string secure_token;


	public int result_code;
	public int data_status;
	public int device;


	public string back_id;
	public string data;
	public string resultData;
	public string result_data;

	public object version;

	/// <summary>
	/// Checks data, then resultData, then result_data; with data empty and resultData "x", the
	/// result is "x". Returns null when all three are null or empty.
	/// </summary>
	public string getData
	{ get
		{
			if( !string.IsNullOrEmpty(data) ) {
				return data;
			}
			if( !string.IsNullOrEmpty(resultData) ) {
				return resultData;
			}
			if( !string.IsNullOrEmpty(result_data) ) {
				return result_data;
			}
			
			return null;
		}
	}

	/// <summary>
	/// Lists ten fields, one per line and each ending in a comma; null fields appear as empty text.
	/// </summary>
	public override string ToString()
	{
		return 
			string.Format(
				"result : {0},\n result_code : {1},\n result_info : {2},\n session_key : {3},\n session_id : {4},\n session_id2 : {5},\n gameuser_id : {6},\n app_id : {7},\n password : {8},\n data_status : {9},\n", result, result_code, result_info, session_key, session_id, session_id2, gameuser_id, app_id, password, data_status
				);
	}
}






public class JsonData_LoginForGetResourceDl : JsonData
{
	public JsonData_LoginForGetResourceDl(){}
}




public class JsonData_TakeoverCheck : JsonData
{
	public JsonData_TakeoverCheck(){}
}

[Serializable]
public class TakeOverCheck : ISetting
{
}

public class JsonData_TakeoverEnd : JsonData
{
	public JsonData_TakeoverEnd(){}
}

[Serializable]
public class TakeOverEnd : ISetting
{
	public string gameuserId { get; set; }
}

public class JsonData_TakeoverStart : JsonData
{
	public JsonData_TakeoverStart(){}
}

[Serializable]
public class TakeOverStart : ISetting
{
	public string uid          { get; set; }
	public string code         { get; set; }
	public MyDateTime  expiration { get; set; }
}




public class LoadJsons_AttackSetting: ILoadJsonUserDefault<AttackSetting>
{
	public LoadJsons_AttackSetting() {}
	/// <summary>
	/// Returns the base class's API name unchanged.
	/// </summary>
	public override string getApiName() {
		return base.getApiName();
	}
}
public class LoadJsons_DeckCharacter : LoadJsons_CharacterSetting
{
	public LoadJsons_DeckCharacter(){}
}
