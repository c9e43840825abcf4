/*
 * Holds each team's list of build points and carries base-building between clients over Photon.
 * Build points register through AddBuildPoint, and the count and list getters read those lists.
 * SendPhotonSyncData turns a build into a pipe-separated message; for general bases it also keeps
 * the message in a cache that SendForceBuildGeneralBase can resend. ReceivePhotonSyncData,
 * registered in Awake, parses such a message and runs the build on the matching build point.
 * GetUnitUniqueID makes build-point ids, from list position offline or from a collision-checked
 * random value online.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;

/// <summary>
/// 全体ビルドポイント集計クラス
/// </summary>
public class BuildPointController : SystemBase<BuildPointController>
{
	/// <summary>
	/// Republic points go to the R list and every other team to the E list, as AddBuildPoint
	/// decides.
	/// </summary>
	[SerializeField] private List<BuildPoint> mBuildPointList_R = new List<BuildPoint>();
	[SerializeField] private List<BuildPoint> mBuildPointList_E = new List<BuildPoint>();

	/// <summary>
	/// 総大将ベース転送キャッシュ
	/// </summary>
	private List<string> mBuildGeneralBaseCache = new List<string>();
    
    public List<BuildPoint> GetBuildPointList_R()
    {
        return mBuildPointList_R;
    }

    public List<BuildPoint> GetBuildPointList_E()
    {
        return mBuildPointList_E;
    }

	/// <summary>
	/// Returns the live list, so callers see and can change the same cache this class resends.
	/// </summary>
	public List<string> BuildGeneralBaseCache
	{
		get { return mBuildGeneralBaseCache; }
	}





	/// <summary>
	/// 実行時
	/// </summary>
	void Awake()
	{
		// The serialized lists are emptied at start, so only build points registered at runtime
		// through AddBuildPoint are counted.
		this.mBuildPointList_R.Clear();
		this.mBuildPointList_E.Clear();

        // Without a PhotonController no receive callback is registered, so base builds from other
        // clients are not applied.
        if ( PhotonController.Instance != null ) {
            PhotonController.Instance.SetReceiveDataCallback( PhotonSyncDataType.BasePointSync, ReceivePhotonSyncData );
        }
	}

	/// <summary>
	/// ビルドポイントを追加する
	/// </summary>
	public void AddBuildPoint(BuildPoint _b)
	{
		if( _b.TeamTag == ChrDefine.UnitTeam.Republic ) {
			mBuildPointList_R.Add(_b);
		}
		else {
			mBuildPointList_E.Add(_b);
		}
	}

    /// <summary>
    /// Offline, the id is the target's position in its team list. A target not in the list gives
    /// IndexOf -1, which the cast turns into 4294967295.
    /// </summary>
    public uint GetUnitUniqueID( BuildPoint target, ChrDefine.UnitTeam team )
    {
        if ( PhotonController.IsOnline == false ) {
            return (uint)GetBuildPointList( team ).IndexOf( target );
        }

        // ユニットユニークIDを乱数から生成する
        uint uniqueId = (uint)UnityEngine.Random.Range( ( 1 << 4 ) - 1, ( 1 << 24 ) - 1 );
        uniqueId |= ( (uint)team ) << 28;
        uniqueId |= ( (uint)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID ) << 24;

        bool isAlreadyExist = false;

        // 同じIDを持つ基地があるかどうか確認する。
        if ( team == ChrDefine.UnitTeam.Republic ) {
            // The id is compared against the same team's bases already held by BaseController,
            // skipping null entries.
            for ( int i = 0 ; i < SystemBase<BaseController>.Instance.GetBaseList_R().Count ; ++i ) {
                if ( SystemBase<BaseController>.Instance.GetBaseList_R()[i] == null ) {
                    continue;
                }

                if ( SystemBase<BaseController>.Instance.GetBaseList_R()[i].UniqueID == uniqueId ) {
                    isAlreadyExist = true;
                    break;
                }
            }
        }
        else {
            for ( int i = 0 ; i < SystemBase<BaseController>.Instance.GetBaseList_E().Count ; ++i ) {
                if ( SystemBase<BaseController>.Instance.GetBaseList_E()[i] == null ) {
                    continue;
                }

                if ( SystemBase<BaseController>.Instance.GetBaseList_E()[i].UniqueID == uniqueId ) {
                    isAlreadyExist = true;
                    break;
                }
            }
        }

        // On a clash the method calls itself to draw a new random value, and it repeats until an
        // unused id comes up.
        if ( isAlreadyExist == true ) {
            // 新たな IDを求めて帰す
            return GetUnitUniqueID( target, team );
        }

        return uniqueId;
    }

    public List< BuildPoint > GetBuildPointList( ChrDefine.UnitTeam _teamtag )
	{
		if( _teamtag == ChrDefine.UnitTeam.Republic ) {
			return GetBuildPointList_R();
		}
		else {
			return GetBuildPointList_E();
		}
	}

    public static void ReceivePhotonSyncData( string[] parameters )
    {
        // Fields 1 to 5 are read, so at least six are needed; shorter arrays are logged and
        // ignored.
        if ( parameters.Length < 6 ) {
            PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Error, "内部データが壊れています。 Parameters:" + parameters.ToStringFull() );
            return;
        }

        try {
            // 基地配列を取得
            ChrDefine.UnitTeam team = MyRefretion.parseEnum<ChrDefine.UnitTeam>( parameters[1] );
            List<BuildPoint> baseList = SystemBase<BuildPointController>.Instance.GetBuildPointList( team );

            uint releasedPlayerId = uint.Parse( parameters[5] );


            // 巨大ゾイド設置権を開放
            if ( releasedPlayerId != uint.MaxValue ) {
                PlayerCore releasedCore = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore( releasedPlayerId );
                if ( releasedCore != null ) {
                    releasedCore.HaveGeneralElement = false;
                }
            }

            // 実際に建築する
            int idx = int.Parse( parameters[2] );
            // A bad index or an unparsable number throws here, and the catch below logs it instead
            // of letting it leave the callback.
            baseList[idx].ExecuteBuild( uint.Parse( parameters[3] ), int.Parse( parameters[4] ), false, LoadJsons_BattleDefineData.Data.LargeTelmerioBirthTime );
        }
        catch ( Exception e ) {
            PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Exception, e );
        }
    }

    /// <summary>
    /// Writes five pipe-separated fields: team, index, unique id, lane id and player id. For
    /// example, Empire, index 2, id 300, lane 1 and player 7 give 2|2|300|1|7.
    /// </summary>
    public static void SendPhotonSyncData( ChrDefine.UnitTeam _teamtag, int _laneid, int _idx, uint uniqueId, uint buildCharId, BaseController.eBuildType _buildType = BaseController.eBuildType.Base )
    {
        StringBuilder builder = new StringBuilder();

        // チーム
        int team;
        switch ( _teamtag ) {
            // Empire is sent as 2, and every other team, None included, as 1.
            case ChrDefine.UnitTeam.Empire: team = 2; break;
            default: team = 1; break;
        }
        builder.Append( team ).Append( "|" );

        // 添え字
        builder.Append( _idx ).Append( "|" );

        // uniqueId
        builder.Append( uniqueId ).Append( "|" );

        // レーン番号
        builder.Append( _laneid ).Append( "|" );

        // 所属プレイヤー ID
        builder.Append( buildCharId );

        // 総大将ベース転送キャッシュ対応
        if ( _buildType == BaseController.eBuildType.General ) {
            // General-base messages are also kept, so SendForceBuildGeneralBase can send them
            // again later.
            SystemBase<BuildPointController>.Instance.mBuildGeneralBaseCache.Add( builder.ToString() );
        }

        // ゲームサーバに送信
        PhotonController.Instance.SendSyncData( PhotonSyncDataType.BasePointSync, builder.ToString() );
    }

    /// <summary>
    /// ビルドポイントの数を取得する
    /// </summary>
    public int GetBuildPointCount( ChrDefine.UnitTeam _teamtag )
    {
        return GetBuildPointList( _teamtag ).Count;
    }

    /// <summary>
    /// ガジェットベースを除く ビルドポイントの数を取得する
    /// </summary>
    public int GetBuildPointCountWithOutGeneral( ChrDefine.UnitTeam _teamtag = ChrDefine.UnitTeam.None )
    {
        // None counts the Republic list, and only points whose BuildType is Base are counted,
        // which leaves general bases out.
        if ( _teamtag == ChrDefine.UnitTeam.None ) {
            _teamtag = ChrDefine.UnitTeam.Republic;
        }

        return GetBuildPointList( _teamtag ).Where( c => c.BuildType == BaseController.eBuildType.Base ).Count();
    }

	/// <summary>
	/// 総大将ベース強制保証
	/// </summary>
	public void SendForceBuildGeneralBase()
	{
		// With nothing cached, the method returns without clearing the player's
		// HaveGeneralElement.
		if ( !mBuildGeneralBaseCache.Any() )
			return;

		for ( int i = 0; i < mBuildGeneralBaseCache.Count(); ++i )
		{
			string parameter = mBuildGeneralBaseCache[i];
			if ( parameter.IsNullOrEmpty() )
				continue;

			PhotonController.Instance.SendSyncData( PhotonSyncDataType.BasePointSync, parameter );
		}
		// After the resend, the local player's general-element right is cleared and the cache
		// emptied, so a later call does not resend the same messages.
		SingletonByMonoBehaviour< ObjectPlayer >.Instance.PlayableChar.HaveGeneralElement = false;
		mBuildGeneralBaseCache.Clear();
	}
}
