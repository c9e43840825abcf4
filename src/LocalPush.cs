/*
 * Manages local notifications from a settings list stored as JSON in message text. Awake parses
 * the list and registers each push key with its notification id. App pause, quit and
 * CallResetLocalNotifications clear all scheduled notifications, then re-register the present-box
 * expiry notice when save data allows it and updateOpenedTime is set. The static nextOpenedTime
 * and updateOpenedTime are set elsewhere, and resuming the app clears updateOpenedTime. Entry 0 of
 * the settings supplies the message and push key for the stamina and present-box notices.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>ローカルプッシュを管理するクラス</summary>
public class LocalPush : SystemBase<LocalPush>
{
  /// <summary>ローカルプッシュ設定一覧</summary>
  [SerializeField]
  private LocalPushSetting[] setting;
  /// <summary>プレゼントボックス最高獲得可能保有期限時刻</summary>
  public static DateTime nextOpenedTime;
  /// <summary>プレゼントボックス最高獲得可能保有期限時刻を更新したかどうか</summary>
  public static bool updateOpenedTime;
  public static int maxLifeTime;
  public static bool CancelStaminaPushNotify;

  /// <summary>
  /// プレゼントボックス最高獲得可能保有期限通知必要なのかどうか
  /// </summary>
  public static bool IsNextContainerNotify
  {
    get
    {
      // Returns true whenever the save instance or its settings cannot be read.
      SaveGame saveInstance = LocationDefault<BackGroundFrame>.getSaveInstance();
      if (saveInstance == null)
        return true;
      Savedata_OtherSettings savedataOtherSettings = saveInstance.Read<Savedata_OtherSettings>();
      if (savedataOtherSettings == null)
        return true;
      return savedataOtherSettings.on_local_push;
    }
  }

  /// <summary>インスタンス初期化処理</summary>
  private void Awake()
  {
    string str = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "LocalPush.Setting");
    if (Messages.isError(LocationEntityBase<BackGroundFrame>.getInstance().transform, str))
    {
      Debug.LogError("Messages.isError \n{0}", (object) str);
    }
    else
    {
      try
      {
        // setting is assigned before the dictionary is built, so it stays filled even if the loop
        // below throws.
        this.setting = JsonMapper.ToObject<LocalPushSetting[]>(str);
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        foreach (LocalPushSetting localPushSetting in this.setting)
        {
          // Entries whose index is "end" are not registered. A repeated pushkey makes
          // Dictionary.Add throw; the catch logs it, and SetKeyPair and the helper's Awake are
          // skipped.
          if (!(localPushSetting.index == "end"))
            dictionary.Add(localPushSetting.pushkey, localPushSetting.pushid);
        }
        LocalNotificationHelper.SetKeyPair(dictionary);
        LocalNotificationHelper.Awake();
      }
      catch (Exception ex)
      {
        Debug.LogError("json mapper error! \n{0}", (object) ex);
      }
    }
  }

  /// <summary>
  /// アプリケーション一時中断処理
  /// </summary>
  /// <param name="pause">アプリケーションがポーズ状態かどうか</param>
  private void OnApplicationPause(bool pause)
  {
    // Notifications are cleared first on both pause and resume; on pause, the expiry notice is
    // then scheduled again if allowed.
    LocalNotificationHelper.ResetLocalNotifications();
    if (!pause)
    {
      // Clearing the flag on resume means the next pause re-registers only if nextOpenedTime is
      // updated again.
      LocalPush.updateOpenedTime = false;
    }
    else
    {
      if (!LocalPush.IsNextContainerNotify || !LocalPush.updateOpenedTime)
        return;
      this.LocalPushNextOpenContainer();
    }
  }

  /// <summary>
  /// アプリケーション終了処理
  /// </summary>
  private void OnApplicationQuit()
  {
    LocalNotificationHelper.ResetLocalNotifications();
    if (!LocalPush.IsNextContainerNotify || !LocalPush.updateOpenedTime)
      return;
    this.LocalPushNextOpenContainer();
  }

  /// <summary>
  /// ContextMenu makes this method callable from the component's menu in the Unity editor.
  /// </summary>
  [ContextMenu("LocalPushNotLoginNotify")]
  private void LocalPushNotLoginNotify()
  {
    if (this.setting == null)
    {
      Debug.LogError("LocalPush setting is Nothing@ setting : {0}", (object[]) this.setting);
    }
    else
    {
      foreach (LocalPushSetting localPushSetting in this.setting)
      {
        // Only entries with a positive day count schedule a notice for not logging in, each with
        // its own message and key.
        if (localPushSetting.day > 0)
          LocalNotificationHelper.NotDayLoginNotify(localPushSetting.notifyMsg, localPushSetting.day, localPushSetting.pushkey);
      }
    }
  }

  [ContextMenu("LocalPushNextContainer")]
  public void DebugLocalPushNextContainer()
  {
    this.LocalPushNextOpenContainer();
  }

  /// <summary>
  /// スタミナ最大時の通知
  /// </summary>
  public void LocalPushStaminaNotify(int time, bool check)
  {
    string str = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, this.setting[0].messagekey);
    // Skips when the message for entry 0 is empty; the notice itself uses notifyMsg, which is
    // formatted with day.
    if (str == string.Empty)
      return;
    LocalNotificationHelper.StaminaMaxNotify(this.setting[0].notifyMsg, time, this.setting[0].pushkey, check);
  }

  /// <summary>
  /// プレゼントボックス最高獲得可能保有期限通知登録
  /// </summary>
  public void LocalPushNextOpenContainer()
  {
    string str = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, this.setting[0].messagekey);
    if (str.IsNullOrEmpty())
      return;
    // A time already in the past is not scheduled.
    if (LocalPush.nextOpenedTime < DateTime.Now)
      return;
    LocalNotificationHelper.NextOpenedContainer(str, LocalPush.nextOpenedTime, this.setting[0].pushkey);
  }

  public void DebugLocalPushNextOpenContainer(DateTime time)
  {
    // Unlike LocalPushNextOpenContainer, this skips the past-time check and schedules at the given
    // time.
    string str = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, this.setting[0].messagekey);
    if (str.IsNullOrEmpty())
      return;
    LocalNotificationHelper.NextOpenedContainer(str, time, this.setting[0].pushkey);
  }

  public void CallResetLocalNotifications()
  {
    LocalNotificationHelper.ResetLocalNotifications();
    if (!LocalPush.IsNextContainerNotify || !LocalPush.updateOpenedTime)
      return;
    this.LocalPushNextOpenContainer();
  }
}
