/*
 * Holds the loader's configuration and serves it to the rest of the program, mostly through the
 * static `instance`, which resolves to `OnBoot.instance.loadersetting`. The static tables keyed by
 * `pathType` give, for each resource kind, a bundle name, a folder prefix and a format string used
 * to build remote or local resource names. Most properties forward to nested settings objects such
 * as `setting_AssetBundleLoad`, `setting_Debug_Flags` and `setting_NguiParameter`. Debug
 * properties are gated on `Debug.isDebugBuild`, so release builds read false, 0 or empty. `Init`
 * must run before `persistentDataPath` is read, because that cached path stays null until then.
 */
using System.Collections.Generic;

using UnityEngine;
using System;

/// <summary>
/// Derives from LoaderSetting_Method, whose static `urltarget_instance` supplies `serverCode` and
/// `CLIENT_VERSION` below.
/// </summary>
public class LoaderSetting : LoaderSetting_Method
{
    /// <summary>
    /// Values for `USE_THREAD_TYPES`; `none` is the first member, so it is also the enum's default
    /// (0).
    /// </summary>
    public enum THREAD_TYPES
    {
        none,
        LoadJsons,
        LoadJsonsNlib,
        LoadXmlStream,
        ILoadStreamingAssets,
        Logger,
        SaveGame,
        AssetBundleDLFromXML,
        AssetBundleCacheIO,
        MUTaskCallGC,
    }
    /// <summary>
    /// Created when the object is constructed; `instance_OfVALVORIA` returns whatever this field
    /// holds at the time of the call.
    /// </summary>
    public IActionsOfVALVORIA ClassActioinsOfVALVORIA = new ActioinsOfVALVORIA_es1416();
    /// <summary>
    /// Starts empty. A List does not reject duplicates, so the same thread type can appear more
    /// than once.
    /// </summary>
    public List<THREAD_TYPES> USE_THREAD_TYPES = new List<THREAD_TYPES>();


    /// <summary>
    /// Returned by `ASSETBUNDLE_DOWNLOAD_TIMING`, which reads it from `setting_AssetBundleLoad`.
    /// </summary>
    public enum AssetBundleDownloadTiming
    {
        LoginAtReload,
        LoginAtReady,
    }
    /// <summary>
    /// A const is copied into the assemblies that use it, so code compiled against the old value
    /// keeps that value until it is rebuilt.
    /// </summary>
    public const float audio_fadeout_time = 60f;

    /// <summary>
    /// Type of `Current_AssetBundleList_Name`, the list-name choice that sits beside the free-form
    /// `Current_AssetBundleList_NameString`.
    /// </summary>
    public enum AssetBundleListNameType
    {
        Common,
        Preload,
        Builtin,
        Debug,
        Release
    }

    public enum XmlKeys
    {
        content,
        elements,
        databind,
        item,
        basedir,
        decorat,
        assetbundle,
        wavetype,
        playerguide,
        guid,
        effects,
        renderindex,
    }

    /// <summary>
    /// Key for the five static tables below. Each table has an entry for all 15 members, so a new
    /// member must be added to every table, or an indexer lookup on it throws KeyNotFoundException.
    /// </summary>
    public enum pathType
    {
        Prefab,
        Scene,
        Xml,
        Messages,
        AssetBundleFromLocal,
        AssetBundleFromWWW,
        AssetBundleList_Of_WWW,
        AssetBundleList_Of_Local,
        Json,
        www,
        VSequence,
        VSequenceMessage,
        Quest,
        PrefabParts,
        AssetBundleListHub,
    }

    public AssetBundleListNameType Current_AssetBundleList_Name;
    /// <summary>
    /// `isUse_Current_AssetBundleList_NameString` is true for any non-empty value, including one
    /// made only of spaces.
    /// </summary>
    public string Current_AssetBundleList_NameString;

    bool On_Debug_Api_Custom_Use;
    public int Develop_ApiCustomize__Debug_WWW_Waitfor;
    public string Develop_ApiCustomize__TargetClassName;
    public bool USE_THREAD_ACTION;
    public bool USE_GCCOLLECT;
    /// <summary>
    /// Unlike a const, a static readonly string is read at run time, so dependent assemblies see a
    /// new value without being rebuilt.
    /// </summary>
    public static readonly string library_version = "1.0.3515";
    public string productName;
    public string APP_ID;
    public string bundleVersion;
    public string android_bundleIdentifier;
    /// <summary>
    /// Defaults to 60; a value set in the Inspector overrides this initializer.
    /// </summary>
    public int targetFrameRate = 60;


    [SerializeField]
    public int expirationDelay = -1;
   
    [SerializeField]
    public int maximumAvailableDiskSpace = -1;

    /// <summary>
    /// WWWが沈黙になる際の場合設定の時間で沈黙終了する
    /// /// </summary>
    public float ACCESS_API_TIMEOUT = 15;
    /// <summary>
    /// www API 실행이후 LoadingLoder 뜨기를 대기하는 시간
    /// 녹색 다이얼로그가 뜨기가 기다리는 시간이 보다 짧으려면 경우, loadingLoader 에 수정 필요
    /// </summary>
    public float LOADING_DIALOG_TIME = 0.5f;

    public string LOG_DATA_VERSION = "1406100001";
    public string SAVEGAME_ACCOUNT = "1403190005";
    public string SAVEGAME_VERSION = "1403190005";


