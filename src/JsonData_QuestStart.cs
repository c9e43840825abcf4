/*
 * Declares an empty LitJson JsonData subtype whose constructor adds nothing to the base.
 */
using UnityEngine;

using LitJson;	

public class JsonData_QuestStart : JsonData
{
	public JsonData_QuestStart()
	{
	}
}
