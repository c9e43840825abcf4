/*
 * A list of battle log ids whose results can still be collected.
 */
using LitJson;
using System;

[Serializable]
public class ReceivableBattleResult : ISetting
{
    public string[] battleLogIds;
}