    public string COPYRIGHT_STRING = string.Empty;
    /// <summary>
    /// Resource path that `getDefaultFont` passes to `FactoryPrefab.Load` the first time the font
    /// is read and no font is cached.
    /// </summary>
    public string DefaultFont = "UI/Fonts/FOT-NewRodinPro-B";
    /// <summary>
    /// A .NET custom format: four-digit year, month, day, then a 24-hour hour (HH) and minutes,
    /// which gives 12 digits with no separators.
    /// </summary>
    public string Webview_DateFormat = "yyyyMMddHHmm";
    /// <summary>
    /// Cache for `getDefaultFont`. If a font is assigned here in the Inspector, the getter returns
    /// it and never loads `DefaultFont`.
    /// </summary>
    [SerializeField]
    Font _getDefaultFont;

    /// <summary>
    /// Excluded from serialization, so it is null in every new session until `Init` or the
    /// `persistentDataPath` setter assigns it.
    /// </summary>
    [NonSerialized]
    string _persistentDataPath;
    #region DEFINES
    #region Load StreamingAssets
    /// <summary>
    /// Editor 내에서 StreamingAssets를 읽어올 것인가?
    /// </summary>
    public bool Debug_LoadStreaming = false;
    /// <summary>
    /// Companion flag to `Debug_LoadStreaming` in the StreamingAssets debug group.
    /// </summary>
    public bool Debug_LoadStreaming_LargeString = false;
    /// <summary>
    /// 필터 옵션
    /// </summary>
    public LoadStreaming_Exclusion_Type Debug_LoadStreaming_Filter = LoadStreaming_Exclusion_Type.FilterFile;
    /// <summary>
    /// Type of `Debug_LoadStreaming_Filter`, which defaults to `FilterFile`; `None` is the enum's
    /// zero value.
    /// </summary>
    public enum LoadStreaming_Exclusion_Type
    {
        None,

        FilterFile,

        FilterServer,
    }
    #endregion

    #region Load Prefab
    /// <summary>
    /// Backing field for `Debug_LoadPrefab_Level`. The getter returns 0 in non-debug builds
    /// whatever is stored here, while the setter writes in any build, so a stored level only takes
    /// effect in debug builds.
    /// </summary>
    [SerializeField] int _Debug_LoadPrefab_Level = 0;
    /// <summary>
    /// DLFactory 사용하여 코드에서 프리팹을 읽어 오는 방식의 디버깅 레벨 설정
    /// 0: AssetBundle사용
    /// 1: LoadScenes, LoadPrefabs, StreamingAssets 사용
    /// 2: StreamingAssets 사용
    /// </summary>
    public int Debug_LoadPrefab_Level { get { return Debug.isDebugBuild ? _Debug_LoadPrefab_Level : 0; } set { _Debug_LoadPrefab_Level = value; } }

    /// <summary>
    /// Instance-level field. It is separate from the static `mainframe_update_task` array, which
    /// every LoaderSetting shares.
    /// </summary>
    public IMainframeUpdateTaskSetting mIMainframeUpdateTask;
    #endregion
    #endregion

    /// <summary>
    /// Nine of the 15 path types. It leaves out `www` and the five AssetBundle types, which are
    /// exactly the types whose `bundlename` entry is empty (the five) or that name the web endpoint
    /// (`www`).
    /// </summary>
    public static List<pathType> InAssetBundle = new List<pathType>() { pathType.Json, pathType.Messages, pathType.Prefab, pathType.PrefabParts, pathType.Scene, pathType.Xml, pathType.Quest, pathType.VSequence, pathType.VSequenceMessage };
    /// <summary>
    /// `readonly` fixes only the reference; the list's contents can still be added to or removed at
    /// run time.
    /// </summary>
    public static readonly List<string> loadfromlocal_bundlename = new List<string>() { "UI_Preload" };
    /// <summary>
    /// Maps ten text-asset names to the same "UI_Preload" bundle that `loadfromlocal_bundlename`
    /// lists. A collection initializer calls Add, so a repeated key would throw when the class is
    /// first initialized.
    /// </summary>
    public static readonly Dictionary<string, string> textasset_bundlename = new Dictionary<string, string>() { 
    {"Message_BackGroundFrame", "UI_Preload"},
    {"Message_NameModify", "UI_Preload"},
    {"UriOfPrefab_BackGroundFrame", "UI_Preload"},
    {"UriOfPrefab_BootFrame", "UI_Preload"},
    {"UriOfPrefab_Takeover", "UI_Preload"},
    {"UriOfPrefab_NameModify", "UI_Preload"},
    {"UriOfPrefab_WebPageBanner", "UI_Preload"},
    {"UriOfPrefab_AndAppConnect", "UI_Preload"},
    {"LoadJsons_TipsData", "UI_Preload"},
    {"LoadJsons_CameraAspectSetting", "UI_Preload"}, };

