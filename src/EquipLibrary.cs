/*
 * Empty setting type and JsonData subclass, paired as type arguments of an empty getter.
 */
using System;
using UnityEngine;
using LitJson;

[Serializable]
public class EquipLibrary : ISetting
{
}
public class JsonData_EquipLibrary : JsonData
{
}
public class EquipLibraryGetter : ISettingGetter<JsonData_EquipLibrary, EquipLibrary>
{
}
