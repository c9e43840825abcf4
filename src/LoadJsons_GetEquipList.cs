/*
 * Specializes the EquipUserData JSON loader base, overriding isLoadable to always return false.
 */
using UnityEngine;

public class LoadJsons_GetEquipList : ILoadJsonUserDefault<EquipUserData>
{
  public override bool isLoadable()                       { return false; }
}
