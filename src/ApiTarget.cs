using UnityEngine;
using SimpleJSON;
/*
 * 
 * API定義リスト
 * 
 */
public class ApiTarget
{
	/// <summary>
	/// Entries up to PhotonDisconnectLog take implicit values 0 to 119 in declaration order. Blank
	/// lines and section comments do not restart the count. Inserting or removing a member above
	/// changes the number of every later member. Any stored or transmitted numeric value would then
	/// change meaning.
	/// </summary>
	public enum Name
	{
		Login,                              //ログイン
		CreateAccount,                      //ユーザー作成
		FixCreateAccount,                   //ユーザー作成完了通知
		GetGameInfo,                        //ゲーム情報取得
		NotifyStatusAll,                    //アプリステータス通知
		GetUserData,                        //ユーザー情報取得
		GetPresent,                         //プレゼントボックス情報取得
		GetPresentBoxData,                  //プレゼントBOX情報取得（一部抜粋）
		GetFriendRequestData,               //フレンドリクエストBOX情報取得（一部抜粋）
		GetNewsInfoData,                    //お知らせ情報取得（一部抜粋）
		GetPartList,                        //編成リスト情報取得
		GetQuestList,                       //指定マップのクエストリスト情報を取得
		GetMapList,                         //マップリストを取得
		GetHelperList,                      //助っ人リスト情報取得
		GetLibraryData,                     //図鑑情報取得
		SearchUserFromUid,                  //ユーザー情報検索
		RequestFriend,                      //フレンド申請
		ReplyRequestFriend,                 //フレンド申請返答
		FriendRelease,                      //フレンド解除
		GetFriendList,                      //フレンドリスト情報取得
		GetInviteTopData,                   //招待画面トップ情報取得
		InviteUser,                         //ユーザー招待
		GachaMain,                          //ガチャ
		SetContainerUnlockTimer,            //コンテナ開放開始
		UnlockBattleContainer,              //バトルコンテナ開放
		GetGachaList,                       //ガチャリスト情報取得
		GetGachaPrizeList,                  //ガチャ景品リスト情報取得
		GetLibraryId,                       //ライブラリIDを取得
		GetBannerInfoData,                  //バナー情報取得
		GetCoopStageList,                   //協力プレイ可能ステージリスト情報取得
		GetTrainingStageList,               //修練場リスト情報取得
		StartQuest,                         //クエスト開始
		MatchingFriendRoom,                 //フレンドルームマッチング中ユーザーリスト取得
		StartBattle,                        //バトル開始
		StartBattleUserConfirm,             //フレンド対戦 バトル開始ユーザー確認
		EndQuest,                           //クエスト終了
		EndBattle,                          //バトル終了
		GetBattleResult,                    //バトル結果を取得
		GetBattleScore,                     //バトルスコアを取得
		GetQuestData,                       //クエスト情報を取得
		GetItemUserData,                    //アイテムユーザー情報取得
		ChangeNickName,                     //ニックネーム変更
		ChangeUserTitle,                    //称号変更
		RecoveryEnergy,                     //エネルギー回復
		ExtendInventory,                    //インベントリ拡張
		ExtendFriendBox,                    //フレンドBOX拡張
		PaymentApple,                       //Appleストア課金
		PaymentGoogle,                      //Googleプレイ課金
		GetPaymentProductList,              //アプリ課金商品リスト取得
		GetPaymentHistoryList,              //購入履歴取得
		GetPassBookData,                    //紋章BOX情報取得
		GetLoginBonus,                      //ログインボーナス取得
		GetShopProductList,                 //ショップ商品リスト取得
		BuyShopItem,                        //プレミアムショップ商品購入
		UseEffectItem,                      //効果アイテム使用
		StartTakeover,                      //引継ぎ開始処理
		EndTakeover,                        //引継ぎ終了処理
		GetMissionInfo,                     //ミッション進行状能取得
		SetMissionData,                     //ミッションデータ更新
		GetMissionPrize,                    //ミッション報酬受け取り
		GetMissionDetailInfo,               //ミッション達成状况取得
		SocialLinkage,                      //ソーシャル診断用データ登録
		GameSetting,                        //ゲーム設定
		ClientLogNotification,              //クライアントログ通知
		ClientShortLogNotification,         //クライアントログ通知(携帯端末用)
		GetApiEndpoint,                     //APIの接続先リストを取得
		/// <summary>
		/// GetServerTime is 66. The next block continues from 67 with no gap.
		/// </summary>
		GetServerTime,                      //ゲームサーバ時刻取得

		TuneUpInventoryLevel,               //ユニット強化
		TuneUpEquipmentLevel,               //装備スキル強化
		CombineInventory,                   //ユニット合成
		EvolveInventory,                    //ユニット進化
		GetCombineCampaign,                 //合成キャンペーン情報
		SellInventory,                      //インベントリ売却
		SetLockInventory,                   //インベントリお気に入り登録
		UpdateInventoryNewFlag,             //インベントリNewフラグ更新
		GetInventoryList,                   //インベントリリスト取得
		EquipInventoryParts,                //ユニット装備

