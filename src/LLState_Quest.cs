/*
 * Loads the quest location, and from its load callback starts the quest asset bundles and the main
 * menu, while character loading runs in a coroutine. Static quest helpers are reset on entry and
 * on Close, which also clears the menu location and removes any battle manager. QuestCheckTelegram
 * carries a quest's ids and counters, and fields marked XmlIgnore stay out of XML serialization.
 */
using System;
using System.Linq;
using UnityEngine;

public class LLState_Quest : LLState_Base<Quest>
{
    public LLState_Quest(QuestCheckTelegram telegram){
        questtelegram = telegram;
        callback += () => {};
    }

    public static string loadingkey = "LLState_Quest.Execute";

    public QuestCheckTelegram questtelegram = null;

    /// <summary>
    /// The null checks come first, so the &amp;&amp; chain stops before reading a flag on a missing
    /// instance.
    /// </summary>
    public bool isProgressFinishAll(){
        return LocationEntityBase<Quest>.getInstance() != null && 
            LocationEntityBase<Quest>.getInstance().isProgressFinish &&
            LocationEntityBase<QuestMainMenu>.getInstance() != null && 
            LocationEntityBase<QuestMainMenu>.getInstance().isProgressFinish &&
            BattleTurnController.GetInstance() != null &&
            BattleTurnController.GetInstance().WaitstatusIsReady;
    }

    public override void Close(){
        base.Close();
        LocationEntityBase<QuestMainMenu>.ClearLocation();
        ResetGame();
        if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.gameObject.RemoveSelfImmediate();
    }

	/// <summary>
	/// Applies the battle render settings and turns off one-time unloading.
	/// </summary>
	public override void ExecutePreAction(){
        base.ExecutePreAction();
        LoadJsons_SceneRenderSettings.Set(SceneRenderSettings.keys.battle);
        AssetBundleDLFromXML.instance.ifOnetimeToUnload = false;
    }

    /// <summary>
    /// Set separately when the quest bundles and the character bundles finish, in either order.
    /// </summary>
    public bool isCharacterBundleLoaded;
    public bool isAssetBundleLoaded;
    
    /// <summary>
    /// The loading indicator shown here is not hidden in this method.
    /// </summary>
    public override void Execute(){
        LoadBase.isLoading(true, loadingkey);
        if(Account.IsTutorial)
            LoadBase.isLoadingTips(true, loadingkey, TipsData.typeCode.tutorial);
        ResetGame();
		// Makes sure a Savedata_OtherSettings record exists, storing a default one if none was
		// saved.
		System.Action onload_additive = () => {
            Debug.Log("quest .OnLoaded  ...{0}-{1}-{2}", questtelegram.mapid, questtelegram.partid, questtelegram.questid);
			var saveGame = LocationDefault<BackGroundFrame>.getSaveInstance();

			var setting = saveGame.Read<Savedata_OtherSettings>();
			if (setting == null) {
				setting = new Savedata_OtherSettings();
			}
			saveGame.Store(setting);
        };

        location_hundler = LocationEntityBase<Quest>.LoadLocation <LoadXmls_Questsetting>(
            () => {
                // callback is subscribed before onload_additive, so it runs first when OnLoaded
                // fires.
                LocationEntityBase<Quest>.getInstance().OnLoaded += callback;
				LocationEntityBase<Quest>.getInstance().OnLoaded += onload_additive;
                StartQuestMainMenu();
            }
        );
        location_instance = location_hundler.gameObject;
        // The Quest instance is read right after LoadLocation returns, so it must already exist at
        // that point.
        LocationEntityBase<Quest>.getInstance().state = this;
    }

    //------------
    // デバック日記 2015/8/29 追記
    // 以下の関数だが、Clearにあると
    // 遷移の瞬間にAssetBundleごとデストロイされるので、単体で呼ぶことにした。
    // Unload先にいろいろアタリやすい。
    private void StartQuestMainMenu(){
        string[] keys;

        // The tutorial uses its own asset list. Only names reach LoadFromKeys, and the main menu
        // loads after the bundles.
        if (Account.IsTutorial) {
            keys = AssetBundleDLFromXML.getAssetOnQuest_Tutorial().Select(c => c.name).ToArray();
        }
		else{
            keys = AssetBundleDLFromXML.getAssetOnQuest().Select(c=>c.name).ToArray();
        }
        AssetBundleDLFromXML.LoadFromKeys(keys,() => {
			isAssetBundleLoaded = true;
            LocationEntityBase<QuestMainMenu>.LoadLocation(() => {});
        },true, true);
        LocationEntityBase<Quest>.getInstance().StartCoroutine(APEvent_QuestMainMenu.waitCharacterLoad(() => {isCharacterBundleLoaded = true;}));
	}

    private void ResetGame(){
        APEvent_QuestMainMenu.Reset();
        ObjectCharacterTemp.Reset();
        if(ScreenMarkerController.Instance!=null) ScreenMarkerController.Instance.ResetMarkerInfo();
        Labeling.Reset();
    }
}

[Serializable()]
public class QuestCheckTelegram{
	public int mapid;
	public int partid;
	public int questid;
	public int type;
	public int deck_id = 0;//編集デッキID
    
    public float magnification;
    [System.Xml.Serialization.XmlIgnore]public MyUtility.CryptFloat Encmagnification = new MyUtility.CryptFloat(0f);

    public bool onclear;
    public int coinCount_org;
    [System.Xml.Serialization.XmlIgnore]public MyUtility.CryptInt coinCount = new MyUtility.CryptInt(0);
    public int turnCount=1;
    public int passingCount;

    public QuestStartResult QuestStartResultData = new QuestStartResult();

    [System.Xml.Serialization.XmlIgnore]
    public UserProfile mProfileLevelUpBefore;
    public int quest_level;

    public int wavebosscount;
    public int wavebossdead;
    public int waveturnCount = 1;
    [System.Xml.Serialization.XmlIgnore]public MyUtility.CryptInt boss_damage = new MyUtility.CryptInt(0);
    public bool isBattleViewer;
    public string selectCharacterName;


    public int[] freeDeck;
    /// <summary>
    /// True when freeDeck is null or empty.
    /// </summary>
    public bool isAllCharacter{
        get{return freeDeck == null || freeDeck.Length == 0;}
    }
    public int boss_damage_org;
    
    /// <summary>
    /// For example mapid 1, partid 2, questid 3 and type 0 give "1-2-3 (type: 0)".
    /// </summary>
    public override string ToString()
	{
		return string.Format("{0}-{1}-{2} (type: {3})", mapid, partid, questid, type);
	}
}
