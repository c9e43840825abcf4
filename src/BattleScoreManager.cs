/*
 * Keeps the battle score: per-team victory points and destroyed-base counters held in CryptInt,
 * per-team destroyed-player counts, and the local player's medals. Scoring methods add points on
 * this client and then broadcast "AddScore|team|score" on the VictoryPointSync channel. Start
 * registers ReciveSyncData for that channel, so other clients apply the same delta; ForcedSync
 * instead overwrites both totals. Point sizes come from a BattleDefineData setting that is loaded
 * lazily and cached. Assigning FinishReason runs JudgmentWinnerTeam, which turns the final
 * counters into a winner.
 */
using static LoadJsons_EndBattle;
using static MyUtility;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// バトルで使用するスコア情報を管理するクラス
/// </summary>
public class BattleScoreManager : SingletonByMonoBehaviour<BattleScoreManager>
{
	/// <summary> 同期データの要求情報を取得するクラス </summary>
	private enum SyncDataType
	{
		/// <summary>
		/// Sent as the first field after the channel header; receivers map it back by its int
		/// value, so the order here must match on every client.
		/// </summary>
		AddScore,
		ForcedSync,
	}

	[SerializeField]
	private int _PossessionMedal;         // 所持メダル数
	private int _NumberOfDestroyedRepublic; // 共和国側の破壊数
	private int _NumberOfDestroyedEmpire;   // 帝国側の破壊数
	/// <summary>
	/// -1 means the total has not been computed yet; any value of zero or more is a cached result.
	/// </summary>
	private int _TotalBattleStrength = -1;  // バトル戦力の合計

	// バトルスコア(装甲破壊状態)　クライアントで同期を取る必要あり
	private CryptInt _DestroyedRepublicBase = new CryptInt(0);    // 共和国側の破壊したベースの数
	private CryptInt _DestoryedEmpireBase = new CryptInt(0);      // 帝国側の破壊したベースの数
	private CryptInt _VictoryPointOfRepublic = new CryptInt(0);   // 共和国側の獲得スコア
	private CryptInt _VictoryPointOfEmpire = new CryptInt(0);     // 帝国側の獲得スコア
	private ChrDefine.UnitTeam _WinnerTeam;	//勝利したチームの番号
	private FinishReason _FinishReason;	//戦闘終了に至った理由

	/// <summary>
	/// Cached after the first successful lookup in GetScoreSetting.
	/// </summary>
	private BattleDefineData _ScoreSetting;

	/// <summary>
	/// 現在獲得しているメダル数を取得する
	/// </summary>
	public int Medal { get { return _PossessionMedal; } }
	/// <summary> 自分のチームの勝敗フラグを取得</summary>
	public ChrDefine.UnitTeam WinnerTeam
	{
		get { return _WinnerTeam; }
		set { _WinnerTeam = value; }
	}
	/// <summary> 戦闘終了へ至った理由を取得、設定する </summary>
	public FinishReason FinishReason
	{
		get { return _FinishReason; }
		// Every assignment re-runs the winner judgment, which can also rewrite the reason to Draw.
		set {
			_FinishReason = value;
			JudgmentWinnerTeam();
		}
	}
	/// <summary> 攻撃、破壊した共和国側のベースの数 </summary>
	public int DestroyedRepublicBase { get { return _DestroyedRepublicBase.Param; } }
	///<summary> 攻撃、破壊した帝国側のベースの数 </summary>
	public int DestoryedEmpireBase { get { return _DestoryedEmpireBase.Param; } }
	/// <summary>
	/// ルーム情報から取得したバトル戦力情報を計算して返す
	/// </summary>
	public int TotalBattleStrength {
		get {
			// Once computed, the sum is kept, so member data changed afterwards does not affect
			// it.
			if(_TotalBattleStrength >= 0) { return _TotalBattleStrength; }
			// Returns 0 without caching when no battle manager or member database exists, so a
			// later call can still compute the sum.
			if(!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() ||
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase == null)
			{ return 0; }
			if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
			{
				_TotalBattleStrength = 0;
				return 0;
			}
			BattleMemberData[] battleMembers = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberDatas();
			if(battleMembers == null) { return 0; }
			// Sums BattleStrength over the filled slots; example: members at 3000, 4000 and 5000
			// give 12000.
			_TotalBattleStrength = 0;
			foreach(var member in battleMembers)
			{
				if(member == null) { continue; }
				_TotalBattleStrength += member.BattleStrength;
			}
			return _TotalBattleStrength;
		}
	}