    /// <summary>
    /// Six types, including `AssetBundleFromLocal` and `AssetBundleList_Of_Local`, so every member
    /// of `local_pathtype` is also a member of this list.
    /// </summary>
    public static List<pathType> www_pathtype = new List<pathType>() { 
        pathType.www, 
        pathType.AssetBundleFromWWW, 
        pathType.AssetBundleFromLocal,
        pathType.AssetBundleList_Of_WWW,
        pathType.AssetBundleList_Of_Local,
        pathType.AssetBundleListHub
    };
    /// <summary>
    /// Both members also appear in `www_pathtype`, so a type can match both lists at once.
    /// </summary>
    public static List<pathType> local_pathtype = new List<pathType>() 
    { pathType.AssetBundleList_Of_Local, pathType.AssetBundleFromLocal };
    /// <summary>
    /// Ten text-like types map to "Text_Default". The five AssetBundle types (FromLocal, FromWWW,
    /// both List types and ListHub) map to an empty string.
    /// </summary>
    public static Dictionary<pathType, string> bundlename = new Dictionary<pathType, string>() 
    {
        { pathType.Prefab, "Text_Default" },
        { pathType.Scene, "Text_Default" },
        { pathType.Xml, "Text_Default" },
        { pathType.Messages, "Text_Default" },
        { pathType.AssetBundleFromLocal, "" },
        { pathType.AssetBundleFromWWW, "" },
        { pathType.AssetBundleList_Of_WWW, "" },
        { pathType.AssetBundleList_Of_Local, "" },
        { pathType.Json, "Text_Default" },
        { pathType.www, "Text_Default" },
        { pathType.VSequence, "Text_Default" },
        { pathType.VSequenceMessage, "Text_Default" },
        { pathType.Quest, "Text_Default" },
        { pathType.PrefabParts, "Text_Default" },
        { pathType.AssetBundleListHub, "" }
    };
    /// <summary>
    /// Only `AssetBundleFromLocal` and `AssetBundleListHub` carry a folder prefix ("AssetBundle/");
    /// every other entry is empty.
    /// </summary>
    public static Dictionary<pathType, string> filepath = new Dictionary<pathType, string>() 
    {
        { pathType.Prefab, "" },
        { pathType.Scene, "" },
        { pathType.Xml, "" },
        { pathType.Messages, "" },
        { pathType.AssetBundleFromLocal, "AssetBundle/" },
        { pathType.AssetBundleFromWWW, "" },
        { pathType.AssetBundleList_Of_WWW, "" },
        { pathType.AssetBundleList_Of_Local, "" },
        { pathType.Json, "" },
        { pathType.www, "" },
        { pathType.VSequence, "" },
        { pathType.VSequenceMessage, "" },
        { pathType.Quest, "" },
        { pathType.PrefabParts, "" },
        { pathType.AssetBundleListHub, "AssetBundle/" },
    };
    /// <summary>
    /// Format strings with {0} as a prefix and {1} as a name. For example,
    /// string.Format(apiname[pathType.Prefab], "", "Title") gives "UriOfPrefab_Title". `Scene` uses
    /// no {1}, so that argument is ignored. `AssetBundleFromWWW` needs four arguments; passing
    /// fewer throws FormatException.
    /// </summary>
    public static Dictionary<pathType, string> apiname = new Dictionary<pathType, string>() 
    {
        { pathType.Prefab, "{0}UriOfPrefab_{1}" },
        { pathType.Scene, "{0}UriOfScene" },
        { pathType.Xml, "{0}UriOfXml_{1}" },
        { pathType.Messages, "{0}Message_{1}" },
        { pathType.AssetBundleFromLocal, "{0}{1}.unity3d" },
        { pathType.AssetBundleFromWWW, "{0}{2}/{3}/{1}.unity3d" },//{0} url {1} hss_concat  {2} version {3} platform
        { pathType.AssetBundleList_Of_WWW, "{0}AssetBundleList_{1}.xml" },
        { pathType.AssetBundleList_Of_Local, "{0}AssetBundleList_{1}.xml" },
        { pathType.Json, "{0}LoadJsons_{1}" },
        { pathType.www, "{0}index.php{1}" },
        { pathType.VSequence, "{0}Adv_{1}" },
        { pathType.VSequenceMessage, "{0}Txt_{1}" },
        { pathType.Quest, "{0}UriOfPrefab_{1}" },
        { pathType.PrefabParts, "{0}{1}" },
        { pathType.AssetBundleListHub, "{0}LoadXmls_{1}.xml" }
    };
    /// <summary>
    /// Local folder per type. `Quest` gets its own "UriOfQuest/" folder, while its file name in
    /// `apiname_local` still starts with "UriOfPrefab_".
    /// </summary>
    public static Dictionary<pathType, string> filepath_local = new Dictionary<pathType, string>() 
    {
        { pathType.Prefab, "UriOfPrefab/" },
        { pathType.Scene, "UriOfScene/" },
        { pathType.Xml, "UriOfXml/" },
        { pathType.Messages, "Message/" },
        { pathType.AssetBundleFromLocal, "AssetBundle/" },
        { pathType.AssetBundleFromWWW, "" },
        { pathType.AssetBundleList_Of_WWW, "AssetBundle/" },
        { pathType.AssetBundleList_Of_Local, "AssetBundle/" },
        { pathType.Json, "Json/" },
        { pathType.www, "" },
        { pathType.VSequence, "AdvSequence/" },
        { pathType.VSequenceMessage, "AdvText/" },
        { pathType.Quest, "UriOfQuest/" },
        { pathType.PrefabParts, "UriOfPrefab/" },
        { pathType.AssetBundleListHub, "AssetBundle/" },
    };
    /// <summary>
    /// Local counterparts of `apiname` with file extensions added: .xml for most types, .txt for
    /// Json and .unity3d for bundles. For example, string.Format(apiname_local[pathType.Json],
    /// "Json/", "Tips") gives "Json/LoadJsons_Tips.txt". The local `AssetBundleFromWWW` form uses
    /// only {0} and {1}, with no version or platform.
    /// </summary>
    public static Dictionary<pathType, string> apiname_local = new Dictionary<pathType, string>() 
    {
        { pathType.Prefab, "{0}UriOfPrefab_{1}.xml" },
        { pathType.Scene, "{0}UriOfScene.xml" },
        { pathType.Xml, "{0}UriOfXml_{1}.xml" },
        { pathType.Messages, "{0}Message_{1}.xml" },
        { pathType.AssetBundleFromLocal, "{0}{1}.unity3d" },
        { pathType.AssetBundleFromWWW, "{0}{1}.unity3d" },
        { pathType.AssetBundleList_Of_WWW, "{0}AssetBundleList_{1}.xml" },
        { pathType.AssetBundleList_Of_Local, "{0}AssetBundleList_{1}.xml" },
        { pathType.Json, "{0}LoadJsons_{1}.txt" },
        { pathType.www, "{0}index.php{1}" },
        { pathType.VSequence, "{0}Adv_{1}.xml" },
        { pathType.VSequenceMessage, "{0}Txt_{1}.xml" },
        { pathType.Quest, "{0}UriOfPrefab_{1}.xml" },
        { pathType.PrefabParts, "{0}{1}.xml" },
        { pathType.AssetBundleListHub, "{0}LoadXmls_{1}.xml" },
    };

