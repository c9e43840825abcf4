/*
 * Empty subclass of LitJson's JsonData; it adds no members.
 */
using UnityEngine;
using LitJson;

public class JsonData_GachaMain : JsonData
{
}
