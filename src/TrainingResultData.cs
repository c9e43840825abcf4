/*
 * Training reply: experience gained, level-up flag, new level, total and next-level experience.
 */
using System;

[Serializable]
public class TrainingResultData : ISetting
{
    //経験値
    public int addExp;

	public bool isLevelUp;
	public int level;
    public int exp;			// メインユーザ累積の経験値
	public int nextExp;		// 次レベルまでの経験値
}
