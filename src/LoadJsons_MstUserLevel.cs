/*
 * User level record with experience, friend count and activity values, plus its default loader and
 * getter.
 */
using UnityEngine;

public class LoadJsons_MstUserLevel : ILoadJsonUserDefault<MstUserLevel>{

}

[System.Serializable]
public class MstUserLevel : ISetting{
	public int user_exp { get; set; }
	public int friend_count { get; set; }
	public int user_active { get; set; }
}

public class MstUserLevelGetter : ISettingGetter<MstUserLevel>{

}
