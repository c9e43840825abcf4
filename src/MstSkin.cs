/// <summary>
/// 衣装マスター. chara_id is the machine the skin belongs to and model_id both its model and
/// its icon sprite.
/// </summary>
[System.Serializable]
public class MstSkin : ISetting
{
	public string name;
	public int chara_id;
	public string model_id;
}