	/// <summary>
	/// 勝利ポイントから勝敗結果を決める
	/// </summary>
	private void JudgmentWinnerTeam()
	{
		// Only TimeUp and DisConnection set a winner; for any other reason _WinnerTeam keeps
		// whatever value it had, for example one set through WinnerTeam.
		switch (_FinishReason)
		{
			case FinishReason.TimeUp:
				// 協力プレイなら敵チームの勝利
				if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle)
				{
					_WinnerTeam = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam;
					break;
				}
				// 両チームの破壊されたベース数が同じ場合
				if (_DestoryedEmpireBase.Param == _DestroyedRepublicBase.Param)
				{
					if (_VictoryPointOfRepublic.Param == _VictoryPointOfEmpire.Param)
					{
						// 共和国のポイントと帝国のポイントが同じだった場合は引き分けにする
						_FinishReason = FinishReason.Draw;
						_WinnerTeam = ChrDefine.UnitTeam.None;
					
					}
					else if (_VictoryPointOfEmpire.Param > _VictoryPointOfRepublic.Param)
					{
						// 帝国側のポイントが共和国側のポイントより多い場合
						_WinnerTeam = ChrDefine.UnitTeam.Empire;
					}
					else {
						// 共和国側のポイントが帝国側のポイントより多い場合
						_WinnerTeam = ChrDefine.UnitTeam.Republic;
					}
				}
				// 共和国側のベースが多く破壊されていたら帝国側の勝利
				else if (_DestoryedEmpireBase.Param < _DestroyedRepublicBase.Param)
				{
					_WinnerTeam = ChrDefine.UnitTeam.Empire;
				}
				// 帝国側のベースが多く破壊されていたら共和国側の勝利
				else
				{
					_WinnerTeam = ChrDefine.UnitTeam.Republic;
				}
				break;
			// ユーザー切断の自チーム負け判定
			case FinishReason.DisConnection:
				// 通信切断したにもかかわらず自チームが勝利数表示を行わないように処理
				_WinnerTeam = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;
				// 協力プレイなら敵チームの勝ちに変更
				if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle)
				{
					_WinnerTeam = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam;
				}
				break;
		}
	}
	//得点設定を取得する
	private BattleDefineData GetScoreSetting()
	{
		// Returns null until the settings loader exists and reports it is loaded; every scoring
		// method treats null as "award nothing".
		if(ILoadJsonUserDefault<BattleDefineData>.GetInstance() == null || !ILoadJsonUserDefault<BattleDefineData>.GetInstance().isLoaded()) 
		{ return null; }
		if(_ScoreSetting != null) { return _ScoreSetting; }
		// Uses the first entry of the loaded settings.
		_ScoreSetting = ILoadJsonUserDefault<BattleDefineData>.GetInstance().GetAll().FirstOrDefault().Value;
		return _ScoreSetting;
	}

	/// <summary>
	/// 同期データを受け取るコールバック
	/// </summary>
	/// <param name="parameter"></param>
	private void ReciveSyncData(string[] parameter)
	{
		// Field 1 is the request type and fields 2 and 3 are team and score, or the Republic and
		// Empire totals for ForcedSync. A parse failure is logged and the rest of the message is
		// skipped.
		try
		{
			SyncDataType dataType = (SyncDataType)int.Parse(parameter[1]);
			ChrDefine.UnitTeam team;
			int score;
			switch (dataType)
			{
				// 破壊による得点更新リクエスト
			case SyncDataType.AddScore:
				team = (ChrDefine.UnitTeam)int.Parse(parameter[2]);
				score = int.Parse(parameter[3]);
				switch (team)
				{
				// 共和国側のポイント追加
				case ChrDefine.UnitTeam.Republic:
					// The delta is applied without sending anything back, so a received update is
					// never re-broadcast.
					_VictoryPointOfRepublic.Param += score;
					break;
				// 帝国側のポイント追加
				case ChrDefine.UnitTeam.Empire:
					_VictoryPointOfEmpire.Param += score;
					break;
				}
				// スコア更新を行う
				SingletonByMonoBehaviour<BreakTelmerioCountController>.Instance.UpdateScoreUI(team);
				break;
			// ポイント強制同期
			case SyncDataType.ForcedSync:
				// Replaces both totals with the sender's values instead of adding to them.
				_VictoryPointOfRepublic.Param = int.Parse(parameter[2]);
				_VictoryPointOfEmpire.Param = int.Parse(parameter[3]);
				// 帝国、共和国両方の表示を更新する
				SingletonByMonoBehaviour<BreakTelmerioCountController>.Instance.UpdateScoreUI(ChrDefine.UnitTeam.Republic);
				SingletonByMonoBehaviour<BreakTelmerioCountController>.Instance.UpdateScoreUI(ChrDefine.UnitTeam.Empire);
				break;
			}
		}
		catch (Exception er)
		{
			PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, er);
		}
	}

	/// <summary>
	/// 得点追加処理の同期データを送信し、他プレイヤーの端末にも得点追加処理を要求する
	/// </summary>
	/// <param name="team">スコアの追加対象となるチーム</param>
	/// <param name="score">追加するスコア</param>
	private void SendSyncData(ChrDefine.UnitTeam team, int score)
	{
		// Offline the local total still changed; only the broadcast is skipped.
		if (!PhotonController.IsOnline) { return; }
		PhotonController.Instance.SendSyncData(PhotonSyncDataType.VictoryPointSync, "{0}|{1}|{2}".Replacement((int)SyncDataType.AddScore, (int)team, score));
	}

	/// <summary>
	/// 撃破時に倒したプレイヤーが撃破したチームの得点を追加する
	/// </summary>
	/// <param name="team">倒したプレイヤーのチーム</param>
	private void AddVictoryPointWhenDestroyedPlayer(ChrDefine.UnitTeam team)
	{
		// バトルが存在しなかった場合は処理を行わない
		if(!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance()) { return; }
		// 協力プレイ・チュートリアルの場合は処理を行わない
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle ||
			SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle) { return; }
		// バトル参加メンバー情報から自分の戦力を計算して相手側の得点を追加する処理
		if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase == null) { return; }
		// The score is based on the local player's strength, so nothing is awarded until the local
		// slot is known.
		if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SelfData == null) { return; }
		if(GetScoreSetting() == null) { return; }
		int score = 0;
		float myBattleStrength =
			SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SelfData.BattleStrength; // 自分の戦力を取得
		int memberCount = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.BattleMemberCount; // 参加人数を取得
		// With a zero total, for example in a tutorial, the flat per-player value is used instead
		// of the proportional share.
		if(TotalBattleStrength == 0) 
		{
			score = GetScoreSetting().VictoryPointPlayerZoid;
		}
		// 「自分の戦力÷全員の戦力×参加人数×ポイント」で獲得する得点数を取得
		else score = Mathf.FloorToInt(myBattleStrength / TotalBattleStrength *
			memberCount * GetScoreSetting().VictoryPointPlayerZoid + BattleDefine.MathDelta);

		// 攻撃したチームが共和国側の場合、共和国側のポイントを追加
		switch (team)
		{
			case ChrDefine.UnitTeam.Republic:
				_VictoryPointOfRepublic.Param += score;
				break;
			// 攻撃したチームが帝国側の場合、帝国側のポイントを追加
			case ChrDefine.UnitTeam.Empire:
				_VictoryPointOfEmpire.Param += score;
				break;
		}
		SendSyncData(team, score);
	}

	/// <summary>
	/// 処理前に行うイベント呼び出し
	/// </summary>
	void Start()
	{
		// Offline there is no PhotonController, so no receive callback is registered.
		if(PhotonController.Instance == null) { return; }
		PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.VictoryPointSync, ReciveSyncData);
	}

	#region メダル
	//「_attacker」が「_target」にダメージを与えたら、メダルを追加する
	public void AddBoostMedal(CharacterCore _attacker, CharacterCore _target)
	{
		// Only hits made by the local playable character earn medals; other target types earn
		// none.
		if (!SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Equals(_attacker)) { return; }

		switch (_target.CharType)
		{
			case CharacterCore.CharacterType.Telmerio:	AddBoostMedal(BattleDefine.ZOIDSMEDAL_CRUSH_TELMERIO);	break;
			case CharacterCore.CharacterType.Soldier:
			case CharacterCore.CharacterType.General:
			case CharacterCore.CharacterType.Turret: AddBoostMedal(BattleDefine.ZOIDSMEDAL_CRUSH_SOLDIER); break;
		}
	}

	//渡された値を加算する
	public void AddBoostMedal(int _val)
	{
		_PossessionMedal += _val;

		// Clamps at BattleDefine.ZOIDSMEDAL_MAX_VALUE.
		if (_PossessionMedal > BattleDefine.ZOIDSMEDAL_MAX_VALUE) { _PossessionMedal = BattleDefine.ZOIDSMEDAL_MAX_VALUE; }
	}

	//渡された値を減算する（所持メダル数よりも高い場合は、使用できない）
	public void UseBoostMedal(int _val)
	{
		// An amount larger than the holding is ignored entirely; example: holding 30 and using 50
		// leaves 30, and the caller gets no signal.
		if (_PossessionMedal - _val < 0) { return; }

		_PossessionMedal -= _val;
	}

	//渡された値を設定する
	public void SetBoostMedal(int _val)
	{
		_PossessionMedal = _val;
		// Clamps the stored value to the range from 0 to ZOIDSMEDAL_MAX_VALUE.
		if (_PossessionMedal < 0) { _PossessionMedal = 0; }
		if (_PossessionMedal > BattleDefine.ZOIDSMEDAL_MAX_VALUE) { _PossessionMedal = BattleDefine.ZOIDSMEDAL_MAX_VALUE; }
	}
	#endregion

	#region 破壊済みユニット数
	//指定チームの破壊したプレイヤー総数を取得する
	public int GetDestroyedCount(ChrDefine.UnitTeam team)
	{
		switch (team)
		{
			case ChrDefine.UnitTeam.None: break;
			case ChrDefine.UnitTeam.Republic: return _NumberOfDestroyedRepublic;
			case ChrDefine.UnitTeam.Empire: return _NumberOfDestroyedEmpire;
		}
		// None and any other team return -1, while GetVictoryPoint returns 0 for them.
		return -1;
	}

	//指定チームの獲得しているポイントを取得する
	public int GetVictoryPoint(ChrDefine.UnitTeam team)
	{
		switch (team)
		{
			case ChrDefine.UnitTeam.Republic:
				return _VictoryPointOfRepublic.Param;
			case ChrDefine.UnitTeam.Empire:
				return _VictoryPointOfEmpire.Param;
			default: return 0;
		}
	}
	//チームの破壊したプレイヤー総数をカウントする
	public void CountUpDestroyedPlayer(ChrDefine.UnitTeam team)
	{
		// Counting stops once a finish reason is set, so kills after the battle end do not change
		// the score.
		if (FinishReason != FinishReason.None) { return; }
		// Points are awarded before the kill count is incremented.
		AddVictoryPointWhenDestroyedPlayer(team);
		switch (team)
		{
			case ChrDefine.UnitTeam.Republic: _NumberOfDestroyedRepublic++; break;
			case ChrDefine.UnitTeam.Empire: _NumberOfDestroyedEmpire++; break;
		}
		SingletonByMonoBehaviour<BreakTelmerioCountController>.Instance.UpdateScoreUI(team);
	}

	//撃破チームの破壊したソルジャー総数をカウントする
	public void CountUpDestroyedSoldier(ChrDefine.UnitTeam team)
	{
		// Awards a flat VictoryPointSmallZoid per kill, with no scaling by strength.
		if(GetScoreSetting() == null) { return; }
		// 協力プレイ・チュートリアルの場合は処理を行わない
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle ||
			SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle) { return; }
		// 「獲得ポイント数」を取得
		int score = GetScoreSetting().VictoryPointSmallZoid;

		// 破壊したチームが共和国側の場合、共和国側のポイントを追加
		switch (team)
		{
			case ChrDefine.UnitTeam.Republic:
				_VictoryPointOfRepublic.Param += score;
				break;
			// 破壊したチームが帝国側の場合、帝国側のポイントを追加
			case ChrDefine.UnitTeam.Empire:
				_VictoryPointOfEmpire.Param += score;
				break;
		}
		SendSyncData(team, score);
		SingletonByMonoBehaviour<BreakTelmerioCountController>.Instance.UpdateScoreUI(team);
	}

	/// <summary>
	/// ベースにダメージを与えた話の得点を加算する
	/// </summary>
	/// <param name="baseMaster">攻撃を受けたベース</param>
	/// <param name="damage">受けたダメージ</param>
	public void AddtPointByBaseMasterDamage(BaseCommon baseMaster, int damage)
	{
		// A null base throws even in co-op or tutorial battles, because this check runs first.
		if(baseMaster == null) { throw new ArgumentNullException("baseMaster is null"); }
		// 協力プレイ・チュートリアルの場合は処理を行わない
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle ||
			SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle) { return; }
		if(GetScoreSetting() == null) { return; }
		// Points are proportional to the share of the base's maximum HP dealt; example: 1000 × 250
		// damage / 5000 max HP = 50.
		int score = Mathf.FloorToInt(
			GetScoreSetting().VictoryPointBaseMaster * damage / baseMaster.MaxHitPoint);
		// Points go to the base's HostileTeam, not to the team that owns the base.
		switch(baseMaster.HostileTeam)
		{
			case ChrDefine.UnitTeam.Republic:
				_VictoryPointOfRepublic.Param += score;
				break;
			case ChrDefine.UnitTeam.Empire:
				_VictoryPointOfEmpire.Param += score;
				break;
		}
		SendSyncData(baseMaster.HostileTeam, score);
		SingletonByMonoBehaviour<BreakTelmerioCountController>.Instance.UpdateScoreUI(baseMaster.HostileTeam);
	}
			
	/// <summary> 
	/// チームの破壊したベースの総数をカウントする
	/// </summary>
	/// <param name="team">ベース破壊によるパラメータ変更を行うチーム</param>
	public void CountUpDestroyedBase(ChrDefine.UnitTeam team)
	{
		// Stops counting after the finish reason is set, and an unknown team returns before the
		// base icon is dimmed.
		if (FinishReason != FinishReason.None) { return; }
		switch (team)
		{
			case ChrDefine.UnitTeam.Republic:
				_DestroyedRepublicBase.Param += 1;
				break;
			case ChrDefine.UnitTeam.Empire:
				_DestoryedEmpireBase.Param += 1;
				break;
			default:
				return;
		}
		SingletonByMonoBehaviour<BreakBaseCountController>.Instance.DimBaseIcon(team);
	}
	#endregion
	
	/// <summary>
	/// フォーカス・なすエラーなどでスコアが違う場合などに手動での強制同期を行う処理
	/// </summary>
	public void ForcedSyncVictoryPoint()
	{
		// Sends this client's totals as they stand; receivers overwrite theirs with them, while
		// the sender's own totals are left as they are.
		PhotonController.Instance.SendSyncData(PhotonSyncDataType.VictoryPointSync, "{0}|{1}|{2}".Replacement((int)SyncDataType.ForcedSync, _VictoryPointOfRepublic.Param, _VictoryPointOfEmpire.Param));
	}
}
