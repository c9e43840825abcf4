/*
 * Declares itself unloadable by always returning false from isLoadable.
 */
using LitJson;

/// <summary>
/// TrnMonsterのjsonロード
/// </summary>
public class LoadJsons_TrnMonster : ILoadJsonUserDefault<TrnMonster>
{
	public override bool isLoadable()
	{
		return false;
	}
	
}
