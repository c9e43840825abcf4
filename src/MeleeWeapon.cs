/*
 * Drives a melee attack. Exec or ExecSync pays the cost, clears the hit list and resets the
 * distance travelled, then plays the motion. SetUp registers a per-frame motion action that pushes
 * the owner forward toward a configured total distance. It also registers an end-of-motion
 * callback that runs PostExecute, lands the owner and may cover the leftover distance.
 * AttackHitProcess damages each listed target once per swing, tracked by UniqueID in
 * _AttackedList. Both callbacks capture this instance and do nothing unless it is still the
 * owner's current weapon.
 */
using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// 近接兵器
/// </summary>
public class MeleeWeapon : WeaponBase
{
	#region プロパティ
	/// <summary>
	/// 攻撃済みリスト
	/// </summary>
	public System.Collections.Generic.List<uint> _AttackedList = new System.Collections.Generic.List<uint>();
	#endregion

	#region フィールド
	/// <summary>
	/// 移動方向ベクトル
	/// </summary>
	Vector3 mMoveVec;

	/// <summary>
	/// ガイド開始
	/// </summary>
	bool _StartGuide;

	/// <summary>
	/// 攻撃ガイド
	/// </summary>
	ParticleController _MeleeGuide;

	/// <summary>
	/// 現在指定の移動距離
	/// </summary>
	float _NowMoveLenge;

	/// <summary>
	/// 指定移動距離
	/// </summary>
	float _MoveLenge;

	/// <summary>
	/// モーション開始フレーム
	/// </summary>
	float _MoveEndFrame;

	/// <summary>
	/// 移動成功
	/// </summary>
	bool _IsMoveSuccess;
	#endregion



