/// <summary>
/// Names of the packages that hold each kind of asset. character_asset is a format string that
/// takes the model or character name.
/// </summary>
[System.Serializable]
public class Setting_AssetBundleFilename
{
	public string preload_asset = "UI_Preload";
	public string battleicon_asset = "UI_BattleIcon";
	public string battleiconatlas_asset = "UI_BattleIconAtlas";
	public string bg_asset = "BG_Default";
	public string character_asset = "Character_{0}";
	public string collider_asset = "Collider_Default";
	public string cutin_asset = "Cutin_Default";
	public string effect_asset = "Prefabs_Effect_mm_Default";
	public string gimmick_asset = "Gimmick_Default";
	public string icon_asset = "UI_Icon";
	public string sound_asset_preload = "Sound_Preload";
	public string sound_asset_se = "Sound_SE";
	public string sound_asset_bgm = "Sound_BGM";
	public string sound_asset_voice = "Sound_Voice";
	public string sound_asset_character_voice = "Sound_CharacterVoice";
	public string sound_asset_se_defaultclip = "Sound_SE_Default";
}
