/*
 * Handles a soldier's damage and death. OnDamage credits the attacker's score, lowers HitPoint and
 * starts DamageCoroutine. On zero or less, DamageCoroutine clamps HitPoint, picks a death path and
 * broadcasts the death. DeathCoroutine and its retry variant share the DYING flag so each death
 * runs once, wait about a second, then remove the soldier from its owning unit and mark it DEATH.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Text;

[System.Serializable]
public class SoldierCore : UnitCore
{
	// ヒットしたかどうか
	[SerializeField]
	private bool									_IsHitBullet		= false;

	public SoldierCore()
	{
	}

	// 初期化
	protected override void Awake()
	{
		// ユニットオーナーは変化しない
		mUnitOwner			= null;
		AttackTarget		= null;
		
		base.Awake();
	}

	/// <summary>
	/// ダメージを受けた時の処理
	/// </summary>
	public override void OnDamage( int _point, int _downpoint = 0, bool multiHit = false,  bool rev = false )
	{
		// 対象は、死んでない者のみ（多段当たりしてるもの対策）
		if( CheckChrFlag( 0x10202006u ) == true )
		{
			return;
		}

		CheckDown( _downpoint );

		// 攻撃値
		int val_att		= _point;
		// Every hit deals at least 1, so zero or negative input still does damage.
		if( val_att < 1 )
		{
			val_att		= 1;
		}

		int val_att2	= val_att;
		
		// Score credit is capped at the remaining HitPoint, while HitPoint drops by the full
		// value. With 30 left and a 50 hit, the attacker gets 30 and HitPoint becomes -20, which
		// DamageCoroutine clamps to 0.
		if( val_att2 >= HitPoint )
		{
			val_att2 = HitPoint;
		}

		if (null != LastAttacker)
		{
			PlayerCore owner = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore( LastAttacker.UniqueID );
			if( null != owner )
			{
				owner.ScoreCtrl.AddGiveDamage( val_att2 );
			}
		}

		HitPoint = HitPoint - val_att;

		StartCoroutine( DamageCoroutine( multiHit ) );
	}

	// ダメージコルーチン
	protected override IEnumerator DamageCoroutine( bool multiHit )
	{
		// The Unity null check on this skips destroyed objects, and inactive ones are skipped too;
		// StartCoroutine runs this body through to yield break within the OnDamage call.
		if( this && this.gameObject.activeInHierarchy )
		{
			if( this.IsDeath || HitPoint <= 0 )
			{
				HitPoint	= 0;

				// With the explosion flag set, no death motion is played.
				if( CheckChrFlag(ChrDefine.CharaFlagBitFlag.EXPLOSION_BMASK) != true )
				{
					Motion.PlayMotion( MotionTag.DEATH, true );
					StartCoroutine( DeathCoroutine( true ) );
				}
				else
				{
					StartCoroutine( DeathCoroutine( false ) );
				}

				// 死亡時シンクデータ送信
				SendDeathSyncData();
			}
		}

		yield break;
	}

	// 死亡コルーチン
	protected override IEnumerator DeathCoroutine( bool	playAnime )
	{
		// フラグがあれば、スルーする
		if( CheckChrFlag(ChrDefine.CharaFlagBitFlag.DYING_BMASK) == true )
		{
			yield break;
		}

		// DYING blocks a second death run until DEATH is set at the end.
		SetChrFlag(ChrDefine.CharaFlagBitFlag.DYING_BMASK);

		float		waitTime	= ChrDefine.SOLDIER_SYNC_WAIT;

		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == true && OwnTeam == ChrDefine.UnitTeam.Empire && SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.DESTROY_SOLDIER )
		{
			if( LastAttacker == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar )
			{
				SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount++;
			}
		}

		// 敵兵を倒した回数をカウント
		if (null != LastAttacker)
		{
			PlayerCore killPlayer = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(LastAttacker.UniqueID);
			if (null != killPlayer)
			{
				killPlayer.ScoreCtrl.AddKillSoldierCount();
				// Every killer with a PlayerCore gets a kill count, but the team destroyed-soldier
				// tally rises only on the killer's own client.
				if (killPlayer.IsNetCommunicateSelfPlayer())
				{
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.CountUpDestroyedSoldier(HostileTeam);
				}
			}
		}

		yield return WaitDeathCoroutine();

		DestroyShadowEffect();

		// 死亡すればステータスは解除する
		Status.RemoveEnchantAll();

		// Removal from the owner happens only after the wait.
		mUnitOwner.RemoveUnit( this );

		SetChrFlag(ChrDefine.CharaFlagBitFlag.DEATH_BMASK);
		ClrChrFlag(ChrDefine.CharaFlagBitFlag.DYING_BMASK);
	}

	/// <summary>
	/// Same flow as DeathCoroutine, except enchantments are removed before the wait and the team
	/// destroyed-soldier tally is not raised.
	/// </summary>
	protected override IEnumerator DeathCoroutineToRetry(bool playAnime)
	{
		// フラグがあれば、スルーする
		if (CheckChrFlag(ChrDefine.CharaFlagBitFlag.DYING_BMASK) == true)
		{
			yield break;
		}

		SetChrFlag(ChrDefine.CharaFlagBitFlag.DYING_BMASK);

		float waitTime = ChrDefine.SOLDIER_SYNC_WAIT;

		// ステータス初期化
		Status.RemoveEnchantAll();

		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == true && OwnTeam == ChrDefine.UnitTeam.Empire && SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.DESTROY_SOLDIER)
		{
			if (LastAttacker == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar)
			{
				SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount++;
			}
		}

		// 敵兵を倒した回数をカウント
		if (null != LastAttacker)
		{
			PlayerCore killPlayer = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(LastAttacker.UniqueID);
			if (null != killPlayer)
			{
				killPlayer.ScoreCtrl.AddKillSoldierCount();
			}
		}

		yield return WaitDeathCoroutine();

		DestroyShadowEffect();

		mUnitOwner.RemoveUnit(this);

		SetChrFlag(ChrDefine.CharaFlagBitFlag.DEATH_BMASK);
		ClrChrFlag(ChrDefine.CharaFlagBitFlag.DYING_BMASK);
	}

	/// <summary>
	/// 生存判定に引っかからないように少し待つ コルーチン
	/// </summary>
	private IEnumerator WaitDeathCoroutine()
	{
		// Sums Time.deltaTime at each end of frame until it exceeds 1 second. Leaving battle main
		// or losing the TimeController ends it early, and the caller carries on the same way in
		// every case.
		float time = 0f;
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		while (true)
		{
			if (!BattleProcessController.IsBattleMain)
			{
				yield break;
			}

			if (!SingletonByMonoBehaviour<TimeController>.HasInstance())
			{
				yield break;
			}

			if ( 1.0f < time)
			{
				break;
			}

			time += Time.deltaTime;

			yield return wait;
		}

		yield break;
	}

	public override void SetUp( CharacterUnit _unit, ChrDefine.UnitTeam team )
	{
		// 親を設定
		base.SetUp( _unit, team );
	}

	/// <summary>
	/// 死亡時シンクデータ送信
	/// </summary>
	public void SendDeathSyncData()
	{
		if (PhotonController.IsOnline == false)
		{
			return;
		}

		// [種別]|[対象のUniqueID]|[攻撃者のUniqueID]
		StringBuilder param = new StringBuilder();
		// With no attacker, the message ends at the separator after UniqueID.
		param.Append(7).Append("|");
		param.Append(UniqueID).Append("|");
		if(LastAttacker != null)
		{
			param.Append(LastAttacker.UniqueID);
		}

		PhotonController.Instance.SendSyncData(PhotonSyncDataType.UnitSync, param.ToString());
	}
}
