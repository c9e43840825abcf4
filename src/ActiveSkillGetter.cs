/*
 * Returns the active skill stored under an id in the table from GetAll, or null when the table or
 * the id is absent.
 */
using UnityEngine;

public class ActiveSkillGetter : ISettingGetter<ActiveSkill>
{
	public static ActiveSkill GetActiveSkillData(string _skillid)
	{
		var data = GetAll();
		
		if(data != null)
		{
			if(data.ContainsKey(_skillid))
			{
				return data[_skillid];
			}
		}
		
		return null;
	}
}
