/// <summary>
/// Default loader for stamp entries, each with a name and an image.
/// </summary>
public class LoadJsons_MstStamp : ILoadJsonUserDefault<MstStamp> { }

public class MstStamp : ISetting
{
	public string name;
	public string img;
}
