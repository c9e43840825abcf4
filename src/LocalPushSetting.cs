/*
 * One JSON-deserialized notification entry; notifyMsg looks up messagekey formatted with day on
 * every read.
 */
using System;

[Serializable]
public class LocalPushSetting : ISetting
{
  /// <summary>通知キー</summary>
  public string pushkey;
  /// <summary>メッセージキー</summary>
  public string messagekey;
  /// <summary>未ログイン日数</summary>
  public int day;
  /// <summary>通知ID</summary>
  public int pushid;

  public string notifyMsg
  {
    get
    {
      return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, this.messagekey, (object) this.day);
    }
  }

  public LocalPushSetting()
  {
    // pushid stays 1 when the JSON omits it.
    this.pushid = 1;
  }
}
