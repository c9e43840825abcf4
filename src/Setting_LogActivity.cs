/*
 * Serializable default list of thirteen LoaderSetting.LoggerType values, covering session, result,
 * log-level, input, state, tutorial and broken-save events.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Setting_LogActivity {

	/// <summary>
	/// A List keeps order and allows duplicates; a value serialized by Unity replaces this whole
	/// initializer.
	/// </summary>
	public List<LoaderSetting.LoggerType> LogAvtivity = new List<LoaderSetting.LoggerType>() {
		LoaderSetting.LoggerType.LOGIN,
		LoaderSetting.LoggerType.LOGOUT,
		LoaderSetting.LoggerType.QUIT,
		LoaderSetting.LoggerType.RESULTCODE,
		LoaderSetting.LoggerType.ERROR,
		LoaderSetting.LoggerType.WARNING,
		LoaderSetting.LoggerType.LOG,
		LoaderSetting.LoggerType.RECOVERACTION,
		LoaderSetting.LoggerType.ONCLICK,
		LoaderSetting.LoggerType.ONDOUBLECLICK,
		LoaderSetting.LoggerType.CHANGESTATE,
		LoaderSetting.LoggerType.TUTORIAL,
		LoaderSetting.LoggerType.BROKEN_SAVE,
};
}
