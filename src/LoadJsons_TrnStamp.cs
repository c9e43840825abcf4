/// <summary>
/// Default loader for TrnStamp entries, each holding one mstId; its isLoadable override always
/// returns false.
/// </summary>
public class LoadJsons_TrnStamp : ILoadJsonUserDefault<TrnStamp>
{
	public override bool isLoadable ()
	{
		return false;
	}
}

public class TrnStamp : ISetting
{
	public int mstId;
}
