/// <summary>
/// A zoid joined from its master row (mst), the owned record (trn; for a library entry only its
/// mstId is set) and the library record (lib, null until the zoid is registered).
/// </summary>
public class MonsterJoin
{
	public MstMonster mst;
	public TrnMonster trn;
	public TrnMonsterLibrary lib;
}
