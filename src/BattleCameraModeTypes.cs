/// <summary>
/// バトルカメラの種類. The number indexes DevelopPlayerSettings.battleCameraSwitchSettings; any
/// mode other than Player places the camera by its switch setting.
/// </summary>
public enum BattleCameraModeTypes
{
	Player = 0,		// プレイヤー追従
}
