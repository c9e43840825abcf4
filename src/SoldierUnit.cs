/*
 * Soldier spawner that supplies the prefab by MstId, one SoldierCore per spawn, a cap of three and
 * a two-second create time.
 */
using UnityEngine;

public class SoldierUnit : CharacterUnit
{
	public SoldierUnit()
	{
	}

	// キャラ種別
	public override CharacterCore.CharacterType CharaType
	{
		get{ return CharacterCore.CharacterType.Soldier; }
	}

	// プレハブ
	protected override GameObject Prefab
	{
		get{ return SingletonByMonoBehaviour<CharacterLoadManager>.Instance.GetCharacterPrefab( this.MstId ); }
	}

	// 生成可能最大数
	protected override int UnitMax
	{
		get{ return 3; }
	}

	protected override UnitCore AddUnitComponent( GameObject obj, int number )
	{
		SoldierCore core	= obj.AddComponent<SoldierCore>();
		core.Number			= number;
		return core;
	}

	protected override float GetCreateTime() { return 2.0f; }

	/// <summary>
	/// Every soldier unit returns the same name, regardless of team.
	/// </summary>
	protected override string GetName() { return "Soldier"; }

}
