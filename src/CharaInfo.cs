/// <summary>
/// キャラ情報. Keyed by chara_id: the sprite of the character's series mark.
/// </summary>
[System.Serializable]
public class CharaInfo : ISetting
{
	public string mark_sprite;
}
