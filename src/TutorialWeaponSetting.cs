using System;

/// <summary>
/// チュートリアル戦闘の武器設定. weaponids lists the equipment ids of one unit, comma separated, in
/// part order.
/// </summary>
[Serializable]
public class TutorialWeaponSetting : ISetting
{
	public string weaponids;
}
