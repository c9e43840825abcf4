/*
 * Drives online matchmaking as three coroutines, each of which ends by advancing the battle
 * process when it succeeds. MatchingStart asks the server for a room once per second, reconnects
 * Photon, creates the room, and waits until the room is full and every user is synced.
 * MatchingFinish has the host compare ping times and hand hosting to the fastest player.
 * RequestStartBattle has the host fetch member data and hand it to BattleConfig and the member
 * database. It reads the room saved in _RoomInfo, so MatchingStart must finish first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// マッチング画面のロジックを補助する
/// </summary>
public class MatchingController : SingletonByMonoBehaviour<MatchingController>
{
	/// <summary>
	/// Set from the room request in MatchingStart; RequestStartBattle reads its roomId.
	/// </summary>
	private BattleRoomInfo _RoomInfo;

	public BattleRoomInfo RoomInfo { get { return _RoomInfo; } }

	/// <summary>
	/// Each pass first checks for a cancel, then requests a room; if none is found it waits one
	/// second and tries again.
	/// </summary>
	public IEnumerator MatchingStart()
	{
		LoadJsons_GetRoomId loadJson;
		while ( true )
		{
			// IsOnlineBattle turns false when the player cancels, so a cancel made during the
			// one-second wait is caught at the start of the next pass.
			if ( !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle )
			{
				//キャンセルされたからマッチングを終了する
				MatchingDialog matchingDialog;
				if ( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle )
				{
					matchingDialog = LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().GetComponentInChildren<MatchingDialog>();
				}
				else
				{
					matchingDialog = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetComponentInChildren<MatchingDialog>();
				}

				if ( matchingDialog )
				{
					matchingDialog.CloseDialog(); //ダイアログを閉じてロビー画面に戻る
				}

				//マッチング画面をXボタンで終了することが可能なのでそれの対応
				SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync( BattleProcessStep.Dispose );
				yield break;
			}

			//ルーム探し
			loadJson = gameObject.ReAddingComponent<LoadJsons_GetRoomId>();
			// ReAddingComponent gives each pass a fresh request component, so an earlier result
			// cannot be read by mistake.
			loadJson.UserInventoryId = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.userInventoryId;
			loadJson.LargeInventoryId = ParameterUserProfile.OwnerProfile.useLargeInventoryId;	//	ロボット未装備ならここが0になるのでBattleMemberDataのコールバックで検知して弾く
			loadJson.SubPartsNum = ParameterUserProfile.OwnerProfile.useSubPilotId;
			loadJson.Rule_Id = SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId;

			ParameterUserProfile.OwnerProfile.useInventoryId = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.userInventoryId; //ルームに登録したインベントリーを覚えておく

			// Polls once per frame until the server replies.
			while ( !loadJson.isLoaded() )
			{
				yield return 0;
			}

			//ルームが取得出来なかったらエラーを通知して終了
			if ( loadJson.IsError )
			{
				MatchingDialog matchingDialog;
				if ( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle )
				{
					matchingDialog = LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().GetComponentInChildren<MatchingDialog>();
				}
				else
				{
					matchingDialog = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetComponentInChildren<MatchingDialog>();
				}

				if ( matchingDialog )
				{
					matchingDialog.CloseDialog(); //ダイアログを閉じてロビー画面に戻る
				}

				SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync( BattleProcessStep.Dispose );
				yield break;
			}

			// Leaves the loop only when a room was found; an error has already ended the coroutine
			// above.
			if ( !loadJson.IsNotFindRoom )
				break;

			//ルームが見つからない場合一定時間おいてからもう一度
			yield return new WaitForSeconds( 1f );
		}

		//ルーム以外にも取得しているので、メンバー他の情報はBattleConfigに持たせる
		_RoomInfo = loadJson.RoomInfo;

		// A reply with no room info ends the match with Dispose.
		if ( _RoomInfo == null )
		{
			SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcess( BattleProcessStep.Dispose );
			yield break;
		}

		// Any existing Photon session is closed and fully awaited before Initialize, so the new
		// session starts from a disconnected state.
		if ( PhotonController.IsDisconnected == false )
		{
			PhotonController.Instance.DisconnectServer();
			while ( PhotonController.IsDisconnected == false )
			{
				yield return 0;
			}
		}

		//photonが用意されるまで待つ
		while ( PhotonController.Instance == null )
		{
			yield return 0;
		}

		//Photonの使用準備
		PhotonController.Instance.Initialize( _RoomInfo.roomUserMaxCount );
		// A failed connection is routed to the battle error handler rather than handled here.
		PhotonController.Instance.OnConnectFail = SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByDisconnection;
		//Photonへのコネクト
		while ( PhotonController.ConnectState != PhotonController.PhotonConnectState.ConnectedToServer )
		{
			if ( !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle )
			{
				SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync( BattleProcessStep.DisconnectedPhoton );
				yield break;
			}
			yield return 0;
		}
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.ClearScreenMask();

		SingletonByMonoBehaviour<BattleProcessController>.Instance.InitializeReceiveData();

		// The room id and capacity both come from the server response.
		PhotonController.Instance.CreateRoom( _RoomInfo.roomId, _RoomInfo.roomUserMaxCount );

		//メンバーリストを人数確認用に準備
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.Initialize( _RoomInfo.roomUserMaxCount );

		//メンバーがそろうまで待つ
		while ( PhotonController.ConnectState != PhotonController.PhotonConnectState.Joined )
		{
			if ( !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle )
			{
				SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync( BattleProcessStep.DisconnectedPhoton );
				yield break;
			}
			yield return 0;
		}


		while ( true )
		{
			if ( !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle )
			{
				SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync( BattleProcessStep.DisconnectedPhoton );
				yield break;
			}

			// Waits for an exact match; for example, a capacity of 4 needs all 4 members present.
			if ( PhotonController.MemberCount == _RoomInfo.roomUserMaxCount )
			{
				break;
			}
			yield return 0;
		}


		while ( true )
		{
			if ( PhotonController.IsSyncAllUser )
			{
				break;
			}

			// Once the room is full, a member leaving before sync finishes is treated as a host
			// disconnection.
			if ( PhotonController.MemberCount < _RoomInfo.roomUserMaxCount )
			{
				//メンバーが抜けてしまった場合
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByHostDisconnection();
				yield break;
			}
			yield return 0;
		}
	
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress( BattleMemberDatabase.MemberProgress.MatchingFinish );

			
		SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();

		yield break;
	}

	public IEnumerator MatchingFinish()
	{
		// The callback is declared before it is assigned so the lambda can unsubscribe itself
		// after the first host switch. It marks SwitchedHost only while the process is still at
		// MatchingFinish.
		Action<PhotonPlayer> callback = null;
		callback = _ =>
		{
			if ( BattleProcessController.CheckProcess( BattleProcessStep.MatchingFinish ) )
			{
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress( BattleMemberDatabase.MemberProgress.SwitchedHost );
			}

			PhotonController.Instance.OnSwitchHost -= callback;
		};
		PhotonController.Instance.OnSwitchHost += callback;

		//従来だとこのチェックをする時点で、ホストが分かる状態になっていたが
		//PhotonのPIDネゴシエートを利用した場合、IsHostの正常な状態を取得する情報が無い
		//この後のスイッチハストの処理によって、ここに到達してから少し駆けてホストの正常な状態を通知できる様になる
		while ( !PhotonController.IsHost )
		{
			// Waits here until this client is the host.
			yield return 0;
		}

		if ( PhotonController.IsHost )
		{
			PhotonController.Instance.RequestPing();

			// Starts at int.MaxValue so the first valid ping replaces it; the loop keeps the
			// lowest RTT seen. For example, pings of 80, 30 and 50 pick the player at index 1.
			int maxRtt = int.MaxValue;
			//Ping比較するのに、とりあえず残るプレイヤー（自分自身）と比較しとく
			int fastPlayer = PhotonController.PlayerID;

			bool changedHost = false;

			while ( true )
			{
				if ( PhotonController.Instance.IsGotAllRTT() )
				{
					int i;
					for ( i = 0; i < PhotonController.MemberCount; ++i )
					{
						int currentRtt = PhotonController.Instance.GetPing( i );

						// A value of -1 means that ping has not arrived yet. Breaking leaves i
						// below MemberCount, so the outer loop retries on the next frame.
						if ( currentRtt == -1 )
						{
							//取れてないタイミングだった時はもう一度取れたタイミングまで待つ
							break;
						}

						if ( maxRtt > currentRtt )
						{
							maxRtt = currentRtt;
							fastPlayer = PhotonController.Instance.GetPlayer( i ).ID;
						}
					}

					// i reaches MemberCount only when every ping was read in this pass.
					if ( i == PhotonController.MemberCount )
					{
						//全員分RTTを確認出来たので抜ける
						break;
					}
				}
				yield return 0;
			}

			// A faster player takes over as host, and this client falls through to the wait below;
			// otherwise it advances now.
			if ( fastPlayer != PhotonController.PlayerID )
			{
				PhotonController.Instance.SetSwitchHost( fastPlayer );
				changedHost = true;
			}
			else
			{
				//自分の方が早いのでスイッチホストしない
				SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
				yield break;
			}

			
			if ( !changedHost )
			{
				//自分がホストのままだった場合処理を進める
				SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
				yield break;
			}

		}



		//ホストが落ちた場合用の対応受信待ち
		while ( PhotonController.IsOnline && 
			!SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressAllClear( BattleMemberDatabase.MemberProgress.SwitchedHost ) )
		{

			// Continues once every member reports SwitchedHost, or once Photon goes offline.
			yield return 0;
		}

		SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
		yield break;
	}

	/// <summary>
	/// Only the host sends the start request; other clients return without advancing.
	/// </summary>
	public IEnumerator RequestStartBattle()
	{
		if ( PhotonController.IsHost )
		{
			LoadJsons_StartBattle loadJson = gameObject.ReAddingComponent<LoadJsons_StartBattle>();
			loadJson.RoomId = _RoomInfo.roomId;
			// Photon player names are sent as the member ids.
			loadJson.SetMemberIds(
				PhotonController.PlayerList.Select( p => p.name ).ToArray()
			);

			// Casts to the interface to reach isLoaded, then polls it every frame.
			while ( !( (ILoadJsonUserNlib<LitJson.JsonData, BattleMemberList>)loadJson ).isLoaded() )
			{
				yield return 0;
			}

			// メンバー情報が取れなかったら途中で抜ける

			var companyDatas = loadJson.GetAll();
			// With no data the coroutine ends without calling NextProcess, so the process does not
			// advance.
			if ( companyDatas == null || companyDatas.Count == 0 )
			{
				yield break;
			}
			
			// どれでもいいので適当に取る
			var companyData = companyDatas.First();

			var memberData = companyData.Value.roomMemberList;
			foreach ( var bmd in memberData )
			{
				// Copies the shared repair item onto each member before the list is stored.
				bmd._RepairItemData = companyData.Value.repairItem;
			}

			// Applies the response to BattleConfig before the member list is set and the process
			// advances.
			SingletonByMonoBehaviour<BattleConfig>.Instance.AdaptationResponse( companyData.Value );

			SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetMemberDataList( companyData.Value.roomMemberList );
			SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
		}
	}
}