    /// <summary>
    /// 따로 API 방식으로 프리팹을 부를 필요 없이 옛날 방식으로 Resource.Load 로 따로 읽어업을 프리팹 리스트
    /// 2013.06.29일 이전까지는 필요없이 오픈해 놓았으므로 옛날 방식의 자료를 참조하고자 하는 경우 이곳에서 Type을 지정한다.
    /// </summary>
    public static List<Type> playerguide_whitelist = new List<Type>() { typeof(BackGroundFrame), typeof(BootFrame), typeof(PlayerGuide), typeof(MonsterManager), typeof(OwnerProfileManager) };


    /// <summary>
    /// For example, string.Format with the event name "Open" gives "APEvent_Open".
    /// </summary>
    public static readonly string VALVORIAAttachEventName = "APEvent_{0}";//{0} EventName
    /// <summary>
    /// Static, so the four task objects are created once and shared by every LoaderSetting. The
    /// array order is the order in which the tasks are listed.
    /// </summary>
    public static IMainframeUpdateTask[] mainframe_update_task = new IMainframeUpdateTask[] { new MUTaskCheckState(), new MUTaskCheckQue(), new MUTaskCheckFps(), new MUTaskCallGC() };
    public static readonly int tryloop_max_try = 0; //(1 안해), 데이터 잠김시 응답 재시도 횟수
    /// <summary>
    /// string.Format(download_progress_format, 42) gives "Download ...42%".
    /// </summary>
    public static readonly string download_progress_format = "Download ...{0}%";

    #region AssetBundle Name
    /// <summary>
    /// 기본 번들이름인 Prefabs_Effect_mm_웹경로 표시용 버전.
    /// </summary>
    public static readonly string defaultbundle_effect = "Prefabs_Effect_mm_Default";
    #endregion
    #region AttatchAction Name
    /// <summary>
    /// The colon-prefixed names below are the keys of `AttatchActions`; changing one of these
    /// strings changes the key that code must look up.
    /// </summary>
    public static readonly string scene = ":LoadScenes";
    public static readonly string prefab = ":LoadPrefabs";
    public static readonly string xml = ":LoadXMLs";
    /// <summary>
    /// Not a key of `AttatchActions`; it is a plain panel-name string.
    /// </summary>
    public static readonly string panelname_common = "Common";
    #endregion
    /// <summary>
    /// Returns the same object as ClassActioinsOfVALVORIA. Replacing the field changes what this
    /// returns.
    /// </summary>
    public IActionsOfVALVORIA instance_OfVALVORIA { get { return ClassActioinsOfVALVORIA; } }


    public static readonly string locationroot = @"/*";//LoadPrefabs의 destpath 옵션에서 루트 표시.

    /// <summary>
    /// Static, so turning it on affects every reader process-wide; it defaults to off.
    /// </summary>
    public static bool AttatchActionsUse = false;
    /// <summary>
    /// Built from the readonly names above, mapping each name to the loader type it stands for
    /// (LoadScenes, LoadPrefabs, LoadXMLs).
    /// </summary>
    public static Dictionary<string, Type> AttatchActions = new Dictionary<string, Type>() 
    {
         { scene, typeof(LoadScenes) },{ prefab, typeof(LoadPrefabs) },{ xml, typeof(LoadXMLs) },
    };

    #region Screen Debuging
    public static readonly float sync_screen_size_interval = 0.1f;
    #endregion


    #region Ticker Debuging
    /// <summary>
    /// Vector3.right * 0.01 * -1 evaluates to (-0.01, 0, 0): a step of 0.01 along negative x.
    /// </summary>
    public static readonly Vector3 ticker_speed = Vector3.right * 0.01f * -1f;
    /// <summary>
    /// Time between ticker steps. It is paired with `ticker_speed`, which gives the per-step
    /// offset.
    /// </summary>
    public static readonly float ticker_time = 0.01f;
    public static readonly int ticker_repeat = 1;
    public static readonly float ticker_repeat_wait = 1f;
    public static readonly float ticker_start_wait = 0.75f;
    #endregion




    /// <summary>
    /// 스퀀스 체크의 주기
    /// </summary>
    public static float loader_sequence_check_interval = 0.5f;
    /// <summary>
    /// Static and not readonly, so any code can change this limit at run time for all readers.
    /// </summary>
    public static int ACCESS_CACHE_USE_MAX = 2;



    /// <summary>
    /// The expansion fields are plain serialized strings with no logic in this class.
    /// </summary>
    [SerializeField]
    public string expansion_mainVersion;
    [SerializeField]
    public string expansion_mainPackagePath;
    [SerializeField]
    public string expansion_mainPackageNonPath;
    [SerializeField]
    public string expansion_basicversion;
    [SerializeField]
    public string expansion_basicversion_GooglePlay;
    [SerializeField]
    public string expansion_filename;

