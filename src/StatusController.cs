/*
 * Tracks the enchant effects and tolerances on one character. AddEnchant turns each
 * EnchantEfficacy into an entry that either changes the target's stats or applies an abnormal
 * state. UpdateMain ticks the entries, rechecks their invocation conditions and drops the ones
 * that have ended, and the RemoveEnchant overloads withdraw effects early. Entries with the same
 * effect name share one particle, which stays in _EnchantEffect until no live entry uses it.
 * Tolerances in _ToleranceList soften abnormal states and produce a damage cut factor. Initialize
 * must run first, since it sets the target and creates all three collections.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

//! ステータスの管理
[System.Serializable]
public class StatusController
{
	/// <summary>
	/// The character that every entry modifies; only Initialize sets it.
	/// </summary>
	CharacterCore _Target;

	//! エンチャント効果値
	[SerializeField] List<EfficacyItem> _EfficacyList;
	//! エンチャントエフェクト
	[SerializeField] Dictionary<string, ParticleController> _EnchantEffect;
	//! 耐性
	[SerializeField] List<CharacterTolerance> _ToleranceList;

	//! エンチャント効果情報
	[System.Serializable]
	private class EfficacyItem
	{
		public CharacterCore Target;
		public EnchantEfficacy Efficacy;
		/// <summary>
		/// Remaining duration, seeded from LeftTime; a paralysis can rescale it through the
		/// tolerance.
		/// </summary>
		public float Time;

		IntervalController _Interval;
		CharacterTolerance _Tolerance;

		/// <summary>
		/// Set when the timed duration runs out or a Telmerio or WithinTimes condition fails;
		/// UpdateMain then removes the entry.
		/// </summary>
		public bool IsEnded;
		/// <summary>
		/// True while the effect is held back and not on the target. Removal then skips
		/// DisableEfficacy, and UpdateConditions applies the effect once all conditions pass.
		/// </summary>
		public bool IsBreak;

		public EfficacyItem( CharacterCore target,
		                     EnchantEfficacy efficacy,
		                     CharacterTolerance tolerance = null )
		{
			this.Target = target;
			this.Efficacy = efficacy;
			this.Time = efficacy.LeftTime;
			this._Tolerance = tolerance;

			// Only abnormal states get an interval timer; a status change is applied once and does
			// not repeat.
			switch( efficacy.EnchantKind )
			{
			case EnchantDefine.EfficacyKind.Status:
				break;
			case EnchantDefine.EfficacyKind.Abnormality:
				this.IntervalTime = efficacy.Interval;
				break;
			}
		}

		//! エンチャントの効果
		public void ReceiveEfficacy()
		{
			switch( this.Efficacy.EnchantKind )
			{
			case EnchantDefine.EfficacyKind.Status:
				this.ReceiveStatusEfficacy();
				break;
			case EnchantDefine.EfficacyKind.Abnormality:
				this.ReceiveAbnormalEfficacy();
				break;
			}
		}

		//! エンチャントの効果解除
		public void DisableEfficacy()
		{
			switch( this.Efficacy.EnchantKind )
			{
			case EnchantDefine.EfficacyKind.Status:
				this.DisableStatusEfficacy();
				break;
			case EnchantDefine.EfficacyKind.Abnormality:
				this.DisableAbnormalEfficacy();
				break;
			}
		}

		//! エンチャント効果の更新
		public void UpdateEfficacy()
		{
			switch( this.Efficacy.EnchantKind )
			{
			case EnchantDefine.EfficacyKind.Status:
				break;
			case EnchantDefine.EfficacyKind.Abnormality:
				// An interval of zero means no repeats, so the abnormal state stays as it was
				// first applied.
				if( this.Efficacy.Interval == 0.0f )
					break;

				// インターバルが過ぎたら
				if( this._Interval.CountDownTime() )
				{
					// Each elapsed interval applies the effect again, for example poison damage
					// once per interval, and then the countdown restarts.
					this.ReceiveAbnormalEfficacy();
					this._Interval.CountDownReset();
				}
				break;
			default:
				throw new System.NotSupportedException(
					"エンチャントの効果[0]は実装されておりません。".Replacement( this.Efficacy.EnchantKind.ToString() )
				);
			}

			// 効果時間が有限なら
			if( this.Efficacy.LeftTime <= 0.0f )
				return;

			// 残り時間を減らす
			this.Time -= TimeController.Instance.GetBattleDeltaTime();
			// A LeftTime of zero or less returns before this point, so such entries end only
			// through conditions or removal. Otherwise Time is clamped: 0.05 left minus a 0.1
			// delta gives 0 and ends the entry.
			if( this.Time <= 0.0f )
			{
				this.Time = 0.0f;
				this.IsEnded = true;
				return;
			}
		}

		//! エンチャントインターバル
		public float IntervalTime
		{
			// Creates the timer on first use and restarts the countdown, so the first repeat comes
			// a full interval after the value is set.
			set
			{
				if( this._Interval == null )
				{
					this._Interval = new IntervalController();
				}
				this._Interval.Interval = value;
				this._Interval.CountDownReset();
			}
		}

		public string EffectName{ get{ return this.Efficacy.EffectName; } }


		//! エンチャント効果配布
		void ReceiveAbnormalEfficacy()
		{
			// A tolerance, when present, rescales the master value through AdaptationTolerance;
			// the result drives poison damage, healing and slowing alike.
			float value = ( this._Tolerance == null ) ? this.Efficacy.Value : this._Tolerance.AdaptationTolerance( this.Efficacy.Value );

			// 異常状態
			switch( this.Efficacy.Abnormality )
			{
			case EnchantDefine.AbnormalityKind.Poison:
				this.Target.HitPoint -= ( int )value;
				if( this.Target.HitPoint < 0 )
				{
					this.Target.HitPoint = 1;
				}
				break;
			case EnchantDefine.AbnormalityKind.Paralysis:
				// Characters of type General are not paralyzed.
				if( this.Target.CharType == CharacterCore.CharacterType.General )
					break;

				// The tolerance can shorten the paralysis; if it brings Time to exactly zero, the
				// target is left unaffected.
				this.Time = ( this._Tolerance == null ) ? this.Time : this._Tolerance.AdaptationTolerance( this.Time );
				if( this.Time == 0.0f )
					break;

				// 移動ができないようにしろ
				this.Target.SetChrFlag( 524288u );

				// The character flag, stun motion and player UI changed here are reversed in
				// DisableAbnormalEfficacy.
				if( this.Target.Motion != null )
					this.Target.Motion.PlayMotion( MotionTag.STUN, true );

				// プレイヤーなら
				if( this.Target == ObjectPlayer.Instance.PlayableChar )
				{
					var view = BattleUIManager.Instance.GetOnlyUI<UIViewByReturnMaster>();
					view.SetActive( false );
				}

				// CurrentWeaponにnullしろ
				if( this.Target.CurrentWeapon != null )
				{
					this.Target.CurrentWeapon.IsFailure = true;
					this.Target.CurrentWeapon = null;
				}
				break;
			case EnchantDefine.AbnormalityKind.Blessing:
				// Healing is capped at MaxHitPoint: 950 plus 100 with a maximum of 1000 gives
				// 1000.
				this.Target.HitPoint += ( int )value;
				if( this.Target.HitPoint > this.Target.MaxHitPoint )
				{
					this.Target.HitPoint = this.Target.MaxHitPoint;
				}
				break;

			case EnchantDefine.AbnormalityKind.Jamming:
				// Jamming only touches the minimap of the player's own character; any other target
				// is skipped.
				if( this.Target != ObjectPlayer.Instance.PlayableChar )
					break;

				// UIViewByMiniMapIconにJamming
				var miniMap = BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>();
				miniMap.IsJamming = true;
				break;

			case EnchantDefine.AbnormalityKind.WaterMove:
				// The slow lowers Speed by a fraction of BasicSpeed: BasicSpeed 10 and value 0.3
				// take away 3. DisableAbnormalEfficacy adds the product back.
				this.Target.Speed -= this.Target.BasicSpeed * value;
				break;
			}
		}
		//! ステータス効果配布
		void ReceiveStatusEfficacy()
		{
			int backup;
			switch( this.Efficacy.StatusKind )
			{
				// HP
			case EnchantDefine.StatusKind.HitPoint:
				// Integer stats add floor(Basic × Value + BattleDefine.MathDelta), and
				// DisableStatusEfficacy repeats the same expression so the amount removed matches
				// the amount added. For example, BasicHitPoint 1000 and Value 0.1 add 100 to both
				// MaxHitPoint and HitPoint. A negative Value lowers them, with HitPoint kept at 1
				// or more.
				backup = Mathf.FloorToInt( this.Target.BasicHitPoint * this.Efficacy.Value + BattleDefine.MathDelta );
				this.Target.MaxHitPoint += backup;
				this.Target.HitPoint += backup;
				if( this.Target.HitPoint <= 0 )
				{
					this.Target.HitPoint = 1;
				}
				break;


				// EN
			case EnchantDefine.StatusKind.Energy:
				// Energy follows the hit point rule: the maximum and current values rise together,
				// and current stays at 1 or more.
				backup = Mathf.FloorToInt( this.Target.BasicEnergy * this.Efficacy.Value + BattleDefine.MathDelta );
				this.Target.MaxEnergy += backup;
				this.Target.Energy += backup;
				if( this.Target.Energy <= 0 )
				{
					this.Target.Energy = 1;
				}
				break;


				// 攻撃
			case EnchantDefine.StatusKind.Attack:
				this.Target.Attack += Mathf.FloorToInt( this.Target.BasicAttack * this.Efficacy.Value + BattleDefine.MathDelta );
				break;

				// 防御
			case EnchantDefine.StatusKind.Defense:
				this.Target.Defense += Mathf.FloorToInt( this.Target.BasicDefense * this.Efficacy.Value + BattleDefine.MathDelta );
				break;

				// 速度
			case EnchantDefine.StatusKind.Speed:
				// Float stats such as speed, search radius and damage factors skip the flooring
				// and add Basic × Value directly.
				this.Target.Speed += this.Target.BasicSpeed * this.Efficacy.Value;
				break;

				// 回復
			case EnchantDefine.StatusKind.Recovery:
				this.Target.Recovery += Mathf.FloorToInt( this.Target.BasicRecovery * this.Efficacy.Value + BattleDefine.MathDelta );
				break;

				// 索敵範囲(ユニット)
			case EnchantDefine.StatusKind.SearchRadUnit:
				this.Target.SearchRad += this.Target.BasicSearchRad * this.Efficacy.Value;
				break;

				// 索敵範囲(ゾイド)
			case EnchantDefine.StatusKind.SearchRadTelmerio:
				this.Target.SearchRadTelmerio += this.Target.BasicSearchRadTelmerio * this.Efficacy.Value;
				break;

				// ダメージ補正(ゾイドへ)
			case EnchantDefine.StatusKind.TelmerioDamage:
				this.Target.TelmerioDamage += this.Target.BasicTelmerioDamage * this.Efficacy.Value;
				break;

				// ダメージ補正(拠点へ)
			case EnchantDefine.StatusKind.BaseDamage:
				this.Target.BaseDamage += this.Target.BasicBaseDamage * this.Efficacy.Value;
				break;

				// ダメージ補正(兵士へ)
			case EnchantDefine.StatusKind.SoldierDamage:
				this.Target.SoldierDamage += this.Target.BasicSoldierDamage * this.Efficacy.Value;
				break;

				// 検知妨害
			case EnchantDefine.StatusKind.SearchDisturbance:
				// この値には値直接を入れること
				this.Target.SearchTelmerioDisturbance += this.Efficacy.Value;
				break;

				// 弾速
			case EnchantDefine.StatusKind.BulletSpeed:
				// この値には値直接を入れること
				this.Target.BulletSpeed += this.Efficacy.Value;
				break;

				// クールタイム倍率
			case EnchantDefine.StatusKind.CoolTimeRate:
				// この値には値直接を入れること
				this.Target.CoolTimeRate += this.Efficacy.Value;
				break;
			}
		}

		//! 異常状態解除
		void DisableAbnormalEfficacy()
		{
			// 異常状態
			switch( this.Efficacy.Abnormality )
			{
				// 毒
			case EnchantDefine.AbnormalityKind.Poison: break;

				// 麻痺
			case EnchantDefine.AbnormalityKind.Paralysis:
				// Clears the flag set when the paralysis was applied.
				this.Target.ClrChrFlag( 524288u );

				if( this.Target.Motion != null )
					this.Target.Motion.StopMotion( MotionTag.STUN, false );

				// プレイヤーなら
				if( this.Target == ObjectPlayer.Instance.PlayableChar )
				{
					var view = BattleUIManager.Instance.GetOnlyUI<UIViewByReturnMaster>();
					view.SetActive( true );
				}
				break;

				// 回復
			case EnchantDefine.AbnormalityKind.Blessing: break;

				// ジャミング
			case EnchantDefine.AbnormalityKind.Jamming:
				if( this.Target != ObjectPlayer.Instance.PlayableChar )
					break;

				// UIViewByMiniMapIconにJammingしてほしい
				var miniMap = BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>();
				miniMap.IsJamming = false;
				break;

				// 感電
			case EnchantDefine.AbnormalityKind.WaterMove:
				// The slow amount is recomputed from the current tolerance before it is added back
				// to Speed.
				float value = ( this._Tolerance == null ) ? this.Efficacy.Value : this._Tolerance.AdaptationTolerance( this.Efficacy.Value );
				this.Target.Speed += this.Target.BasicSpeed * value;
				break;
			}
		}
	
		//! ステータス効果解除
		void DisableStatusEfficacy()
		{
			int backup;
			switch( this.Efficacy.StatusKind )
			{
				// HP
			case EnchantDefine.StatusKind.HitPoint:
				// A dead character's hit points stay at zero, while a living one is kept at 1 or
				// more after the bonus is taken away.
				backup = Mathf.FloorToInt( this.Target.BasicHitPoint * this.Efficacy.Value + BattleDefine.MathDelta );
				this.Target.MaxHitPoint -= backup;
				this.Target.HitPoint -= backup;
				if( this.Target.IsDeath && this.Target.HitPoint <= 0 )
				{
					this.Target.HitPoint = 0;
				}
				else if( this.Target.HitPoint <= 0 )
				{
					this.Target.HitPoint = 1;
				}
				break;


				// EN
			case EnchantDefine.StatusKind.Energy:
				backup = Mathf.FloorToInt( this.Target.BasicEnergy * this.Efficacy.Value + BattleDefine.MathDelta );
				this.Target.MaxEnergy -= backup;
				this.Target.Energy -= backup;
				if( this.Target.Energy <= 0 )
				{
					this.Target.Energy = 1;
				}
				break;


				// 攻撃力
			case EnchantDefine.StatusKind.Attack:
				this.Target.Attack -= Mathf.FloorToInt( this.Target.BasicAttack * this.Efficacy.Value + BattleDefine.MathDelta );
				break;

				// 防御
			case EnchantDefine.StatusKind.Defense:
				this.Target.Defense -= Mathf.FloorToInt( this.Target.BasicDefense * this.Efficacy.Value + BattleDefine.MathDelta );
				break;

				// 速度
			case EnchantDefine.StatusKind.Speed:
				this.Target.Speed -= this.Target.BasicSpeed * this.Efficacy.Value;
				break;

				// 回復
			case EnchantDefine.StatusKind.Recovery:
				this.Target.Recovery -= Mathf.FloorToInt( this.Target.BasicRecovery * this.Efficacy.Value + BattleDefine.MathDelta );
				break;

				// 索敵範囲(ユニット)
			case EnchantDefine.StatusKind.SearchRadUnit:
				this.Target.SearchRad -= this.Target.BasicSearchRad * this.Efficacy.Value;
				break;

				// 索敵範囲(ゾイド)
			case EnchantDefine.StatusKind.SearchRadTelmerio:
				this.Target.SearchRadTelmerio -= this.Target.BasicSearchRadTelmerio * this.Efficacy.Value;
				break;

				// ダメージ補正(ゾイドへ)
			case EnchantDefine.StatusKind.TelmerioDamage:
				this.Target.TelmerioDamage -= this.Target.BasicTelmerioDamage * this.Efficacy.Value;
				break;

				// ダメージ補正(拠点へ)
			case EnchantDefine.StatusKind.BaseDamage:
				this.Target.BaseDamage -= this.Target.BasicBaseDamage * this.Efficacy.Value;
				break;

				// ダメージ補正(兵士へ)
			case EnchantDefine.StatusKind.SoldierDamage:
				this.Target.SoldierDamage -= this.Target.BasicSoldierDamage * this.Efficacy.Value;
				break;

				// 検知妨害
			case EnchantDefine.StatusKind.SearchDisturbance:
				// この値には値直接を引くこと
				this.Target.SearchTelmerioDisturbance -= this.Efficacy.Value;
				if( this.Target.SearchTelmerioDisturbance > 0.99999f
				 && this.Target.SearchTelmerioDisturbance < 1e-05f )
				{
					this.Target.SearchTelmerioDisturbance = 1f;
				}
				break;

				// 弾速
			case EnchantDefine.StatusKind.BulletSpeed:
				// この値には値直接を引くこと
				this.Target.BulletSpeed -= this.Efficacy.Value;
				if( this.Target.BulletSpeed > 0.99999f
				 && this.Target.BulletSpeed < 1e-05f )
				{
					this.Target.BulletSpeed = 1f;
				}
				break;

				// クールタイム倍率
			case EnchantDefine.StatusKind.CoolTimeRate:
				// この値には値直接を引くこと
				this.Target.CoolTimeRate -= this.Efficacy.Value;
				if( this.Target.CoolTimeRate > 0.99999f
				 && this.Target.CoolTimeRate < 1e-05f )
				{
					this.Target.CoolTimeRate = 1f;
				}
				break;
			}
		}
	}

	//! エンチャント特記処理
	public void AddEnchant( string name, EnchantDefine.StatusKind kind, float value )
	{
		// Builds a status enchant in code with an empty EffectName, so no particle is spawned for
		// it.
		EnchantEfficacy efficawcy = new EnchantEfficacy();
		efficawcy.Index = name;
		efficawcy.StatusKind = kind;
		efficawcy.Value = value;
		efficawcy.EffectName = string.Empty;

		this.AddEnchant( efficawcy );
	}

	public void AddEnchant( EnchantEfficacy eff )
	{
		if( eff == null )
		{
			return;
		}

		// Unless the master allows overlap, an enchant whose Index is already listed is ignored,
		// so two identical buffs do not stack.
		if( eff.IsOverlap == false )
		{
			foreach( EfficacyItem item in this._EfficacyList )
			{
				if( item.Efficacy.Index == eff.Index )
				{
					return;
				}
			}
		}

		// Only abnormal states take a tolerance, namely the highest-valued one for their kind.
		CharacterTolerance tolerance = ( eff.EnchantKind != EnchantDefine.EfficacyKind.Abnormality ) ? null : this.GetAbnormalTolerance( eff.Abnormality );
		EfficacyItem item2 = new EfficacyItem( this._Target, eff, tolerance);
		// The entry is listed before its conditions are checked, so an entry that is held back
		// still stays in the list.
		this._EfficacyList.Add( item2 );

		bool isTelmerio = false;

		foreach( EnchantInvocationConditions condition in item2.Efficacy.Conditions )
		{
			if( this.CheckConditions( condition, item2) == true )
				continue;

			// The first failing condition decides. On a Telmerio or WithinTimes failure the entry is
			// dropped. On an AfterTimes or HitPoint failure it stays in the list, broken, so that
			// UpdateConditions can apply it later.
			switch( condition.Conditions )
			{
			case EnchantDefine.InvocationConditions.Telmerio:
			case EnchantDefine.InvocationConditions.WithinTimes:
				isTelmerio = true;
				break;

			case EnchantDefine.InvocationConditions.AfterTimes:
			case EnchantDefine.InvocationConditions.HitPoint:
				break;
			}
			item2.IsBreak = true;

			// エンチャント効果が発動しないタイプの条件だったらリストから消す
			if( isTelmerio )
			{
				this._EfficacyList.Remove( item2);
			}

			return;
		}

		// 作るのは遅延させるようにしたから
		if( BattleProcessController.IsBattleMain == false )
		{
			// Outside the main battle phase the entry is kept but not applied; UpdateConditions
			// applies it on a later UpdateMain once all conditions pass.
			item2.IsBreak = true;
			return;
		}

		item2.ReceiveEfficacy();

		// ゾイドデストラクション中は生成しない
		if( this._Target.CheckChrFlag( 134217728u ) == true )
			return;

		if( eff.EffectName.IsNullOrEmpty() )
			return;

		// Entries with the same EffectName reuse the particle that is already spawned.
		if( this._EnchantEffect.ContainsKey( eff.EffectName ) == true )
			return;

		// エフェクト生成
		ParticleController pc = ParticleManager.View( this._Target.gameObject, eff.EffectName );

		// A null particle is not stored, so the next entry with this name tries to spawn it again.
		if( pc == null )
		{
			return;
		}

		this._EnchantEffect.Add( eff.EffectName, pc );
	}

	public void AddEnchant( MstEnchant eff )
	{
		// Adds each efficacy of the master enchant in turn, and each one gets its own duplicate
		// and condition checks.
		foreach( EnchantEfficacy item in eff.EfficacyList )
		{
			this.AddEnchant( item );
		}
	}

	//! エンチャント条件破棄処理
	public void RemoveEnchant( EnchantEfficacy eff )
	{
		// Removes by Index; with overlapping enchants, each call removes only the first matching
		// entry.
		this.RemoveEnchant( eff.Index );
	}

	public void RemoveEnchant( MstEnchant eff )
	{
		foreach( EnchantEfficacy item in eff.EfficacyList )
		{
			this.RemoveEnchant( item );
		}
	}
	public void RemoveEnchant( string name )
	{
		// エンチャントリストから消す
		EfficacyItem removeItem = null;

		// Only the first entry whose Index matches is removed. A broken entry is not disabled,
		// because its effect is not on the target.
		for( int i = 0; i < this._EfficacyList.Count; i++ )
		{
			if( this._EfficacyList[i].Efficacy.Index != name )
				continue;

			// あったら消す
			removeItem = this._EfficacyList[i];
			if( removeItem.IsBreak == false )
				removeItem.DisableEfficacy();
			this._EfficacyList.RemoveAt( i );
			break;
		}

		if( removeItem == null )
		{
			return;
		}

		// エンチャント効果が残っていたら修正
		{
			// The particle is kept while another live entry, one neither broken nor ended, uses
			// the same EffectName.
			for( int i = 0; i < _EfficacyList.Count; i++ )
			{
				if( this._EfficacyList[i].EffectName != removeItem.EffectName )
					continue;

				if( this._EfficacyList[i].IsBreak == true
					||
					this._EfficacyList[i].IsEnded == true )
					continue;

				return;
			}
		}

		if( removeItem.EffectName.IsNullOrEmpty() )
			return;

		if( this._EnchantEffect.ContainsKey( removeItem.EffectName ) == false )
			return;

		ParticleController controller = this._EnchantEffect[removeItem.EffectName];
		// Stops and forgets the shared particle once no live entry needs it.
		controller.Stop();
		this._EnchantEffect.Remove( removeItem.EffectName );
	}
	/// <summary>
	/// Removes by reference; UpdateMain uses it for ended entries. The loop drops every occurrence
	/// of eff and notes whether another live entry shares its particle.
	/// </summary>
	private void RemoveEnchant( EfficacyItem eff )
	{
		if( eff == null )
		{
			return;
		}

		bool isEffective = false;

		// エンチャントリストから消す
		for( int i = 0; i < this._EfficacyList.Count; )
		{
			// 発見したら消す
			if( this._EfficacyList[i] != eff )
			{
				if( this._EfficacyList[i].EffectName == eff.EffectName
					&&
					this._EfficacyList[i].IsBreak == false
					&&
					this._EfficacyList[i].IsEnded == false )
				{
					isEffective = true;
				}
				i++;
				continue;
			}

			if( eff.IsBreak == false )
				eff.DisableEfficacy();
			// RemoveAt shifts the next entry into slot i, so the index advances only when nothing
			// was removed.
			this._EfficacyList.RemoveAt( i );
		}

		if( eff.EffectName.IsNullOrEmpty() )
			return;

		if( isEffective == true )
			return;

		if( this._EnchantEffect.ContainsKey( eff.EffectName) == false )
			return;

		ParticleController controller = this._EnchantEffect[eff.EffectName];
		controller.Stop();
		this._EnchantEffect.Remove( eff.EffectName);
	}

	//! 解除できる全て解除する
	public void RemoveEnchantAll()
	{
		EfficacyItem item = null;
		// エンチャントリストから消す
		for( int i = 0; i < this._EfficacyList.Count; )
		{
			item = this._EfficacyList[i];
			// Null or broken entries are dropped without DisableEfficacy, since their effect is
			// not on the target. Every other entry is withdrawn and its particle stopped.
			if( item == null || item.IsBreak == true )
			{
				this._EfficacyList.RemoveAt( i );
				continue;
			}

			item.DisableEfficacy();
			this._EfficacyList.RemoveAt( i );

			if( item.EffectName.IsNullOrEmpty() )
				continue;

			if( this._EnchantEffect.ContainsKey( item.EffectName) == false )
				continue;

			ParticleController controller = this._EnchantEffect[item.EffectName];
			controller.Stop();
			this._EnchantEffect.Remove( item.EffectName );
		}
	}

	//! 発動条件の更新
	void UpdateConditions( EfficacyItem eff )
	{
		if( eff == null )
		{
			return;
		}

		bool isEffective = false;
		foreach( EnchantInvocationConditions cond in eff.Efficacy.Conditions )
		{
			// 発動条件を満たしていなかったら
			if( this.CheckConditions( cond, eff ) == true )
				continue;

			// Telmerio and WithinTimes failures end the entry, and UpdateMain then removes it. Other
			// failures withdraw the effect and mark it broken until the conditions pass again.
			switch( cond.Conditions )
			{
			case EnchantDefine.InvocationConditions.Telmerio:
			case EnchantDefine.InvocationConditions.WithinTimes:
				isEffective = true;
				break;
			case EnchantDefine.InvocationConditions.AfterTimes:
			case EnchantDefine.InvocationConditions.HitPoint:
				break;
			}

			// エンチャントを解除する
			if( eff.IsBreak == false )
			{
				// 時間の場合は抜ける
				if( isEffective == true )
				{
					eff.IsEnded = true;
					return;
				}

				eff.DisableEfficacy();
				eff.IsBreak = true;

				if( eff.EffectName.IsNullOrEmpty() )
					return;

				// 最後のエフェクトでした
				foreach( EfficacyItem item in this._EfficacyList )
				{
					if( item != eff && item.EffectName == eff.EffectName )
					{
						return;
					}
				}

				if( this._EnchantEffect.ContainsKey( eff.EffectName) == false )
					return;

				ParticleController controller = this._EnchantEffect[eff.EffectName];
				controller.Stop();
				this._EnchantEffect.Remove( eff.EffectName);
			}
			return;
		}

		// Reached only when every condition passes; a held-back entry is applied again and its
		// particle spawned if none exists.
		if( eff.IsBreak == true )
		{
			// エンチャントを復活させる
			eff.ReceiveEfficacy();
			eff.IsBreak = false;

			if( eff.EffectName.IsNullOrEmpty() )
				return;

			if( this._EnchantEffect.ContainsKey( eff.EffectName ) == true )
				return;

			// エフェクト生成
			ParticleController pc = ParticleManager.View( this._Target.gameObject, eff.EffectName );

			if( pc == null )
			{
				return;
			}

			this._EnchantEffect.Add( eff.EffectName, pc );
		}
	}

	//! 発動条件チェック
	bool CheckConditions( EnchantInvocationConditions cond, EfficacyItem eff )
	{
		// Returns true when the condition holds; kinds not handled below count as failing.
		switch( cond.Conditions )
		{
		// Telmerio holds when the target's CharaId, as a string, is among the condition values.
		case EnchantDefine.InvocationConditions.Telmerio:
			string chara = eff.Target.CharaId.ToString();
			for( int idx = 0; idx < cond.GetValues().Length; idx++ )
			{
				if( cond.GetValues()[ idx ] == chara )
				{
					return true;
				}
			}
			break;
		case EnchantDefine.InvocationConditions.WithinTimes:
			// WithinTimes holds while GameTime has not passed the value: with value 60 it holds
			// until GameTime exceeds 60.
			if( TimeController.Instance.GameTime <= cond.GetIntValue() )
			{
				return true;
			}
			break;
		case EnchantDefine.InvocationConditions.AfterTimes:
			// AfterTimes holds once RemainingTime falls to the value or below.
			if( TimeController.Instance.RemainingTime <= cond.GetIntValue() )
			{
				return true;
			}
			break;
		case EnchantDefine.InvocationConditions.HitPoint:
			// 千日手にならないように＝にしとくか…
			int hp = ( int )((double)this._Target.MaxHitPoint * (double)cond.GetIntValue() / 100);
			if( hp >= this._Target.HitPoint )
			{
				return true;
			}
			break;
		}

		return false;
	}

	//! 同じ耐性を探す
	CharacterTolerance ContainsTolerance( MstTolerance tolerance, bool eternity )
	{
		// Non-eternity tolerances match by Index. Eternity ones match by Target and adding
		// process, and damage tolerances must also share DamageCutTargetId.
		foreach( CharacterTolerance item in this._ToleranceList )
		{
			if( eternity == false )
			{
				if( item.Index == tolerance.index )
					return item;

				continue;
			}

			if( ( int )item.Target != tolerance.target )
				continue;

			if( ( int )item.Process != tolerance.addingProcess )
				continue;

			if( item.Target != CharacterTolerance.ToleranceTarget.Damage )
				return item;

			if( item.DamageCutTargetId == tolerance.targetId )
				return item;
		}

		return null;
	}

	//! 耐性の追加
	void InternalCall_AddTolerance( MstTolerance tolerance, bool eternity )
	{
		// A matching tolerance is strengthened through AddTolerance instead of adding a second
		// entry.
		CharacterTolerance tol = this.ContainsTolerance( tolerance, eternity );
		if( tol != null )
		{
			tol.AddTolerance( tolerance.value );
			return;
		}

		tol = new CharacterTolerance();
		tol.Initialzie( tolerance, eternity );
		this._ToleranceList.Add( tol );
	}

	//! 耐性に時間効果を加算
	public void AddEternityTolerance( MstTolerance tolerance)
	{
		this.InternalCall_AddTolerance( tolerance, true );
	}

	//! 耐性にボナスを加算
	public void AddTolerance( string index)
	{
		// Looks up the master data by index and adds it as a non-eternity tolerance.
		MstTolerance tolerance = ILoadJsonUserDefault<MstTolerance>.GetInstance().Get( index );
		this.InternalCall_AddTolerance( tolerance, false );
	}

	//! 耐性を減らしてリストから削除
	public void RemoveTolerance( string index )
	{
		// 削除処理
		MstTolerance data = ILoadJsonUserDefault<MstTolerance>.GetInstance().Get( index );
		CharacterTolerance tol = null;
		for( int i = 0; i < this._ToleranceList.Count(); i++ )
		{
			tol = this._ToleranceList[i];
			if( tol.Index != index )
				continue;

			// An entry leaves the list only when RemoveTolerance returns true; entries that return
			// false stay, and the search moves on.
			if( tol.RemoveTolerance( data.value ) == true )
			{
				this._ToleranceList.RemoveAt( i );
				break;
			}
		}
	}

	//! 異常状態種別から耐性をとる
	public CharacterTolerance GetAbnormalTolerance( EnchantDefine.AbnormalityKind kind )
	{
		CharacterTolerance.ToleranceTarget type;
		// Only Poison, Paralysis and WaterMove (mapped to Slow) have tolerances; every other kind
		// gets null.
		switch( kind )
		{
		case EnchantDefine.AbnormalityKind.Poison: type = CharacterTolerance.ToleranceTarget.Poison; break;
		case EnchantDefine.AbnormalityKind.Paralysis: type = CharacterTolerance.ToleranceTarget.Paralysis; break;
		case EnchantDefine.AbnormalityKind.WaterMove: type = CharacterTolerance.ToleranceTarget.Slow; break;

		default:
			return null;
		}

		// type の最大値を取り出す
		CharacterTolerance ret = null;
		foreach( CharacterTolerance item in this._ToleranceList )
		{
			if( item.Target != type )
				continue;

			// The strongest tolerance of the type wins: values 20 and 50 return the 50 entry.
			if( ret == null || ret.Value < item.Value)
				ret = item;
		}

		return ret;
	}

	//! 耐性をダメージカット率にして出力する
	public float GetDamageTolerance( WeaponStatus status )
	{
		if( this._ToleranceList == null )
			return 0f;

		float result = 0f;
		// Addition tolerances accumulate up to 100, and the others replace the running total only
		// when larger. The order matters: 60 followed by an Addition of 30 gives 90.
		System.Func<CharacterTolerance, float, float> sum = ( tol, param ) =>
		{
			if( tol.Process == CharacterTolerance.AddingProcess.Addition )
			{
				param += tol.Value;
				if( param > 100 )
				{
					param = 100f;
				}
			}
			else if( tol.Value > param )
			{
				param = tol.Value;
			}
			return param;
		};


		foreach( CharacterTolerance item in this._ToleranceList )
		{
			if( item.Target != CharacterTolerance.ToleranceTarget.Damage )
				continue;

			// A DamageCutTargetId of -1 applies to every weapon kind.
			if( item.DamageCutTargetId == status.KindID
				||
				item.DamageCutTargetId == -1 )
			{
				result = sum( item, result );
			}
		}

		// Turns the percentage into a multiplier: a total of 80 gives 0.2, and no matching
		// tolerance gives 1.
		return 1f - result / 100f;
	}

	//! 初期化
	public void Initialize( CharacterCore target)
	{
		this._Target = target;
		this._EfficacyList = new List<EfficacyItem>();
		this._EnchantEffect = new Dictionary<string, ParticleController>();
		this._ToleranceList = new List<CharacterTolerance>();
	}

	//! エンチャント効果更新
	public void UpdateMain()
	{
		// For each entry, ticks its timers, rechecks its conditions and then its particle. An
		// ended entry is removed and the next one shifts into slot i, so i advances only when
		// nothing was removed.
		for( int i = 0; i < this._EfficacyList.Count; )
		{
			this._EfficacyList[i].UpdateEfficacy();

			// 発動条件を更新
			this.UpdateConditions( this._EfficacyList[i]);

			this.CanDisPlayPartties( this._EfficacyList[i]);

			if( this._EfficacyList[i].IsEnded == true )
			{
				this.RemoveEnchant( this._EfficacyList[i]);
			}
			else
			{
				i++;
			}
		}
	}

	void CanDisPlayPartties( EfficacyItem eff )
	{
		// Particles of characters on the player's own team are left alone. For other characters, a
		// live entry's particle is stopped while the character carries the same flag that
		// AddEnchant checks before spawning.
		if( this._Target == null )
			return;

		// 自分ならそのまま見えなくなる
		if( ObjectPlayer.CheckOwnTeamOfPlayable( this._Target))
			return;

		// エンチャント効果が発動しない状態なら
		if( eff.IsBreak == true
			|| eff.IsEnded)
			return;

		if( eff.EffectName.IsNullOrEmpty() )
			return;

		if( this._EnchantEffect.ContainsKey( eff.EffectName) == false )
			return;

		// エンチャントのエフェクトがさらされているようなら
		if( this._Target.CheckChrFlag( 134217728u ) == true )
		{
			this._EnchantEffect[eff.EffectName].Stop();
		}
	}

	//! エンチャントが受けているかどうか
	public bool IsReciveEnchant()
	{
		// Broken entries count too, so an enchant that is held back still reports true.
		return this._EfficacyList.Count > 0;
	}
}
