/*
 * Runs a stationary turret that, while in the SHOW state, picks the nearest valid player in range,
 * turns toward it and attacks. The owning client applies damage, death, state, position and target
 * changes and sends them over Photon as pipe-separated strings. Other clients apply those messages
 * in ReceiveSyncData. On death the turret waits for sync where needed and lets effects settle for
 * about a second. It then removes itself from TurretController and tells its TurretPoint, which
 * schedules the respawn.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// タレットのステータス
/// </summary>
[Serializable]
public class TurretCore : UnitCore
{
	/// <summary>死亡フラグ</summary>
	private const uint FLAG_DEATH = 2u;
	/// <summary>死亡開始フラグ</summary>
	private const uint FLAG_DEATH_START = 4u;
	/// <summary>死亡モーションを再生しないフラグ</summary>
	private const uint FLAG_DEATH_NO_MOTION = 512u;
	/// <summary>弾受け取り側でダメージを受け付けないフラグ</summary>
	private const uint FLAG_DAMAGE_REJECT = 268443650u;
	/// <summary>無敵フラグ</summary>
	private const uint FLAG_INVINCIBLE = 270540806u;
	/// <summary>ターゲットとして無効なフラグ</summary>
	private const uint FLAG_TARGET_INVALID = 2490886u;
	/// <summary>向きを変えないフラグ</summary>
	private const uint FLAG_NOT_ROTATE = 611846u;

	/// <summary>現在のマシン状態</summary>
	[SerializeField]
	protected eTurretState _TurretState = eTurretState.NONE;
	[SerializeField]
	protected CharacterUnit _TargetUnit;
	/// <summary>
	/// 高さ
	/// </summary>
	[SerializeField]
	public float _fieldHeiht;

	[SerializeField]
	public float _latentHeiht;

	[SerializeField]
	protected float _AttackTime;

	[SerializeField]
	protected float _LatencyTime;

	[SerializeField]
	protected float _ElapsedTime;

	/// <summary>
	/// Set on a non-owning client when a hit it received would bring HitPoint to zero or below.
	/// DeathCoroutine stops waiting for sync once this is true.
	/// </summary>
	[SerializeField]
	private bool _IsHitBullet = false;
	public TurretPoint Point { get; set; }
	public override PlayerCore TargetPlayer
	{
		get { return mTargetPlayer; }
		protected set
		{
			// A non-null value replaces the target and is sent even if it is the same player. A
			// null value is ignored when there is no target, and nothing is sent in that case.
			if (value != null)
			{
				mTargetPlayer = value;
			}
			else
			{
				if (mTargetPlayer == null)
				{
					return;
				}
				// ターゲットが解じょされた場合には攻撃ターゲットも解除します.
				if (AttackTarget != null && AttackTarget.UniqueID == mTargetPlayer.UniqueID)
				{
					AttackTarget = null;
				}
				mTargetPlayer = null;
			}

			// ターゲットの設定通知を送ります
			SendPhotonSyncData(PhotonSyncObject.SyncDataType.SetTarget, mTargetPlayer);
		}
	}
	public override CharacterType CharType
	{
		get { return CharacterType.Turret; }
	}

	public float LatentHeiht
	{
		get { return _latentHeiht; }
		set { _latentHeiht = value; }
	}
	public float FieldHeiht
	{
		get { return _fieldHeiht; }
		set { _fieldHeiht = value; }
	}
	public float LatencyTime
	{
		get { return _LatencyTime; }
		set { _LatencyTime = value; }
	}
	public float AttackTime
	{
		get { return _AttackTime; }
		set { _AttackTime = value; }
	}

	/// <summary>
	/// 生成時初期化処理
	/// </summary>
	protected override void Awake()
	{
		// Owner and attack target are cleared before base.Awake runs.
		mUnitOwner = null;
		AttackTarget = null;

		base.Awake();
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// SHOW is the only state in which UpdateMain does any work.
		_TurretState = eTurretState.SHOW;
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	/// <param name="_point">ダメージ</param>
	/// <param name="_downpoint">ダウンポイント</param>
	/// <param name="multiHit"></param>
	public override void OnDamage(int _point, int _downpoint = 0, bool multiHit = false, bool rev = false)
	{
		// When rev is true, both the reject flag and the online ownership check are skipped, but
		// the invincible flag below still applies.
		if (rev == false)
		{
			if (CheckChrFlag(FLAG_DAMAGE_REJECT))
			{
				return;
			}

			// オンラインモードかつ弾発射者が自分ではない場合
			if (PhotonController.IsOnline)
			{
				// A non-owning client applies no damage here and only records a predicted kill.
				// Example: HitPoint 30, _point 40 and Defense 5 give 30 - 35 = -5, so _IsHitBullet
				// is set.
				if (!IsNetCommunicateSelfPlayer())
				{
					// 死亡する予約ならそれを記憶しておく
					if (HitPoint - (_point - Defense) <= 0)
					{
						_IsHitBullet = true;
					}
					return;
				}
			}
		}
		if (CheckChrFlag(FLAG_INVINCIBLE)) return;

		CheckDown(_downpoint);

		// At least one point is always taken. Example: a _point of 0 or -3 becomes 1, so HitPoint
		// 10 drops to 9.
		int hit = _point;
		if (hit < 1)
		{
			hit = 1;
		}
		HitPoint -= hit;

		// ダメージなどの情報を送ります.
		if (HitPoint > 0)
		{
			// Only damage that leaves the turret alive is sent; a lethal hit is announced by the
			// Death message in DamageCoroutine instead. multiHit is sent as 0 or 1.
			SendPhotonSyncData(PhotonSyncObject.SyncDataType.Damage, _point, _downpoint, (multiHit == false ? 0 : 1));
		}

		StartCoroutine(DamageCoroutine(multiHit));
	}

	/// <summary>
	/// ダメージ処理
	/// </summary>
	/// <param name="multiHit"></param>
	/// <returns></returns>
	protected override IEnumerator DamageCoroutine(bool multiHit)
	{
		// One frame passes before the damage motion starts.
		yield return 0;
		//ダメージモーション
		Motion.PlayMotion(MotionTag.DAMAGE, false);
		// A multi-hit breaks out at once, so the death or recovery check runs without waiting for
		// the damage motion to finish.
		while (Motion.PlayMotionTag == MotionTag.DAMAGE)
		{
			if (multiHit == true) break;
			yield return 0;
		}

		//超過ダメージか、HP0になったなら
		//何かしらのダメージがきまっているなら
		if (gameObject != null && gameObject.activeInHierarchy == true)
		{
			// The death path runs when the turret is already dead or HitPoint is zero or lower,
			// and HitPoint is clamped to 0.
			if (IsDeath == true || HitPoint <= 0)
			{
				//死亡状態へ
				HitPoint = 0;
				//死亡モーションへ
				if (IsNetCommunicateSelfPlayer())
				{
					// Only the owner starts DeathCoroutine here. Other clients start it from the
					// Death message in ReceiveSyncData, because SendPhotonSyncData sends nothing
					// from a non-owner.
					if (CheckChrFlag(FLAG_DEATH_NO_MOTION) == false)
					{
						Motion.PlayMotion(MotionTag.DEATH, true);
						StartCoroutine(DeathCoroutine(true));
					}
					else
					{
						StartCoroutine(DeathCoroutine(false));
					}
				}
				// 死亡の通知を送ります
				SendPhotonSyncData(PhotonSyncObject.SyncDataType.Death);
			}
			else
			{
				// A surviving turret goes back to its down or standing motion unless the hit was a
				// multi-hit or the no-motion flag is set.
				if (multiHit == false && CheckChrFlag(FLAG_DEATH_NO_MOTION) == false)
				{
					SetMotionByStatusFlag();
				}
			}
		}
	}

	/// <summary>
	/// 状態フラグに合わせたモーションに戻す. A turret that is down stays in its down motion;
	/// otherwise it goes back to standing.
	/// </summary>
	private void SetMotionByStatusFlag()
	{
		if (CheckChrFlag(BattleDefine.CHR_FLAG_DOWN))
		{
			Motion.PlayMotion(MotionTag.DOWN, true);
			return;
		}
		Motion.StopMotionAll();
	}

	/// <summary>
	/// 死亡処理
	/// </summary>
	/// <param name="playAnime"></param>
	/// <returns></returns>
	protected override IEnumerator DeathCoroutine(bool playAnime)
	{
		// FLAG_DEATH_START stops a second call from running the sequence while one is already in
		// progress. It is cleared at the end, after FLAG_DEATH is set.
		if (CheckChrFlag(FLAG_DEATH_START))
		{
			// 死亡開始フラグが立っていたら処理を行いません
			yield break;
		}

		SetChrFlag(FLAG_DEATH_START);
		var waitTime = ChrDefine.SOLDIER_SYNC_WAIT;
		// A non-owner waits until a predicted kill has been recorded or SOLDIER_SYNC_WAIT of
		// battle time runs out, whichever comes first.
		if (!IsNetCommunicateSelfPlayer())
		{
			// 自分が動かしているプレイヤーが操作しているキャラクターではない場合には同期を待ちます
			while (_IsHitBullet == false)
			{
				waitTime -= TimeController.Instance.GetBattleDeltaTime();
				if (waitTime <= 0.0f)
				{
					break;
				}
				yield return 0;
			}
		}

		// スキル効果を消します.
		Status.RemoveEnchantAll();

		// 子要素のパーティクルが落ち着くのを待ちます
		yield return WaitDeathCoroutine();

		// 影のエフェクトを削除
		DestroyShadowEffect();
		// The order matters here: the turret leaves TurretController before FLAG_DEATH is set and
		// before its point is told to start the respawn wait.
		SystemBase<TurretController>.Instance.RemoveTurret(this);
		SetChrFlag(FLAG_DEATH);
		ClrChrFlag(FLAG_DEATH_START);

		// Hands off to TurretPoint.DestroyTurret, which puts the point into its WAIT state.
		ReserveRespown();
	}

	/// <summary>
	/// 死亡処理
	/// </summary>
	/// <param name="playAnime"></param>
	/// <returns></returns>
	protected override IEnumerator DeathCoroutineToRetry(bool playAnime)
	{
		// Runs the same sequence as DeathCoroutine: guard flag, optional sync wait, enchant
		// removal, settle delay, removal and respawn request.
		if (CheckChrFlag(FLAG_DEATH_START))
		{
			// 死亡開始フラグが立っていたら処理を行いません
			yield break;
		}

		SetChrFlag(FLAG_DEATH_START);
		var waitTime = ChrDefine.SOLDIER_SYNC_WAIT;
		if (!IsNetCommunicateSelfPlayer())
		{
			// 自分が動かしているプレイヤーが操作しているキャラクターではない場合には同期を待ちます
			while (_IsHitBullet == false)
			{
				waitTime -= TimeController.Instance.GetBattleDeltaTime();
				if (waitTime <= 0.0f)
				{
					break;
				}
				yield return 0;
			}
		}

		// スキル効果を消します.
		Status.RemoveEnchantAll();

		// 子要素のパーティクルが落ち着くのを待ちます
		yield return WaitDeathCoroutine();

		// 影のエフェクトを削除
		DestroyShadowEffect();
		SystemBase<TurretController>.Instance.RemoveTurret(this);
		SetChrFlag(FLAG_DEATH);
		ClrChrFlag(FLAG_DEATH_START);

		ReserveRespown();
	}
	private IEnumerator WaitDeathCoroutine()
	{
		float time = 0.0f;
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		while (true)
		{
			// Ends early when the battle has finished or TimeController is gone, and the caller
			// then goes straight on to cleanup.
			if (BattleSystemManager.IsBattleFinish)
			{
				yield break;
			}
			if (!TimeController.HasInstance())
			{
				yield break;
			}

			if (time > 1.0f)
			{
				break;
			}
			// Counts Unity's Time.deltaTime rather than the battle delta used elsewhere. Example:
			// steady 0.03 s frames give 0.99 after 33 frames and 1.02 after 34, so the loop exits
			// on the next check.
			time += Time.deltaTime;
			yield return wait;
		}
		yield break;
	}

	/// <summary>
	/// メイン処理
	/// </summary>
	protected override void UpdateMain()
	{

		// Call order matters: the search sets TargetPlayer, UpdateTarget copies it into
		// AttackTarget, and the turret then turns toward that target and attacks it. NONE and
		// BATTLE do nothing here.
		switch (_TurretState)
		{
			case eTurretState.SHOW:
				SearchHostilePlayer();
				UpdateTarget();
				UpdateRotate();
				UpdateAttack();
				break;
			default:
				break;
		}

	}

	/// <summary>
	/// ターゲットを検索
	/// </summary>
	protected override void SearchHostilePlayer()
	{
		// オンラインの場合、自分が操作しているキャラクターでない場合には探索しません
		if (!IsNetCommunicateSelfPlayer())
		{
			return;
		}

		var searchRad = SearchRadTelmerio;
		// 以前のターゲット最終確認
		if (TargetPlayer != null)
		{
			// Disturbance shrinks the range kept for the current target. Example: SearchRadTelmerio
			// 20 and disturbance 0.25 give 15.
			searchRad = searchRad * (1.0f - TargetPlayer.SearchTelmerioDisturbance);
			// 前回のターゲットが前回条件で有効か
			if (TargetPlayer.CheckChrFlag(FLAG_TARGET_INVALID))
			{
				// A flagged target is dropped first; an unflagged target is dropped when it is
				// outside the reduced range.
				TargetPlayer = null;
			}
			else if (!FindRangeInTargetController.IsTargetInRange(Transform.position, TargetPlayer, searchRad))
			{
				TargetPlayer = null;
			}
		}
		// 以前のターゲットがあれば処理しない。
		if (TargetPlayer != null)
		{
			return;
		}

		// Returns true to exclude a candidate. Flagged players are excluded, and so are players
		// outside SearchRadTelmerio reduced by that player's own disturbance.
		Func<PlayerCore, bool> invalidation = (PlayerCore player) =>
		{
			// 無効なターゲットなら対象外
			if (player.CheckChrFlag(FLAG_TARGET_INVALID))
			{
				return true;
			}
			// 妨害率を考慮した捜索距離を使います
			if (!FindRangeInTargetController.IsTargetInRange(Transform.position, player, SearchRadTelmerio * (1.0f - player.SearchTelmerioDisturbance)))
			{
				return true;
			}
			return false;
		};

		FindRangeInTargetController.Position = Transform.position;
		// Range takes searchRad, which stays reduced by the disturbance of a target dropped above.
		// With no previous target it is the full SearchRadTelmerio.
		FindRangeInTargetController.Range = searchRad;
		PlayerCore playerObj = null;
		if (FindRangeInTargetController.FindNearestTargetInRange(ref playerObj, SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(), invalidation))
		{
			// Setting TargetPlayer also sends the SetTarget sync through the property setter.
			TargetPlayer = playerObj;
		}
	}

	/// <summary>
	/// ターゲットの更新
	/// </summary>
	protected override void UpdateTarget()
	{
		// AttackTarget is rebuilt from TargetPlayer on each call, so an AttackTarget set by a
		// SetTarget message is replaced on the next SHOW update.
		AttackTarget = null;

		if (TargetPlayer != null)
		{
			AttackTarget = TargetPlayer;
		}
	}

	/// <summary>
	/// タレットの向きを更新する
	/// </summary>
	protected override void UpdateRotate()
	{
		// ターゲットを切っている場合には処理しない
		if (CheckChrFlag(FLAG_NOT_ROTATE))
		{
			return;
		}

		if (AttackTarget != null)
		{
			// The target's height is replaced with _fieldHeiht, so the aim point sits at field
			// height rather than at the target's own y.
			Vector3 moveDir = AttackTarget.transform.position;
			moveDir.y = _fieldHeiht;
			Transform.LookAt(moveDir);
		}
		else
		{
			if (TargetPlayer)
			{
				Vector3 moveDir = TargetPlayer.transform.position;
				moveDir.y = _fieldHeiht;
				Transform.LookAt(moveDir);
			}
		}
	}

	/// <summary>
	/// ポイントへの再配置予約.
	/// </summary>
	/// 自分が死んだ場合にポイントに自身の破壊を知らせます
	public void ReserveRespown()
	{
		// Nothing happens for a turret that has no point assigned.
		if (Point != null)
		{
			Point.DestroyTurret();
		}
	}

	/// <summary>
	/// 状態変更.
	/// </summary>
	public virtual void SetTurretState(TurretCore.eTurretState _state, bool rev = false)
	{
		// Setting the current state again does nothing and sends nothing. A non-owner changes
		// state only when rev is true, as SyncChangeState passes it.
		if (_TurretState == _state)
		{
			return;
		}
		if ((rev == false) && !IsNetCommunicateSelfPlayer())
		{
			return;
		}
		if (_state == eTurretState.SHOW)
		{
			// Entering SHOW sends height and yaw first, so receivers get the position before the
			// state change.
			SendPhotonSyncData(PhotonSyncObject.SyncDataType.Position);
		}
		SendPhotonSyncData(PhotonSyncObject.SyncDataType.ChangeState, _state);
		_TurretState = _state;
	}

	/// <summary>
	/// バトルのデータを送る.
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="args"></param>
	public override void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args)
	{
		if (!PhotonController.IsOnline)
		{
			return;
		}

		//プレイヤーが操作するキャラクターでない場合は送信しない
		if (IsNetCommunicateSelfPlayer() == false)
		{
			return;
		}

		// Each message is the numeric type, a pipe, then fields joined by pipes. Example: Damage
		// of 40 with down 2 and a multi-hit gives type|UniqueID|40|2|1|.
		var strBuilder = new System.Text.StringBuilder();
		strBuilder.Append((int)_type).Append("|");
		switch (_type)
		{
			// ************************** Damage **************************
			case PhotonSyncObject.SyncDataType.Damage:
				strBuilder.Append(UniqueID).Append("|");
				strBuilder.Append(args[0]).Append("|");
				strBuilder.Append(args[1]).Append("|");
				strBuilder.Append(args[2]).Append("|");
				break;

			// ************************** Death **************************
			case PhotonSyncObject.SyncDataType.Death:
				strBuilder.Append(UniqueID);
				break;

			// ************************** ChangeState **************************
			case PhotonSyncObject.SyncDataType.ChangeState:
				strBuilder.Append(UniqueID).Append("|");
				strBuilder.Append(args[0]);
				break;

			case PhotonSyncObject.SyncDataType.Position:
				strBuilder.Append(UniqueID).Append("|");
				// Height is written before yaw, which is the order SyncPosition reads them at
				// indices 3 and 4.
				double num = transform.position.y;
				num = MyUtility.ToRoundDown(num, 2);
				strBuilder.Append(num).Append("|");
				num = transform.rotation.eulerAngles.y;
				num = MyUtility.ToRoundDown(num, 0);
				strBuilder.Append(num).Append("|");
				break;
			case PhotonSyncObject.SyncDataType.SetTarget:
				strBuilder.Append(UniqueID).Append("|");
				{
					var target = args[0] as CharacterCore;
					if (target == null)
					{
						// A cleared target sends only the None type and no id, and receivers then
						// clear TargetPlayer.
						strBuilder.Append(CharacterCore.CharacterType.None);
					}
					else
					{
						strBuilder.Append(target.CharType).Append("|");
						strBuilder.Append(target.UniqueID);
					}
				}
				break;
			default:
				// Types without a case here are not sent.
				return;
		}

		PhotonController.Instance.SendSyncData(PhotonSyncDataType.TurretSync, strBuilder.ToString());
		return;
	}

	/// <summary>
	/// 同期通知を受け取る処理.
	/// </summary>
	/// <param name="_type"></param>
	/// <param name="parametar"></param>
	public override void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, string[] parametar)
	{
		// An empty array is ignored. Payload fields start at index 3 of the received array.
		if (parametar.Length == 0)
		{
			return;
		}
		switch (_type)
		{
			// ************************** Damage **************************
			case PhotonSyncObject.SyncDataType.Damage:
				SyncDamage(parametar);
				break;
			// ************************** Death **************************
			case PhotonSyncObject.SyncDataType.Death:
				HitPoint = 0;
				// With the no-motion flag set, the flag is cleared and FLAG_DEATH is set before
				// the death sequence runs without an animation.
				if (CheckChrFlag(FLAG_DEATH_NO_MOTION) == false)
				{
					Motion.PlayMotion(MotionTag.DEATH, true);
					StartCoroutine(DeathCoroutine(true));
				}
				else
				{
					ClrChrFlag(FLAG_DEATH_NO_MOTION);
					SetChrFlag(FLAG_DEATH);
					StartCoroutine(DeathCoroutine(false));
				}
				break;
			
			// ************************** ChangeState **************************
			case PhotonSyncObject.SyncDataType.ChangeState:
				SyncChangeState(parametar[3].parseEnum<eTurretState>());
				break;

			// ************************** Position/Rotation **************************
			case PhotonSyncObject.SyncDataType.Position:
				SyncPosition(parametar);
				break;
			case PhotonSyncObject.SyncDataType.SetTarget:
				var syncTarget = parametar[3].parseEnum<CharacterCore.CharacterType>();
				switch (syncTarget)
				{
					case CharacterCore.CharacterType.Telmerio:
						// A Telmerio target is looked up by its id string at index 4. Soldier,
						// General and Turret targets set AttackTarget by numeric id, and Base is
						// ignored.
						TargetPlayer = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(parametar[4]);
						break;
					case CharacterCore.CharacterType.Soldier:
					case CharacterCore.CharacterType.General:
					case CharacterCore.CharacterType.Turret:
						AttackTarget = SystemBase<UnitController>.Instance.GetUnitCore(UInt32.Parse(parametar[4]));
						break;
					case CharacterCore.CharacterType.Base:
						break;
					case CharacterCore.CharacterType.None:
						TargetPlayer = null;
						break;
					default:
						break;
				}
				break;
			default:
				return;
		}
	}

	public override void SyncPosition(string[] _dataArray)
	{
		// Needs at least six entries, but only the values at indices 3 and 4 are read.
		if (_dataArray.Length < 6)
		{
			return;
		}
		int parameterIndex = 0;
		parameterIndex = 3;
		// Only height and yaw are applied; x, z and the other two rotation axes keep their local
		// values.
		Vector3 pos = transform.position;
		pos.y = float.Parse(_dataArray[parameterIndex++]);
		transform.position = pos;
		Vector3 vRot = Vector3.zero;
		vRot.y = float.Parse(_dataArray[parameterIndex++]);
		Vector3 rot = transform.eulerAngles;
		rot.y = vRot.y;
		transform.eulerAngles = rot;
	}

	public void SyncChangeState(eTurretState state)
	{
		// rev set to true lets a non-owner accept the state. The send inside SetTurretState then
		// does nothing, because this client is not the owner.
		SetTurretState(state, true);
	}

	/// <summary>
	/// NONE is the turret's starting state until Initialize sets SHOW.
	/// </summary>
	[Serializable]
	public enum eTurretState
	{
		NONE = -1,
		SHOW = 0,
		BATTLE,
	}
}