    #region Screen
    /// <summary>
    /// Read without a null check by the `screen_*` properties further down.
    /// </summary>
    [Header("Screen")]
    public Setting_ScreenSize setting_ScreenSize;

    //AssetBundle
    #region AssetBundle
    [Header("AssetBundle")]
    public AssetBundleContentsStrings assetBundleContentsStrings;
    /// <summary>
    /// The asset-bundle properties below read this object's own field. `Builtin_Encryptkey` and
    /// `Builtin_Encryptnode` instead go through the static `instance` and check for null.
    /// </summary>
    public Setting_AssetBundleLoad setting_AssetBundleLoad;
    #endregion
    #region External Data Base
    [Header("External Data Base")]
    public bool USE_COLLIGION_MONITOR;
    /// <summary>
    /// Any non-empty string enables the name, including one made only of whitespace.
    /// </summary>
    public bool isUse_Current_AssetBundleList_NameString { get { return !string.IsNullOrEmpty(Current_AssetBundleList_NameString); } }
    #endregion
    #region Asset FileName
    [Header("Asset FileName")]
    public Setting_AssetBundleFilename setting_AssetBundleFilename;
    #endregion
    #region NGUI
    [Header("NGUI")]
    public Setting_NguiParameter setting_NguiParameter;
    #endregion
    #region Log
    [Header("Log")]
    public Setting_LogActivity setting_LogActivity;

    /// <summary>
    /// Goes through `instance` with no null check, so it throws when `OnBoot.instance` is missing.
    /// </summary>
    public static List<LoggerType> LogAvtivity { get { return instance.setting_LogActivity.LogAvtivity; } }
    /// <summary>
    /// `None` is the zero value, so it is the default for an unset LoggerType.
    /// </summary>
    public enum LoggerType
    {
        None,
        LOGIN,
        LOGOUT,
        QUIT,
        RESULTCODE,
        ERROR,
        WARNING,
        LOG,
        RECOVERACTION,
        ONCLICK,
        ONDOUBLECLICK,
        CHANGESTATE,
        TUTORIAL,
        BROKEN_SAVE,
    }