		GetResourceDownloadSignedUrl,       //アセットバンドルのURL取得

		GetAllUserDataList,                 //全ユーザーデータ一覧取得
		ContinueQuest,                      //クエスト途中続行
		SetCooperation,                     //協力プレイ設定
		SellEquipment,                      //装備売却
		CombineEquipment,                   //装備合成
		GetEquipLibraryId,                  //装備ライブラリID取得
		SetLockEquipment,                   //装備ロック設定
		InitGame,                           //ゲーム初期化
		SetUserAcieveState,                 //ユーザー達成状態設定

		GetRoomId,                          //フレンド用ルームID取得
		GetPlayerScore,                     //プレイヤースコア取得API
		GetFriendRoomList,                  //ルームリスト取得API
		CreateFriendRoom,                   //ルーム作成API
		EnterFriendRoom,                    //ルーム入室API
		CheckFriendMatch,                   //マッチング確認API
		GetFriendRoomPlayerData,            //ルーム下のプレイヤー編成情報取得API
		SendViolationStats,                 //不正発覚時の統計情報送信


		GetReceivableBattleResult,          //バトル結果受け取り
		GetQuestContinueCount,              //クエスト続行回数
		GetLimitMission,                    //期間限定ミッション
		GetShopItemList,                    //アイテム商品リスト取得

		ChangeMainInventory,                // 編成Zoidsをメインに登録
		ChangeInventorySkin,                // 編成Zoidsにスキンを登録

		SetStampSetting,                    //ゲーム内のスタンプ使用可能設定変更
		PlayScenario,                       //シナリオ終了の登録
		EndTutorial,                        //チュートリアル終了の登録
		EndTraining,                        //トレーニングデータ終了登録

		GetEventUserData,                   //イベント用ユーザデータ取得
		GetRankingList,                     //ランキングデータ取得API
		GetEventRewardInfo,                 //イベント報酬取得API
		RecoveryEventBattlePoint,           //イベント用挑戦権回復処理


		//引継ぎ用API
		Login2,                             //ログイン
		/// <summary>
		/// The takeover variants are separate members with their own values (Login2 is 109). They
		/// are not aliases of Login and the others.
		/// </summary>
		CreateAccount2,                     //ユーザー作成
		FixCreateAccount2,                  //ユーザー作成完了通知
		EndTakeover2,                       //引継ぎ終了処理
		CheckTakeover,                      //引継ぎが有効か確認

		//アンドアップ用API
		AndAppLogin,                        //アンドアップ用ログイン
		CreateConnectCode,                  //コードを生成
		ConnectStartToApp,                  //アンドアップ接続開始を連絡
		PaymentAndapp,                      //アンドアップ専用決済
		GetAndAppCodeData,                  //アンドアップコード情報取得

		/// <summary>
		/// PhotonDisconnectLog is 119, the last implicit value. One more implicit member above
		/// makes this 120. C# allows that without error, so it would quietly share a value with
		/// DebugQuestAllClear.
		/// </summary>
		PhotonDisconnectLog,                //切断ログ登録

		//デバッグ機能
		DebugQuestAllClear = 120,                           //【デバッグ用】全クエストクリア
		/// <summary>
		/// Values 120 to 137 are pinned explicitly, so they stay fixed however the implicit block
		/// above changes. Not every member in this range is a debug call.
		/// </summary>
		DebugUserDataMax = 121,                             //【デバッグ用】ユーザーデータ最大化
		SetInventoryUserData = 122,						//【デバッグ用】インベントリユーザデータ設定
		SetPoint = 123,                                 //ポイント変更
		SetStamina = 124,                               //スタミナ変更
		ChangeLastLoginBonusDate = 125,                 //ログインボーナス受け取り日付変更
		ClearChallengeInfoData = 126,                   //クエスト挑戦回数初期化
		SetEquipmentUserData = 127,                        //【デバッグ用】装備ユーザデータ設定
		SetItemUserData = 128,                          //【デバッグ用】アイテムユーザデータ設定
		SetEvoMaterialUserData = 129,                     //【デバッグ用】進化素材ユーザデータ設定
		SetUserLevel = 130,                              //【デバッグ用】ユーザレベル設定
		DebugQuestPlayData = 131,                           //【デバッグ用】プレイ済みクエスト登録
		DebugWarsRoundData = 132,                           //【デバッグ用】ラウンドデータ任意設定
		DebugUserDataReset = 133,                             //ユーザデータ初期化
		GetClearTimeRankingList = 134,                       //撃破タイムランキング取得
		SetBattleContainer = 135,                   //バトルコンテナ設定
		SetCompensatePresent = 136,                     //補償プレゼント登録
		SetDebugFriendData = 137,                           //フレンドユーザ任意設定
	}
}
