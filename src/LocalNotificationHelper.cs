/*
 * Wraps PluginInterface local-notification calls, turning each string key into a numeric id
 * through the keyPair table and passing both on. EntryLocalNotification builds an
 * AndroidNotification with a fire time in UTC milliseconds since the Unix epoch and schedules it.
 * StaminaMaxNotify, NextOpenedContainer and NotDayLoginNotify only compute a fire time and
 * delegate to it. The key-to-id table is static and can be replaced by SetKeyPair, which changes
 * the ids used by later lookups and by ResetLocalNotifications.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalNotificationHelper
{

	const string notLoginOneDayNotifyKey = "notLoginOneDayNotifyKey";     //デイリー未ログインから1日後通知用キー
	const string notLoginThreeDayNotifyKey = "notLoginThreeDayNotifyKey"; //デイリー未ログインから3日後通知用キー
	const string notLoginSevenDayNotifyKey = "notLoginSevenDayNotifyKey"; //デイリー未ログインから7日後通知用キー
	const string notLoginFifteenDayNotifyKey = "notLoginFifteenDayNotifyKey"; //デイリー未ログインから15日後通知用キー
	const string staminaMaxNotifyKey = "staminaMaxNotifyKey";             //スタミナ回復完了通知用キー
    /// <summary>
    /// When set in a debug build, NotDayLoginNotify counts its day argument as minutes.
    /// </summary>
    static public bool NotificationCycleDebug = false;              //通知デバッグ用

    /// <summary>
    /// 押下した場合に起動を伴うキー
    /// </summary>
    static Dictionary<string, int> keyPair = new Dictionary<string, int>()
    {
    	{notLoginOneDayNotifyKey, 1},
        {notLoginThreeDayNotifyKey, 2},
        {notLoginSevenDayNotifyKey, 3},
        {notLoginFifteenDayNotifyKey, 4},
    	{staminaMaxNotifyKey, 5},
    };

    static bool initialized = false;
    /// <summary>
    /// DateTime subtraction ignores Kind, so EntryLocalNotification converts fireDate to UTC before
    /// subtracting this value.
    /// </summary>
    static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    ///<summary>
    /// 初期化関数：Awake
    /// </summary>
    public static void Awake()
    {
        // Only the first call does any work; the static flag makes every later call return at
        // once.
        if (initialized)
        {
            return;
        }

        int max = 0;

        foreach(var key in keyPair.Values)
    	{
            if (max > key) continue;
            max = key;
    	}

    	initialized = true;
    }

    ///<summary>
    /// リセット関数
    /// </summary>
    public static void ResetLocalNotifications()
    {
    	int count = keyPair.Count;

    	// Cancels every id in the current table, skipping the cancel call when the table is empty,
    	// and then always clears delivered notifications.
    	if(0 < count)
    	{
    		int[] keys = new int[keyPair.Count];
        	keyPair.Values.CopyTo(keys, 0);
        	PluginInterface.CancelAllLocalNotifications(keys);
    	}

        PluginInterface.ClearLocalNotifications();
    }

    ///<summary>
    /// 指定したキーが登録済みかどうか
    /// </summary>
    public static bool CheckScheduledNotification(string key)
    {
    	int id = GetKeyPairId(key);
        return PluginInterface.CheckScheduledNotification(key, id);
    }

    ///<summary>
    /// 発行されたイベントを取得する
    /// </summary>
    public static bool CheckReceivedNotification(string key)
    {
    	int id = GetKeyPairId(key);
        return PluginInterface.CheckReceivedNotification(key, id);
    }

    ///<summary>
    ///通知登録
    /// </summary>
    public static void EntryLocalNotification(string key, string data, string message, DateTime fireDate, LocalNotificationUnit.CalendarUnit repeat = LocalNotificationUnit.CalendarUnit.None)
    {
    	int id = GetKeyPairId(key);

        // Converting to UTC first makes the span from the epoch an absolute instant; for example,
        // 10 seconds past midnight on 1 January 1970 UTC gives alarmEpochTime 10000.
        fireDate = fireDate.ToUniversalTime();
        TimeSpan fireDateMillSeconds = fireDate - UNIX_EPOCH;

        AndroidNotification notification = new AndroidNotification();

        notification.id = id;
        notification.tag = key;
        notification.alarmEpochTime = (long)fireDateMillSeconds.TotalMilliseconds;
        // The title is the loader's product name, or null when LoaderSetting has no instance.
        notification.title = !LoaderSetting.instance ? null : LoaderSetting.instance.productName;
        notification.message = message;
        notification.sound = true;
        notification.data = data;
        // The CalendarUnit value is passed on as its underlying integer; None is the default for
        // every helper in this class.
        notification.repeatInterval = (int)repeat;

        PluginInterface.ScheduleLocalNotification(notification);
    }

    static int GetKeyPairId(string key)
    {
    	int id = 0;

    	// An unknown key is logged and mapped to id 0, which is outside the default table's ids 1
    	// to 5; callers still go on and use that id.
    	if(!keyPair.TryGetValue(key, out id))
    	{
    		Debug.LogError("failed EntryLocalNotification. not found key from.");
    		return 0;
    	}

    	return id;
    }

    ///<summary>
    ///指定した通知をキャンセルする
    /// </summary>
    public static void CancelLocalNotification(string key)
    {
    	int id = GetKeyPairId(key);
        PluginInterface.CancelLocalNotification(key, id);
    }

    ///<summary>
    ///送信ずみの通知データを取得
    /// </summary>
    public static string GetScheduledNotificationData(string key)
    {
        int id = GetKeyPairId(key);
        return PluginInterface.GetScheduledNotificationData(key, id);
    }

    ///<summary>
    ///受信済みの通知をクリアする
    ///</summary>
    public static void ClearReceivedNotifications()
    {
        PluginInterface.ClearLocalNotifications();
    }

    /// <summary>
	/// スタミナ完了通知
	/// </summary>
    public static void StaminaMaxNotify(string notifyMsg, double addtime, string key, bool check)
    {
        DateTime time;

        // With check true, the fire time is set 100 years ahead rather than addtime seconds from
        // now.
        if (check == true)
        {
            time = DateTime.Now.AddYears(100);
        }
        else
        {
            time = DateTime.Now.AddSeconds(addtime);
        }

        // All three scheduling helpers pass the same data string and no repeat interval.
        EntryLocalNotification(key, "dailyQuestValue", notifyMsg, time, LocalNotificationUnit.CalendarUnit.None);
    }

    public static void NextOpenedContainer(string notifyMsg, DateTime time, string key)
    {
        EntryLocalNotification(key, "dailyQuestValue", notifyMsg, time, LocalNotificationUnit.CalendarUnit.None);
    }

    /// <summary>
	/// 未ログイン時の通知(単体呼び出し用）
	/// </summary>
    public static void NotDayLoginNotify(string notifyMsg, int day, string key)
    {
        DateTime testtime;

        // Only a debug build with NotificationCycleDebug set uses minutes: day 3 then fires in 3
        // minutes instead of 3 days.
        if (Debug.isDebugBuild && NotificationCycleDebug)
        {
            //デバッグ用。日付をminuteとして扱う
            testtime = DateTime.Now.AddMinutes(day);
        }
        else
        {
            //本通知で使用する処理
            testtime = DateTime.Now.AddDays(day);
        }

        EntryLocalNotification(key, "dailyQuestValue", notifyMsg, testtime, LocalNotificationUnit.CalendarUnit.None);
    }

    public static void SetKeyPair(Dictionary<string, int> list)
    {
        // Stores the caller's dictionary itself, so later changes the caller makes to it affect
        // every lookup here.
        keyPair = list;
    }
}
