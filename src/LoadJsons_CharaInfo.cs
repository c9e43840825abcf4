/// <summary>
/// キャラ情報. Master table read from Json/LoadJsons_CharaInfo.txt.
/// </summary>
public class LoadJsons_CharaInfo : ILoadJsonUserDefault<CharaInfo>
{
	/// <summary>
	/// Series mark of a character; empty while the table is not loaded or has no such row.
	/// </summary>
	public static string GetMarkSprite(int chara_id)
	{
		var loader = GetInstance();
		var row = loader == null ? null : loader.Get<CharaInfo>(chara_id.ToString());
		return row == null ? string.Empty : row.mark_sprite;
	}
}
