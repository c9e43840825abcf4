// The boot scene as the engine would load it from the project's scene file: the boot object with
// OnBoot and the objects that OnBoot's fields name, with the values that the code and its comments give.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static class BootScene
	{
		public const string Name = "Boot";

		/// <summary>
		/// Root of the api server; this machine unless the command line or GAME_API_ROOT names another.
		/// </summary>
		public static string ApiRoot = "http://127.0.0.1:8080/";

		/// <summary>
		/// Builds the scene's objects inactive, sets their fields, then wakes them, as a loaded scene is.
		/// </summary>
		public static OnBoot Build()
		{
			var root = new GameObject("OnBoot");
			root.SetActive(false);

			// OnBoot.hierarchyInit and GrowthPushStart activate these two, so they are saved inactive.
			var loadersetting = Child(root, "LoaderSetting", false).AddComponent<LoaderSetting>();
			var growthpush = Child(root, "GrowthPushManager", false).AddComponent<GrowthPushManager>();

			Settings(loadersetting);

			// The debug level on, as the title's debug switch turns it on (999) with the log, which starts
			// shown; a player built without the development flag reads 0 (LoaderSetting.Debug_LoadPrefab_Level).
			loadersetting.Debug_LoadPrefab_Level = 999;

			var urltarget = Child(root, "UrlTarget", true).AddComponent<UrlTarget>();
			urltarget.ApiRoot = ApiRoot;

			var onboot = root.AddComponent<OnBoot>();
			onboot.loadersetting = loadersetting;
			onboot.urltarget = urltarget;
			onboot.developPlayerSettings = Child(root, "DevelopPlayerSettings", true).AddComponent<DevelopPlayerSettings>();
			// One switch setting for each BattleCameraModeTypes value (Player).
			onboot.developPlayerSettings.battleCameraSwitchSettings = new List<BattleCameraSwitchSetting> { new BattleCameraSwitchSetting() };
			onboot.developPlayerSettings.cameraBlurSetting = new BlurSetting();
			onboot.developPlayerSettings.battleViewerSetting = new BattleViewerSetting();
			onboot.developPlayerSettings.battleCameraSetting = new BattleCameraSetting();
			onboot.developPlayerSettings.othersettings = new InspectorOtherSettings();
			onboot.developPlayerSettings.tipsSetting = new TipsSetting();
			onboot.developPlayerSettings.lobbyBaseUIPanelFader = new LobbyBaseUIPanelFader();
			onboot.growthpush = growthpush;
			// AndAppStart attaches AndAppManager here and activates it only when AndApp is used.
			onboot.andAppObject = Child(root, "AndApp", false);
			// ThreadActionManager runs the loaders' jobs on this object, which lives from the start.
			onboot.ApplicationThreadObject = Child(root, "ApplicationThreadObject", true);
			// The device back key (Escape) goes to the current state from here.
			root.AddComponent<MasterInputManager>();

			// The logo prefabs under Resources: one root prefab, and a layout for each of its three copies.
			onboot.ApplicationAwakePrefabPath = "ApplicationAwakePrefab";
			onboot.ApplicationAwakePrefabLayoutPath = "ApplicationAwakePrefabLayout";
			onboot.ApplicationAwakeCompanyLayoutPath = "ApplicationAwakeCompanyLayout";
			onboot.ApplicationAwakeLogoMask = "ApplicationAwakeLogoMask";

			root.SetActive(true);
			return onboot;
		}

		/// <summary>
		/// The values of the scene's LoaderSetting that the code reads.
		/// </summary>
		public static void Settings(LoaderSetting loadersetting)
		{
			// Index 1 is read on every platform (info_graphicPerform: 0 WebPlayer, 1 Android, 2 iPhone).
			loadersetting.graphicPerformanceSettings = new GraphicPerformanceSetting[] {
				new GraphicPerformanceSetting { patform = LoaderSetting_Method.Platforms.WebPlayer },
				new GraphicPerformanceSetting { patform = LoaderSetting_Method.Platforms.Android },
				new GraphicPerformanceSetting { patform = LoaderSetting_Method.Platforms.iPhone },
			};
			// The setting groups that the code reads; the scene holds each with its default values.
			loadersetting.mIMainframeUpdateTask = new IMainframeUpdateTaskSetting();
			loadersetting.setting_ScreenSize = new Setting_ScreenSize();
			loadersetting.assetBundleContentsStrings = new AssetBundleContentsStrings();
			loadersetting.setting_AssetBundleLoad = new Setting_AssetBundleLoad();
			loadersetting.setting_AssetBundleFilename = new Setting_AssetBundleFilename();
			loadersetting.setting_NguiParameter = new Setting_NguiParameter();
			loadersetting.setting_LogActivity = new Setting_LogActivity();
			loadersetting.setting_Debug_Flags = new Setting_Debug_Flags();
			loadersetting.dialogsetting = new Dialogsetting();
			// One resolution for each graphic quality (Low, Middle, High, God).
			loadersetting.ScreenResolutionSettings = new List<ScreenResolution.Setting> {
				new ScreenResolution.Setting(), new ScreenResolution.Setting(), new ScreenResolution.Setting(), new ScreenResolution.Setting(),
			};
		}

		static GameObject Child(GameObject parent, string name, bool active)
		{
			var go = new GameObject(name);
			go.SetActive(active);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
