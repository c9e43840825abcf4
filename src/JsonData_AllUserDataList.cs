/*
 * Declares an empty JsonData subclass that adds no members to its base.
 */
using UnityEngine;
using LitJson;

public class JsonData_AllUserDataList : JsonData
{
}
