/// <summary>
/// スキン変更の結果: the machine with its new skin.
/// </summary>
[System.Serializable]
public class ChangeInventorySkin_TrnMonster : TrnMonster
{
}
