/// <summary>
/// チュートリアル戦闘の武器設定. Master table read from Json/LoadJsons_TutorialWeaponSetting.txt.
/// </summary>
public class LoadJsons_TutorialWeaponSetting : ILoadJsonUserDefault<TutorialWeaponSetting>
{
}
