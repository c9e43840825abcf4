/// <summary>
/// A stamp joined from its master row (mst) and the user's record of owning it (trn).
/// </summary>
public class StampJoin
{
	public MstStamp mst;
	public TrnStamp trn;
}
