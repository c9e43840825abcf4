/*
 * Declares gold, silver and bronze challenge flags and two empty types deriving from JsonData and
 * SaveJsonData.
 */
using UnityEngine;
using System;
using LitJson;

[Serializable]
public class ChallengeFlags
{
	public bool gold;
	public bool silver;
	public bool bronze;
}

public class JsonData_QuestListTrn : JsonData
{
    public JsonData_QuestListTrn()
    {
    }
}

public class QuestInfoListJson : SaveJsonData
{
	public QuestInfoListJson()
	{
	}
}
