/*
 * Typed getter over gacha settings parsed from JsonData_Gachasetting; it declares no members of
 * its own.
 */
using UnityEngine;

public class GachaSettingGetter : ISettingGetter<JsonData_Gachasetting, GachaSettingData>
{
}
