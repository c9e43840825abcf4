/*
 * Declares a loader with no overrides and a serializable co-op settings type of integer rule,
 * base, unit and timing values.
 */
using System;

public class LoadJsons_CoopModeConfig : ILoadJsonUserDefault<CoopModeConfig>
{
}

[System.Serializable]
public class CoopModeConfig  : ISetting
{
	public int victoryCondition;
	public int ruleId;
	public int ownBaseId;
	public int enemyBase;
	public int ownSoldierId;
	public int enemySoldierId;
	public int generalUnitId;
    public int birthTime;
}