	#region メソッド
	/// <summary>
	/// 攻撃ヒット処理
	/// </summary>
	void AttackHitProcess()
	{
		// The method returns early unless the owner holds a weapon, has the Fighting flag and has
		// a character within FiringRange. The hit list used below belongs to the owner's current
		// weapon cast to MeleeWeapon.
		if (Owner.CurrentWeapon == null)
		{
			return;
		}


		// 近接兵器が使用中でなければ、終了
		if (Owner.CheckChrFlag(ChrFlag.Fighting) == false)
		{
			return;
		}

		// 攻撃有効チェック
		if (Owner.CheckCharacterOnJudgeRange(FiringRange) == false)
		{
			return;
		}

		MeleeWeapon melee = Owner.CurrentWeapon as MeleeWeapon;
		if (melee == null)
		{
			return;
		}


		// Targets whose UniqueID is already listed are skipped, and each hit adds its ID. So
		// repeated calls during one swing damage a target only once.
		foreach (CharacterCore target in Owner.TargetObjList)
		{
			// 攻撃済みチェック
			if (melee._AttackedList.Contains(target.UniqueID))
			{
				continue;
			}


			// パーティクル再生
			PlayHitParticle(target.gameObject);

			// The boost medal is granted before OnDamage runs, when subtracting the computed
			// damage would bring HitPoint to zero or below; HitPoint 40 with damage 40 qualifies.
			if (target.HitPoint - UtilityGame.GetDamageAddRate(Owner, target, melee) <= 0)
			{
				SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Owner, target);
			}


			// 方向設定
			Vector3 direction = Owner.transform.position - target.transform.position;
			// The direction points from the target toward the owner and is flattened before
			// normalising: owner (0,5,0) and target (3,0,4) give (-3,0,-4), which normalises to
			// (-0.6,0,-0.8). The knockdown value is cast to int, so 10 × 1.25 becomes 12.
			direction.y = 0.0f;
			direction = direction.normalized;

			// ダメージ
			target.OnDamage(Owner, melee, direction, (int)(melee.Status.KnockDown * melee.Status.GetBoostCoef(melee.Level, BoostCoefData.BoostStatusTarget.KnockDown)));

			// 攻撃済みリストに追加
			melee._AttackedList.Add(target.UniqueID);
		}
	}

	/// <summary>
	/// 武器ガイド処理
	/// </summary>
	/// <param name="active">TRUEならSTART、FALSEならEND</param>
	protected override void SetActiveWeaponGuide(bool active)
	{
		// _StartGuide records the requested state even when no guide is shown. The guide effect is
		// created only for the locally communicating player and is stretched along Z by the full
		// move length.
		_StartGuide = active;
		if (_StartGuide)
		{
			// ネットワークでの処理でなければ終了
			if (Owner.IsNetCommunicateSelfPlayer() == false)
			{
				return;
			}

			_MeleeGuide				= ParticleManager.View(gameObject, "EHC_MeleeGuide");
			_MeleeGuide.OffsetScale	= new Vector3(0.0f, 0.0f, _MoveLenge);
		}
		else
		{
			// This covers the case where the guide was never created because the owner was not the
			// local player.
			if (_MeleeGuide != null)
			{
				_MeleeGuide.Stop();
			}
		}
	}

	/// <summary>
	/// 条件を満たしているかどうか指定する　継承可能
	/// </summary>
	/// <returns>true：満たしてる</returns>
	public override bool CanExecute()
	{
		// Non-player characters always pass. Players pass with infinite energy, or when energy
		// minus cost is not negative, so Energy 30 with cost 30 is allowed.
		if (Owner.IsPlayer == false)
		{
			return true;
		}


		if (EnergyInfinite)
		{
			return true;
		}


		// エネルギーに余裕があるかをチェック
		int current = Owner.Energy - EnergyCost;
		if (current < 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// セットアップ。使用武器の初期化
	/// </summary>
	/// <param name="_owner">使用者ID</param>
	/// <param name="_data">リテラル</param>
	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		// Move length and end frame are looked up by motion name in the owner's attack settings,
		// and the action starts at that motion's configured start frame.
		_MoveLenge = _owner.AttackSetting.MelleMoveLength[_data._MotionName];
		_MoveEndFrame = _owner.AttackSetting.MeleeMoveEndFrame[_data._MotionName];
		_IsMoveSuccess = false;

		// 移動処理
		ActionByCallback<CharacterCore> movefunc = new ActionByCallback<CharacterCore>(_owner.AttackSetting.MeleeMoveStartFrame[_data._MotionName], 99999.0f);
		MeleeWeapon meleeObj = this;
		movefunc.Callback = (ActionBase<CharacterCore> action, CharacterCore chr) =>
			{
				// The success flag is cleared at the start of each frame, so it is true only on
				// the frame that finishes or halts the move; the end callback reads it.
				_IsMoveSuccess = false;
				if ( chr == null || chr.CurrentWeapon == null ) { return true; }
				if ( chr.CurrentWeapon.GetInstanceID() != meleeObj.GetInstanceID() ) { return true; }

				// 処理
				PlayerCore player = chr as PlayerCore;

				// step1 最大距離を測る
				float leng = _MoveLenge - _NowMoveLenge;
				// Once the full distance is covered, the owner is landed on the field layer and
				// the callback returns false.
				if ( leng <= 0.0f )
				{
					player.Mover.LandingToGround(Define._layer_Field);
					_IsMoveSuccess = true;
					return false;
				}

				// 制限時は移動しない
				bool chrflg = player.CheckChrFlag( ChrFlag.Blow | ChrFlag.Stiffness | ChrFlag.RCToppled );
				// Blow, Stiffness, toppling or being pulled skips this frame without marking
				// success, so the end callback also skips the remainder.
				if ( chrflg || ( player.IsPull == true ) )
				{
					return false;
				}

				// 現在の移動距離を再計算
				float endframe = ( _MoveEndFrame - action.Controller.FrameTime );
				// The remaining distance is spread over the frames left, with at least one frame.
				// For example, 3.0 remaining with end frame 20 at frame 10 gives 0.3 per frame; at
				// or past the end frame the whole remainder is taken at once.
				if ( endframe <= 1.0f )
				{
					endframe = 1;
				}

				float next = leng / endframe;
				if ( next <= 0.0f ) { next = 0.1f; }
				mMoveVec = chr.transform.forward * next;

				// If this step would overshoot, only the remainder is moved, the counter is
				// clamped to the total and the move counts as a success.
				if ( _NowMoveLenge + next > _MoveLenge )
				{
					mMoveVec = chr.transform.forward * leng;
					_NowMoveLenge = _MoveLenge;

					player.Mover.MoveCheckLinecast(leng, Define._layer_Field);
					player.Mover.LandingToGround(Define._layer_Field);
					_IsMoveSuccess = true;
					return false;
				}
				else
				{
					_NowMoveLenge += next;
				}

				// When the linecast move returns false, the owner is landed and success is set;
				// that false is also the callback's result.
				bool bRet = player.Mover.MoveCheckLinecast(next, Define._layer_Field);

				if ( bRet == false )
				{
					player.Mover.LandingToGround(Define._layer_Field);
					_IsMoveSuccess = true;
				}
				return bRet;
			};


		// モーション終了時に後処理実行
		_owner.Motion.AddEndActionCallback(
			Status.MotionName,
			(CharacterCore chr) =>
			{
				// PostExecute and landing run whenever this is still the current weapon. The
				// leftover distance is moved only if the last movement frame succeeded, the owner
				// is unrestricted and the total was not reached.
				if ( chr == null || chr.CurrentWeapon == null ) { return; }
				if ( chr.CurrentWeapon.GetInstanceID() != meleeObj.GetInstanceID() ) { return; }

				// 処理
				chr.CurrentWeapon.PostExecute();

				PlayerCore player = chr as PlayerCore;
				player.Mover.LandingToGround(Define._layer_Field);

				if ( _IsMoveSuccess == false )
				{
					return;
				}
				_IsMoveSuccess = false;

				// 制限時は移動しない
				bool chrflg = player.CheckChrFlag( ChrFlag.Blow | ChrFlag.Stiffness | ChrFlag.RCToppled );
				if ( chrflg || player.IsPull )
				{
					return;
				}

				if ( _MoveLenge <= _NowMoveLenge )
				{
					return;
				}

				player.Mover.MoveCheckLinecast(_MoveLenge - _NowMoveLenge, Define._layer_Field);
			} );

		_owner.Motion.SetAction( Status.MotionName, movefunc );
	}

	/// <summary>
	/// 実行　継承しない
	/// </summary>
	public override void Exec(CharacterCore _target = null)
	{
		// If the cost cannot be paid, nothing resets, and the previous hit list and distance stay
		// as they were.
		if ( UseCost() == false )
		{
			return;
		}

		// Clearing the hit list and the distance before PlayMotion lets the new swing hit every
		// target again and travel its full length.
		_AttackedList.Clear();
		_NowMoveLenge = 0.0f;
		PlayFireSE();
		PlayMotion();
	}

	/// <summary>
	/// システム側での実行、状況同期用。いまはボールの状態を同期するためのもの　継承可能
	/// </summary>
	/// <param name="data">データ</param>
	public override void ExecSync(string data=null)
	{
		// This does the same reset as Exec but plays no firing sound.
		if ( UseCost() == false )
		{
			return;
		}

		_AttackedList.Clear();
		_NowMoveLenge = 0.0f;
		PlayMotion();
	}
	
	public override void LevelUp()
	{
		// Weapons that cost energy refill the owner to MaxEnergy before the base level-up runs.
		if ( 0 < EnergyCost )
		{
			Owner.Energy = Owner.MaxEnergy;
		}

		base.LevelUp();
	}
	#endregion



	#region ライフサイクル
	// Update is called once per frame
	protected void Update()
	{
		// Timers do not advance when the battle or time singleton is absent.
		if ( !SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() )
		{
			return;
		}

		if ( !SingletonByMonoBehaviour<TimeController>.HasInstance() )
		{
			return;
		}

		// Both timers count down by battle delta time. Reload reaching zero calls Reload(), while
		// reuse simply clamps at zero.
		if (ReloadTime > 0)
		{
			ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReloadTime <= 0.0f)
			{
				Reload();
			}
		}
		if (ReuseTime > 0)
		{
			ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReuseTime <= 0.0f)
			{
				ReuseTime = 0;
			}
		}
	}
	#endregion
}
