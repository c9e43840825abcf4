using System;
using System.Collections.Generic;

public class LoadJsons_SetMissionData : ILoadJsonUserNlib<JsonData_SetMissionData , SetMissionData>
{
	public Action onError;
	public Action onFinish;

	/// <summary>
	/// ミッションタイプ
	/// </summary>
	public MissionType mission_type;
	/// <summary>
	/// クリアカウント
	/// </summary>
	public int clear_count;

	/// <summary>
	/// ミッションタイプ
	/// </summary>
	public enum MissionType
	{
		/// <summary>
		/// 1：デッキを作る
		/// </summary>
		TYPE_DECK_CREATE = 1,
		/// <summary>
		/// 2：訓練研究所を利用したか
		/// </summary>
		TYPE_TRAINING = 2,
		/// <summary>
		/// 3：モンスターを進化したか
		/// </summary>
		TYPE_EVOLUTION = 3,
		/// <summary>
		/// 4：モンスターをリミットブレイクさせたか
		/// </summary>
		TYPE_LIMITBREAK = 4,
		/// <summary>
		/// 5：モンスターのレベルを上げたか
		/// </summary>
		TYPE_CHARACTER_LV = 5,
		/// <summary>
		/// 6：モンスターを売却したか
		/// </summary>
		TYPE_CHARACTER_SELL = 6,
		/// <summary>
		/// 7：図鑑を見たか
		/// </summary>
		TYPE_LIBRARY = 7,
		/// <summary>
		/// 8：メモリー拡張したか
		/// </summary>
		TYPE_INVENTORY_EXTEND = 8,
		/// <summary>
		/// 9：カードボックスの上限まで引けたか
		/// </summary>
		TYPE_CHARACTER_GET = 9,
		/// <summary>
		/// 10：フレンド申請したか
		/// </summary>
		TYPE_FRIEND_REQUEST = 10,
		/// <summary>
		/// 11：フレンド数
		/// </summary>
		TYPE_FRIEND_NUM = 11,
		/// <summary>
		/// 12：ユーザーランク
		/// </summary>
		TYPE_USER_LV = 12,
		/// <summary>
		/// 13：エネミー撃破数
		/// </summary>
		TYPE_ENEMY_KNOCK_NUM = 13,
		/// <summary>
		/// 14：助っ人したか
		/// </summary>
		TYPE_HELPER = 14,
		/// <summary>
		/// 15：クエストを何回クリアしているか
		/// </summary>
		TYPE_QUEST_CLEAR = 15,
		/// <summary>
		/// 16：ポイントガチャ回したか
		/// </summary>
		TYPE_POINT_GACHA = 16,
		/// <summary>
		/// 17：ログインーしたか
		/// </summary>
		TYPE_LOGIN_COUNT = 17,
		/// <summary>
		/// 18：ギルドに加入したか
		/// </summary>
		TYPE_GUILD_JOIN = 18,
		/// <summary>
		/// 19：初心者ミッション
		/// </summary>
		TYPE_BEGINNER_MISSION = 19,
	}

	/// <summary>
	/// Posts type and clear_count to the mission data update API.
	/// </summary>
	public override string getMyApiName ()
	{
		return ApiTarget.Name.SetMissionData.ToString();
	}
	
	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var param = new Dictionary<string, object>();
		// The enum is sent as its integer, for example TYPE_QUEST_CLEAR is sent as 15.
		param.Add("type", (int)mission_type);
		param.Add("clear_count", clear_count);
		return param;
	}
	
	public override void OnLoad ()
	{
		if (onFinish != null)
		{
			// onFinish runs before base.OnLoad.
			onFinish();
		}
		
		base.OnLoad ();
	}
	
	/// <summary>
	/// base.OnError is not called, so this replaces its handling entirely. When onError is null, an
	/// error does nothing.
	/// </summary>
	public override void OnError (object message)
	{
		if (onError != null)
		{
			onError();
		}
	}
	
	protected override void setParamExtension (ref ISetting val)
	{
		base.setParamExtension (ref val);
	}
}
