/*
 * Bullet hit trigger that can damage many characters. When the weapon's HitInterval is positive,
 * it keeps damaging each character at that interval while contact lasts. OnTriggerCharacter hits
 * once on contact and records the character in _TargetList. Update re-hits recorded characters
 * whose interval controller fires and frees slots whose character gains ReleaseTargetFlags, while
 * OnTriggerExit frees the slot of a character that leaves. Setup must run first to load _Setting
 * and empty the list. Both trigger callbacks always return false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MultiHitTrigger : HitTriggerBase
{
	/*------------------------------------------------------
		private variables
	------------------------------------------------------*/
	private const uint SkipTargetFlag		= 2u;
	private const uint InvalidTargetFlags	= 270540806u;
	private const uint ReleaseTargetFlags	= 6u;

	/// <summary>
	/// Holds one tracked character and its own repeat timer. A null core marks a free slot that can
	/// be reused.
	/// </summary>
	struct HitTargetContainer
	{
		public CharacterCore			core;
		public IntervalController		_Interval;
	}

	[SerializeField]
	private List<HitTargetContainer>	_TargetList		= new List<HitTargetContainer>();

	private HitTriggerSetting			_Setting;

	/*------------------------------------------------------
		private methods
	------------------------------------------------------*/
	// ヒット処理
	private void HitProcess(CharacterCore core)
	{
		// ヒットパーティクル、SE再生
		Bullet.Weapon.PlayHitSE(core.gameObject);
		Bullet.Weapon.PlayHitParticle(core.gameObject);
		
		if(!core.CheckChrFlag(InvalidTargetFlags) 
		   && (core.HitPoint-UtilityGame.GetDamageAddRate(Bullet.Owner, core, Bullet.Weapon)) <= 0)
		{
			SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner,core);
		}

		Vector3 dir = Bullet.transform.position - core.transform.position;
		dir.y = 0;
		dir = dir.normalized;

		// ダメージ
		core.OnDamage(Bullet.Owner, Bullet.Weapon, dir, Bullet.KnockDown);
	}

	/*------------------------------------------------------
		public methods
	------------------------------------------------------*/
	public override void Setup()
	{
		base.Setup ();

		_Setting = ((WeaponBulletBase)Bullet.Weapon).HitTrigger;

		// マルチヒットリストをクリア
		_TargetList.Clear ();
	}

	public override bool OnTriggerCharacter(CharacterCore core)
	{
		if (Bullet.Owner == null)
		{
			return false;
		}
		
		// リストに存在するならやめる
		if (_TargetList.Select (x => x.core).Contains (core)) 
		{
			return false;
		}

		if (core.CheckChrFlag(SkipTargetFlag))
		{
			return false;
		}

		// With a HitInterval of zero or less nothing is recorded, so every trigger call hits
		// again.
		if (_Setting.HitInterval > 0) {
			bool is_assigned = false;
			for (int ii = 0; ii < _TargetList.Count; ii ++) {
				if(_TargetList[ii].core == null)	{
					// HitTargetContainer is a struct, so the list element is copied, changed and
					// written back. Changing only the copy would leave the list as it was.
					HitTargetContainer target = _TargetList[ii];
					target.core = core;
					target._Interval.CountDownReset();
					_TargetList[ii] = target;
					is_assigned = true;
					break;
				}
			}

			if(!is_assigned)	{
				HitTargetContainer target = new HitTargetContainer();
				target._Interval = new IntervalController ();
				target.core = core;
				target._Interval.Interval = _Setting.HitInterval;
				target._Interval.CountDownReset();
				_TargetList.Add (target);
			}
		}

		HitProcess(core);

		return false;
	}

	public override bool OnTriggerField(Vector3 hitPos)
	{
		return false;
	}

	public override void OnTriggerExit(CharacterCore core)
	{
		for (int ii = 0; ii < _TargetList.Count(); ii ++) {
			HitTargetContainer target = _TargetList[ii];
			if (target.core == null) 
			{
				continue;
			}

			// Matches by UniqueID and frees only the first matching slot.
			if (_TargetList [ii].core.UniqueID == core.UniqueID)
			{
				target = _TargetList [ii];
				target.core = null;
				_TargetList[ii] = target;
				return;
			}
		}
	}

	public override void Update()
	{
		for (int ii = 0; ii < _TargetList.Count(); ii ++) {
			HitTargetContainer target = _TargetList[ii];

			if (target.core == null) 
			{
				continue;
			}
			if (_TargetList [ii].core.CheckChrFlag(ReleaseTargetFlags))
			{
				target = _TargetList [ii];
				target.core = null;
				_TargetList[ii] = target;
			} 
			else
			{
				if(_TargetList[ii]._Interval.CountDownTime(true))
				{
					HitProcess(_TargetList[ii].core);
				}
			}
		}
	}
}
