/*
 * Sends a monster combine request. base_id and star-joined material_ids are posted, and the base
 * monster's level, exp, limit break count and skill level are stored in the result before base
 * processing. OnLoad hands the result to onFinish and reloads the owner profile, while OnError
 * only calls onError. Server data statuses are turned into a one-button message dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class LoadJsons_CombineInventory : ILoadJsonUserNlib<JsonData_CombineInventoryResult, CombineInventoryResult>
{

	public System.Action<CombineInventoryResult> onFinish;
	public System.Action onError;

	public int base_id;
	public List< int > material_ids = new List<int>();
	private CombineInventoryResult _result;

	private enum DataStatus
	{
		LEVEL_MAX = 201009,
	}

	override public string getMyApiName()
	{
		return ApiTarget.Name.CombineInventory.ToString();
	}

	override protected Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object>  prms = new Dictionary<string, object>();
		prms.Add("base_id", base_id);
		if(0 < material_ids.Count)
		{
			// Example: [5, 6, 7] becomes "5*6*7"; with no materials the key is left out.
			prms.Add("material_ids", string.Join("*", ((from c in material_ids select c.ToString()).ToArray())));
		}

		return prms;
	}

	override protected void setParamExtension(ref ISetting val)
	{
		_result = (val as CombineInventoryResult);
		_result.base_id = base_id;
		// Single throws unless exactly one owned monster has a trn whose id equals base_id.
		MonsterJoin bMonster = MonsterManager.JoinOfHaving().Single( c => c.trn != null ? c.trn.id == base_id : false);
		_result.old_level = bMonster.trn.level;
		_result.old_exp = bMonster.trn.exp;
		_result.old_limitbreakCount = bMonster.trn.limitbreakCount;
		_result.old_skillLevel = bMonster.trn.possessionSkillsLevel;
		base.setParamExtension(ref val);
	}

	override public void OnError(object message)
	{
		// Only the callback runs here; base.OnError is not called.
		if (onError != null)
		{
			onError();
		}
	}

	override public void OnLoad()
	{

		if (onFinish != null)
		{
			onFinish(_result);
			OwnerProfileManager.ReloadWithMissionFlagSet();
		}
		base.OnLoad();
	}

	/// <summary>
	/// データステータスチェック
	/// </summary>
	/// <param name="status"></param>
	override public void OnDataStatus(int status)
	{
		string tmpStr = null;
		// LEVEL_MAX selects the level-max message; every other status uses the generic error
		// message. Both are formatted with the status value.
		switch (status)
		{
			case ((int)DataStatus.LEVEL_MAX):
				tmpStr = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "CombineInventory.LevelMax", new object[] { status });
				break;
			default:
				tmpStr = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "CombineInventory.Error", new object[] { status });
				break;
		}

		if (tmpStr != null)
		{
			// The message must hold at least three comma-separated parts. Parts 0 and 1 go to the
			// dialog text, and part 2 labels the FIRST button, which closes the dialog. Example:
			// "A,B,C" shows A and B with a C button.
			var tmpMs = tmpStr.Split(',');

			var customize = new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>();
			customize.Add(DialogController.selector.FIRST, new DialogController.Customize() { text = tmpMs[2] ,action = ()=>{ DialogController.setActive(false);} });

			DialogController.setActive(new string[] { tmpMs[0], tmpMs[1] }, customize, DialogRequestManager.Request.RequestType.message);

			// The request is marked loaded only after a dialog is shown; a null message leaves it
			// unchanged.
			setLoaded(true);
		}
	}

}



public class JsonData_CombineInventoryResult : JsonData{

}

[Serializable]
public class CombineInventoryResult : ISetting
{
	/// <summary>
	/// 強化後のが入る
	/// </summary>
	public int base_id;
	public int old_level;
	public int old_exp;
	public int old_limitbreakCount;
	public string old_skillLevel;

	public int errorCode;
	public string errorLog;

	public int success;
	
	// trn_Monster
	public int exp;
	public int LevelUp;//0-1 初期1が変化値
	public int limitbreakCount;

	public int cost;
	public int[] deleteIds;

	// trn_Monster_logs
	public JsonData baseInventoryLog;
	public JsonData materialInventoryLog;

	// trn_Monster
	public string skillLevel;
	/// <summary>
	/// Preallocated with five null slots.
	/// </summary>
	public SkillLevelLapInfo[] skillLevelUp = new SkillLevelLapInfo[5];

}

[Serializable]
public class SkillLevelLapInfo {
	public int skillIndex;
	public int skillType;
	public int level;
	public int materialIndex;

	/// <summary>
	/// レベルアップ可能か判定する
	/// </summary>
	/// <returns><c>true</c> is level up enable; otherwise, <c>false</c>.</returns>
	public bool isLevelUpEnable(MstMonster mst)
	{
		// Returns false, after logging, when mst or its skills list is null.
		List<SkillInfo> infoList = (null == mst ? null : mst.skills);
		if(null == infoList)
		{
			Debug.LogError("skills is null");
			return false;
		}
		
		// indexは1始まり
		return infoList.Count > (skillIndex - 1) &&  infoList[ skillIndex - 1 ].is_level_up;
	}
}

/// <summary>
/// 憑依モンスターの持つスキル情報
/// </summary>
[Serializable]
public class SkillInfo {
	public UtilityGame.POSSESSION_SKILL skill;
	public string name;
	public int cost;
	public string detail;
	public int level;
	public bool is_level_up;
}