    #endregion
    #region Debug - Setting
    [Header("Debug")]
    public Setting_Debug_Flags setting_Debug_Flags;
    /// <summary>
    /// True only if the custom-API flag is on, a Develop_ApiCustomize instance exists, and its
    /// TargetClassName is empty or equals t.ToString(), which is the namespace-qualified type name.
    /// An empty TargetClassName therefore matches every type.
    /// </summary>
    public bool isApiDebug(Type t) { return Debug_Api_Custom_Use && Develop_ApiCustomize.instance && (string.IsNullOrEmpty(Develop_ApiCustomize.instance.TargetClassName) || Develop_ApiCustomize.instance.TargetClassName == t.ToString()); }
    /// <summary>
    /// `&amp;&amp;` short-circuits, so release builds return false without touching `instance`. In
    /// debug builds the flag comes from the static instance, not from `this`. The same pattern
    /// holds for the properties below.
    /// </summary>
    public bool Debug_Api_Custom_Use { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Api_Custom_Use; } }
    public bool Debug_Excep_GetResourceDownloadSignedUrl { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Excep_GetResourceDownloadSignedUrl; } }
    public bool Debug_Excep_AssetBundleList { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Excep_AssetBundleList; } }
    public bool Debug_Excep_AssetBundle_Cache { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Excep_AssetBundle_Cache; } }

    /// <summary>
    /// 한글파일의 경우 예외 코드
    /// FACTORYPREFAB(resourcepath).Excep();
    /// </summary>
    public bool Debug_Excep_FACTORYPREFAB { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Excep_FACTORYPREFAB; } }
    /// <summary>
    /// 받아들임 AssetBundle Error
    /// 1, 버전 요청없이 번들 로클오류가 일어나도, 해당 번들을 에셋 로컬로 부름.
    /// </summary>
    public bool Debug_Accept_AssetBundle_Error { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Accept_AssetBundle_Error; } }

    /// <summary>
    /// Release builds get string.Empty, the dungeon type getter returns 0, and the bool getters
    /// return false.
    /// </summary>
    public string Debug_Lobby_Awakestate { get { return Debug.isDebugBuild ? instance.setting_Debug_Flags.Debug_Lobby_Awakestate : string.Empty; } }
    public int Debug_Lobby_Awakestate_DungeonType { get { return Debug.isDebugBuild ? instance.setting_Debug_Flags.Debug_Lobby_Awakestate_DungeonType : 0; } }
    public bool Debug_Use_Lobby_Awakestate { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Use_Lobby_Awakestate; } }
    /// <summary>
    /// The setter writes the flag in any build, but the getter still reports false outside debug
    /// builds.
    /// </summary>
    public bool Debug_Use_DummyBattleStage
    { get { return Debug.isDebugBuild && instance.setting_Debug_Flags.Debug_Use_DummyBattleStage; } set { instance.setting_Debug_Flags.Debug_Use_DummyBattleStage = value; } }
    #endregion


    #region GraphicPerformances
    /// <summary>
    /// `graphicPerformanceSetting` reads index 1, so this array needs at least two elements, or
    /// that getter throws IndexOutOfRangeException.
    /// </summary>
    public GraphicPerformanceSetting[] graphicPerformanceSettings;
    /// <summary>
    /// Index 1 is fixed and does not depend on the running platform; `info_graphicPerform` labels
    /// that slot Android.
    /// </summary>
    public GraphicPerformanceSetting graphicPerformanceSetting { get { return graphicPerformanceSettings[1]; } }
    public string info_graphicPerform = "Platforms ...0: WebPlayer, 1: Android, 2: iPhone }";
    #endregion

    #region Etc Setting Age
    //Need Resolution Setting
    /// <summary>
    /// Resolution Setting time limit
    /// </summary>
    public Vector3 ScreenResolutionTimeSetting;
    /// <summary>
	/// Resolution Setting Value When Boot Application
	/// </summary>
    public Vector3 ScreenResolutionBootTime;
    #endregion

    /// <summary>
    /// Returns string.Empty, not null, when no url-target instance exists.
    /// </summary>
    public string serverCode { get { return LoaderSetting_Method.urltarget_instance ? LoaderSetting_Method.urltarget_instance.serverCode : string.Empty; } }

    public Dialogsetting dialogsetting;
    /// <summary>
    /// These three static flags default to false and are shared by every reader.
    /// </summary>
    public static bool SkipBootFrame;
    public static bool SkipAwakePrefab;
    public static bool SET_USE_ACCOUNT_MEMORY = false;

    public float DOWNLOAD_TIPS_INTERVAL = 4f;
    // <배너 시간 뜨기>

    public float BannerReloadInterval = 600;

    //코인
    //--CanUseAndApp--60초
    public float GachaReloadInterval = 60;

    public bool UseAndApp = true;
    public string AndAppClientId = "YOUR_ANDAPP_CLIENT_ID";
    //특정 시간 경과가 되면 AndAppConnect을 연결하도록 권장합니다
    // --CanUseAndApp--4초
    public float GachaRecommendInterval = 4;

    public List<ScreenResolution.Setting> ScreenResolutionSettings = new List<ScreenResolution.Setting>();

    #region AssetBundle Key
    /// <summary>
    /// These static keys dereference `instance` with no null check.
    /// </summary>
    public static string assetbundle_content_major_version { get { return instance.assetBundleContentsStrings.assetbundle_content_major_version; } }
    public static string assetbundle_content_cache_key { get { return instance.assetBundleContentsStrings.assetbundle_content_cache_key; } }
    public static string assetbundle_content_preloadid { get { return instance.assetBundleContentsStrings.assetbundle_content_preloadid; } }
    public static string assetbundle_content_builtinid { get { return instance.assetBundleContentsStrings.assetbundle_content_builtinid; } }

    public static string assetbundle_content_tutorialid { get { return instance.assetBundleContentsStrings.assetbundle_content_tutorialid; } }
    //Resource Download
    public static string assetbundle_content_id { get { return instance.assetBundleContentsStrings.assetbundle_content_id; } }
    public static string assetbundle_node { get { return instance.assetBundleContentsStrings.assetbundle_node; } }
    /// <summary>
    /// Null when there is no instance or `bundleVersion` is empty. Otherwise it joins the version
    /// and the platform name with one space: for version B and platform P the key is "B P".
    /// </summary>
    public static string assetbundle_listhub_key { get { return instance && !string.IsNullOrEmpty(instance.bundleVersion) ? instance.bundleVersion + " " + instance.current_platform.ToString() : null; } }
    #endregion
    #region AssetBundle Adapt Value
    #region KEEP_CACHEFILE
    /// <summary>
	/// 기본적으로 에셋의 로딩이 완료 된 후 만료에 유지됩니다.
    /// This data is kept in disk temporarily.
	/// </summary>
    public bool ASSETBUNDLE_KEEP_CACHEFILE { get { return setting_AssetBundleLoad.KEEP_CACHEFILE; } }

    /// <summary>
    /// Like the other asset-bundle properties here, this reads `setting_AssetBundleLoad` directly
    /// and throws if that object is unassigned.
    /// </summary>
    public bool ASSETBUNDLE_KEEP_NOCACHEFILE { get { return setting_AssetBundleLoad.KEEP_NOCACHEFILE; } }
    /// <summary>
	/// 파일 캐쉬를 삭제하는시간
	/// </summary>
    public float ASSETBUNDLE_DELETE_TIME { get { return setting_AssetBundleLoad.ASSETBUNDLE_DELETE_TIME; } }
    /// <summary>
	/// 파일 캐쉬를 체크하는 시간
	/// </summary>
    public float ASSETBUNDLE_CHECK_INTERVALTIME { get { return setting_AssetBundleLoad.ASSETBUNDLE_CHECK_INTERVALTIME; } }
    
    #endregion
    #region USING_ASSETBUNDLE
    public LoadAssetBundle.CreateFrom USING_ASSETBUNDLE_CREATEFROMTYPE { get { return setting_AssetBundleLoad.USING_ASSETBUNDLE_CREATEFROMTYPE; } }

    /// <summary>
	/// 컨텐츠가 없는 경우, 다운로드를 사용하여 사용할 것인가?
	/// </summary>
    public bool USING_ASSETBUNDLE_DLFROM_WWW { get { return setting_AssetBundleLoad.USING_DLFROM_WWW; } }
    /// <summary>
	/// 다운로드를 사용하여 사용할 컨텐츠가있는 경우, www를 통하지하게 오픈할것인가?
	/// </summary>
    public bool USING_ASSETBUNDLE_OPENFROM_WWW { get { return setting_AssetBundleLoad.USING_OPENFROM_WWW; } }
    /// <summary>
	/// AssetBundle 다운로드할 것인지 타이밍 조정
	/// </summary>
    public AssetBundleDownloadTiming ASSETBUNDLE_DOWNLOAD_TIMING { get { return setting_AssetBundleLoad.ASSETBUNDLE_DOWNLOAD_TIMING; } }
    public bool ASSETBUNDLE_isLoginAtReady { get { return setting_AssetBundleLoad.isLoginAtReady; } }
    public bool USE_HASH_OF_FILEPATH { get { return setting_AssetBundleLoad.USE_HASH_OF_FILEPATH; } }
    #endregion USING_ASSETBUNDLE

    public bool ASSETBUNDLE_USE_BACKGROUNDLOAD_ONBOOT { get { return setting_AssetBundleLoad.USE_BACKGROUNDLOAD_ONBOOT; } }

    public bool USING_ONETIME_CACHECLEAR { get { return setting_AssetBundleLoad.USING_ONETIME_CACHECLEAR; } }
    public float ClearWwwAssetCacheTime { get { return setting_AssetBundleLoad.ClearWwwAssetCacheTime; } }
    public int AssetBundleOnErrorRetry { get { return setting_AssetBundleLoad.AssetBundleOnErrorRetry; } }

    #region Set Thread Priority
    /// <summary>
    /// With `using UnityEngine` and no System.Threading import, ThreadPriority here resolves to
    /// UnityEngine.ThreadPriority.
    /// </summary>
    public ThreadPriority ASSETBUNDLE_PRIORITY_OF_WWW { get { return setting_AssetBundleLoad.PRIORITY_OF_WWW; } }
    public ThreadPriority ASSETBUNDLE_PRIORITY_OF_LOCAL { get { return setting_AssetBundleLoad.PRIORITY_OF_LOCAL; } }
    public ThreadPriority ASSETBUNDLE_PRIORITY_OF_CLEAR { get { return setting_AssetBundleLoad.PRIORITY_OF_CLEAR; } }
    #endregion
    /// <summary>
    /// The setter writes in any build; the getter reports true only in debug builds with the
    /// monitor flag on.
    /// </summary>
    public bool USE_ASSETBUNDLE_DOWNLOAD_MONITOR { get { return Debug.isDebugBuild && setting_AssetBundleLoad.USE_DOWNLOAD_MONITOR; } set { setting_AssetBundleLoad.USE_DOWNLOAD_MONITOR = value; } }

    /// <summary>
    /// Returns string.Empty when the instance or its load settings are missing, so callers never
    /// receive null from this getter.
    /// </summary>
    public string Builtin_Encryptkey { get { return instance && instance.setting_AssetBundleLoad != null ? instance.setting_AssetBundleLoad.Builtin_Encryptkey : string.Empty; } }
    public string Builtin_Encryptnode { get { return instance && instance.setting_AssetBundleLoad != null ? instance.setting_AssetBundleLoad.Builtin_Encryptnode : string.Empty; } }

    #endregion

    #region BundleFileName
    /// <summary>
    /// These static filename getters have no null check on `instance` or
    /// `setting_AssetBundleFilename`.
    /// </summary>
    public static string battleicon_asset { get { return instance.setting_AssetBundleFilename.battleicon_asset; } }
    public static string battleiconatlas_asset { get { return instance.setting_AssetBundleFilename.battleiconatlas_asset; } }
    public static string bg_asset { get { return instance.setting_AssetBundleFilename.bg_asset; } }
    public static string collider_asset { get { return instance.setting_AssetBundleFilename.collider_asset; } }
    public static string cutin_asset { get { return instance.setting_AssetBundleFilename.cutin_asset; } }
    public static string effect_asset { get { return instance.setting_AssetBundleFilename.effect_asset; } }
    public static string sound_asset_preload { get { return instance.setting_AssetBundleFilename.sound_asset_preload; } }
    public static string sound_asset_se { get { return instance.setting_AssetBundleFilename.sound_asset_se; } }
    public static string sound_asset_bgm { get { return instance.setting_AssetBundleFilename.sound_asset_bgm; } }
    public static string sound_asset_voice { get { return instance.setting_AssetBundleFilename.sound_asset_voice; } }
    public static string sound_asset_character_voice { get { return instance.setting_AssetBundleFilename.sound_asset_character_voice; } }
    public static string sound_asset_se_defaultclip { get { return instance.setting_AssetBundleFilename.sound_asset_se_defaultclip; } }


    #endregion

    #region NGUI_parameter
    /// <summary>
    /// These are instance properties, but they read through the static `instance`, not `this`.
    /// </summary>
    public bool NGUI_Default_WidgetAreStatic { get { return instance.setting_NguiParameter.NGUI_Default_WidgetAreStatic; } }
    public bool Ngui_allowMultiTouch { get { return instance.setting_NguiParameter.Ngui_allowMultiTouch; } }
    public int Ngui_Interval_OnHover { get { return instance.setting_NguiParameter.Ngui_Interval_OnHover; } }
    public int Ngui_Interval_OnPress { get { return instance.setting_NguiParameter.Ngui_Interval_OnPress; } }
    public int Ngui_Interval_OnSelect { get { return instance.setting_NguiParameter.Ngui_Interval_OnSelect; } }
    public int Ngui_Interval_OnClick { get { return instance.setting_NguiParameter.Ngui_Interval_OnClick; } }
    public int Ngui_Interval_OnDoubleClick { get { return instance.setting_NguiParameter.Ngui_Interval_OnDoubleClick; } }
    public int Ngui_Interval_Long_OnHover { get { return instance.setting_NguiParameter.Ngui_Interval_Long_OnHover; } }
    public int Ngui_Interval_Long_OnClick { get { return instance.setting_NguiParameter.Ngui_Interval_Long_OnClick; } }
    public int Ngui_Interval_Long_OnLongPress { get { return instance.setting_NguiParameter.Ngui_Interval_Long_OnLongPress; } }
    public int Ngui_Interval_Long_OnDrag { get { return instance.setting_NguiParameter.Ngui_Interval_Long_OnDrag; } }
    public float Ngui_UIPanel_FadeTime { get { return instance.setting_NguiParameter.UIPanel_FadeTime; } }
    #endregion
    #endregion


    #region SceneScreenObj
    /// <summary>
    /// True while `LoadBase.isLoading()` reports a load in progress.
    /// </summary>
    public static bool isNotGCollect { get { return LoadBase.isLoading(); } }
    /// <summary>
	/// 좌우 카메라에서 Texture2D의 삭제가 발생하는 시간까지 유지되는 메모리 용량입니다. 총 2배 유지됩니다.
	/// </summary>
    [SerializeField]
    int _keepMemorysizeMB = 10;
    /// <summary>
    /// A static accessor over the serialized field, with no null check.
    /// </summary>
    public static int keepMemorysizeMB { get { return instance._keepMemorysizeMB; } }
    [SerializeField]
    float _loadprefabMaxFrametime_re = 10.0f;
    public static float loadprefabMaxFrametime { get { return instance._loadprefabMaxFrametime_re; } }


    #region SET_SCREENOBJ_STATEMACHINE
    /// <summary>
    /// 앱 어프리케이션 구동시 최초 생성 이후 바로 파괴되지 않는
    /// 배상처럼 글로벌한 게임 오브젝트의 작동을 스레드 하는 역할을 합니다.
    /// </summary>
    public GameObject ApplicationThreadObject { get { return OnBoot.instance ? OnBoot.instance.ApplicationThreadObject : null; } }

    /// <summary>
    /// fps 조사 간격
    /// </summary>
    [SerializeField]
    float _check_fps_interval = 0.5f;
    /// <summary>
    /// Returns 0 instead of throwing when there is no instance, so a caller using this as a wait
    /// interval gets zero. The next two getters do the same.
    /// </summary>
    public static float check_fps_interval { get { return instance != null ? instance._check_fps_interval : 0; } }
    /// <summary>
    /// 상태 검사 인터벌
    /// </summary>
    [SerializeField]
    float _check_state_interval = 0.1f;
    public static float check_state_interval { get { return instance != null ? instance._check_state_interval : 0; } }
    /// <summary>
    /// gc 호출 시간 간격
    /// </summary>
    [SerializeField]
    float _check_gc_interval = 2f;
    public static float check_gc_interval { get { return instance != null ? instance._check_gc_interval : 0; } }


    /// <summary>
    /// 스크린 필터가 작동되는 시간
    /// </summary>
    [SerializeField]
    float _screenfilter_time = 0.2f;
    /// <summary>
    /// Unlike its neighbours, this getter has no null check and throws without an instance.
    /// </summary>
    public static float screenfilter_time { get { return instance._screenfilter_time; } }

    /// <summary>
    /// 로드씬 팩토리 지연시간 체크
    /// </summary>
    [SerializeField]
    float _loader_remove_latetime = 0.2f;
    /// <summary>
    /// Returns 0 when there is no instance.
    /// </summary>
    public static float loader_remove_latetime { get { return instance != null ? instance._loader_remove_latetime : 0; } }
    #endregion

    #endregion

    #region SET_SCENESETTING

    /// <summary>
    /// These read `setting_ScreenSize` on `this` without a null check.
    /// </summary>
    public bool screen_fit_height { get { return setting_ScreenSize.screen_fit_height; } }
    public bool screen_debuging { get { return setting_ScreenSize.screen_debuging; } }
    public UIRoot.Scaling screen_scalingStyle { get { return setting_ScreenSize.screen_scalingStyle; } }
    public int screen_manualHeight { get { return setting_ScreenSize.screen_manualHeight;  } }
    public int screen_manualWidth { get { return setting_ScreenSize.screen_manualWidth; } }

    /// <summary>
    /// Loads lazily: the first read loads `instance.DefaultFont` but stores the result in this
    /// object's cache. If the load returns null, the next read tries again.
    /// </summary>
    public UnityEngine.Font getDefaultFont
    {
        get
        {
            // Font is a Unity object, so `== null` is also true for a destroyed font, which causes
            // a reload.
            if (_getDefaultFont == null)
                _getDefaultFont = FactoryPrefab.Load<UnityEngine.Font>(instance.DefaultFont);

            return _getDefaultFont;
        }
    }

    #endregion


    #region PERSISTENT

    /// <summary>
    /// Null whenever OnBoot has no instance. The static getters above that skip a null check throw
    /// in that state.
    /// </summary>
    public static LoaderSetting instance { get { return OnBoot.instance ? OnBoot.instance.loadersetting : null; } }

    /// <summary>
    /// Runs in this order: platform setup first, then the path cache, then cache-folder cleanup. If
    /// AssetBundleCacheIO.init reads `persistentDataPath`, the path is already set at that point.
    /// </summary>
    public void Init()
    {
        InitPlatform();


        // After this line, the static `persistentDataPath` returns this value instead of null.
        _persistentDataPath = Application.persistentDataPath;
        // 저장되어있는 Ram 캐쉬 데이터들의 폴더정리.
        AssetBundleCacheIO.init();
    }

    #region Getset_PersistentDataPath
    /// <summary>
    /// The setter replaces the cached path for every reader of this static property.
    /// </summary>
    public static string persistentDataPath { get { return instance._persistentDataPath; } set { instance._persistentDataPath = value; } }//공개 불필요, 오픈시 문제 소지 항상 존재
    #endregion
    #endregion
    #region SET_LOGSETTING

    /// <summary>
    /// No null check, unlike `serverCode`; it throws when `urltarget_instance` is missing.
    /// </summary>
    public string CLIENT_VERSION { get { return LoaderSetting_Method.urltarget_instance.CLIENT_VERSION; } }
    #endregion

}
