/// <summary>
/// A part joined from its master row (mst), the owned record (trn, null for a part not owned) and
/// the library record (lib, null until the part is registered).
/// </summary>
public class EquipJoin
{
	public WeaponStatus mst;
	public EquipUserData trn;
	public EquipLibrary lib;
}
