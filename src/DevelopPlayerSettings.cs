/*
 * Holds developer settings that Unity serializes and shows in the Inspector: the
 * DevelopPlayerSettings MonoBehaviour plus the [System.Serializable] groups BattleViewerSetting
 * and WelComeLoginBonusSetting. Other code reaches it through the static instance property. That
 * property returns OnBoot.instance.developPlayerSettings, or null when OnBoot.instance is missing
 * or destroyed, as tested by Unity's Object bool conversion. backupid keeps its serialized value
 * until Init copies the device identifier into it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BattleViewerSetting
{
	/// <summary>
	/// Eight entries, matching BattleDefine._maximum_player_number. The initializer is only the
	/// default: Unity replaces serialized fields with values saved in the scene or prefab.
	/// </summary>
	public int[] entries = new int[]{
										100001,
										100001,
										100001,
										100001,
										100001,
										100001,
										100001,
										100001,
									};

	//これ以下は別に編集しなくていい
	public List<int> listentries = new List<int>();
}

[System.Serializable]
public class WelComeLoginBonusSetting
{
	public bool Debug_Production_Check = false;



	public bool Debug_History_Call = false;
	public string Production_SE = string.Empty;
	public string Dialog_Default_Button = "閉じる";

	public string Debug_Assetbundle = string.Empty;
	public string Debug_Prefabname = string.Empty;

	public string Debug_Dialog_Title = string.Empty;
	public string Debug_Dialog_Message = string.Empty;
	public string Debug_Dialog_Button = string.Empty;
}


/// <summary>
/// 外部設定ファイル：開発者
/// </summary>
public class DevelopPlayerSettings : MonoBehaviour
{
    public int Default_Lobby_Character = 401440016;     //ホームに表示するキャラクターのデフォルトユニットID
    /// <summary>
    /// A '/'-separated path of child names down the hierarchy, the form Transform.Find accepts.
    /// </summary>
    public string lobby_character_focus_node = "Y_null/X_j1/hip_j3/waist_j4/breast_j5/neck_j6/head_j7";
	public int questId;
    public bool isRadialBlur;

    public bool isTouchMotions = true;
    public List<MotionTag> homeTouchMotions = new List<MotionTag>
    { MotionTag.ATK_01
    , MotionTag.HOWL
    };

    public WelComeLoginBonusSetting welcomeLoginBonusSetting;
    public BlurSetting cameraBlurSetting;
    public ModelLodSetting modelLodSetting;
    public BattleViewerSetting battleViewerSetting;
    public BattleCameraSetting battleCameraSetting;
    public List<BattleCameraSwitchSetting> battleCameraSwitchSettings;
    public AudioClilpSettingDefine audioClilpSettingDefine;
    public InspectorOtherSettings othersettings;
    public TipsSetting tipsSetting;
    public LobbyBaseUIPanelFader lobbyBaseUIPanelFader;
    public string backupid;

    /// <summary>
    /// Call this before reading backupid; it overwrites any value set in the Inspector.
    /// </summary>
    public void Init()
    {
        backupid = SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// DevelopPlayerSettingsのシングルトンインスタンスを取得する。
    /// </summary>
    public static DevelopPlayerSettings instance { get { return ! OnBoot.instance ? null : OnBoot.instance.developPlayerSettings; } }
}
