/*
 * Declares an empty LitJson JsonData subclass with only a parameterless constructor.
 */
using UnityEngine;
using LitJson;

public class JsonData_QuestListSubTrn : JsonData
{
    public JsonData_QuestListSubTrn()
    {
    }
}
