/*
 * Applies the efficacies of one enchant definition from an owner character to the owner, its
 * target, players of its own or hostile team, and units of either team, and removes them again.
 * Initailize must run first, because it creates the four target lists that the other methods
 * clear, fill and read. ExecuteEnchant and UpdateEnchant both branch on Range. A Range of -1 goes
 * through AdaptationAll, which reapplies every efficacy to whole team lists. Any other value goes
 * through AdaptationSearch, whose range searches cache their hits and set a per-kind flag so later
 * efficacies of that kind reuse the list. UpdateEnchant first prunes cached entries that left
 * range or carry flag 2097158, and InvalidEnchantAll strips the efficacies from everything still
 * cached.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The serialized fields hold the enchant definition, owner and target. The four lists are created
/// only by Initailize, so ExecuteEnchant, UpdateEnchant, InvalidEnchantAll and the IsRecive queries
/// all need it to have run.
/// </summary>
[System.Serializable]
public class EnchantController {
/// <summary> particle. </summary>
	private ParticleController _Particle;

/// <summary> enchant parameter. </summary>
	[SerializeField]
	private MstEnchant _Enchant;

/// <summary> parent chara. </summary>
	[SerializeField]
	private CharacterCore _Owner;

/// <summary> target chara. </summary>
	[SerializeField]
	private CharacterCore _Target;

/// <summary> friend players list.</summary>
	private List<PlayerCore> _FriendPlayeies;

/// <summary> enemy players list.</summary>
	private List<PlayerCore> _EnemyPlayeies;

/// <summary> friend units list.</summary>
	private List<CharacterUnit> _FriendUnits;

/// <summary> enemy units list.</summary>
	private List<CharacterUnit> _EnemyUnits;

/// <summary> Searched for friend. </summary>
	private bool _SearchFriends;

/// <summary> Searched for enemy. </summary>
	private bool _SearchEnemies;

/// <summary> Searched for friend unit. </summary>
	private bool _SearchFriendUnit;

/// <summary> Searched for enemy unit. </summary>
	private bool _SearchEnemyUnit;

/// <summary> weapon ID. </summary>
	private string _WeaponId;

/// <summary> Whether to skip continuation determination. </summary>
	private bool _SkipnContinuationWhenActive;

//----------------------------------------------------------------------
//		アクセサメソッド
//----------------------------------------------------------------------
//----------------------------------------------------------------------
/// <summary>
/// particle fetch.
/// </summary>
//----------------------------------------------------------------------
	public ParticleController Particle{
		// Null until ExecuteEnchant or PlayParticle shows the effect, and set back to null by
		// StopParticle.
		get{ return _Particle; }
	}

//----------------------------------------------------------------------
/// <summary>
/// weapon ID.
/// </summary>
//----------------------------------------------------------------------
	public string WeaponId{
		// Read by the Weapon invocation condition; while it is null or empty, every Weapon
		// condition counts as unmet.
		get{ return _WeaponId; }
		set{ _WeaponId = value; }
	}

//----------------------------------------------------------------------
/// <summary>
/// Whether to skip continuation determination.
/// </summary>
//----------------------------------------------------------------------
	public bool SkipContinuation{
		// When true, the character overload of CanActivateEnchant returns true before looking at
		// any condition, so AdaptationAll and AdaptationSearch apply efficacies regardless of
		// weapon, time or hit-point rules.
		get{ return _SkipnContinuationWhenActive; }
		set{ _SkipnContinuationWhenActive = value; }
	}

//----------------------------------------------------------------------
//		プライベートメソッド
//----------------------------------------------------------------------
//----------------------------------------------------------------------
/// <summary>
/// Search the allies.
/// </summary>
/// <param name="eff"> effect. </param>
//----------------------------------------------------------------------
	private void SearchOnFriends(EnchantEfficacy eff){
		// Set before the search so AdaptationSearch treats the friend list as built for the rest
		// of this pass, even if the search finds nobody.
		this._SearchFriends = true;
		// The filter returns true for the owner, for players carrying flag 2097158 and for players
		// already in the list, and false otherwise.
		System.Func<PlayerCore, bool> filter = (PlayerCore obj) => {
			if( obj.UniqueID == this._Owner.UniqueID ){
				return true;
			}
			if( obj.CheckChrFlag(2097158) ){
				return true;
			}
			if( this._FriendPlayeies.Contains(obj) ){
				return true;
			}
			return false;
		};
		// Applies the efficacy to each hit and returns the player unchanged; with eff null, as
		// from the Friend case of AdaptationSearch, nothing is applied and the call only collects
		// hits.
		System.Func<PlayerCore, PlayerCore> hitResult = (PlayerCore obj) => {
			if(eff != null){
				obj.Status.AddEnchant(eff);
			}
			return obj;
		};
		this._FriendPlayeies.Clear();
		// Position and Range are static settings on FindRangeInTargetController, so they must be
		// set right before each search call; any other search in between would replace them.
		FindRangeInTargetController.Position	= this._Owner.transform.position;
		FindRangeInTargetController.Range		= this._Enchant.Range;
		FindRangeInTargetController.FindTargetInRangeNonAlloc(
			ref this._FriendPlayeies,
			SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.OwnTeam),
			filter,
			hitResult
		);
	}

//----------------------------------------------------------------------
/// <summary>
/// Is the enemy, such as searching for.
/// </summary>
/// <param name="eff"> effect. </param>
//----------------------------------------------------------------------
	private void SearchOnEnemies(EnchantEfficacy eff){
		// Mirrors SearchOnFriends for the owner's hostile team, filling _EnemyPlayeies and setting
		// _SearchEnemies.
		this._SearchEnemies = true;
		System.Func<PlayerCore, bool> filter = (PlayerCore obj) => {
			if( obj.UniqueID == this._Owner.UniqueID ){
				return true;
			}
			if( obj.CheckChrFlag(2097158) ){
				return true;
			}
			if( this._FriendPlayeies.Contains(obj) ){
				return true;
			}
			return false;
		};
		System.Func<PlayerCore, PlayerCore> hitResult = (PlayerCore obj) => {
			if(eff != null){
				obj.Status.AddEnchant(eff);
			}
			return obj;
		};
		this._EnemyPlayeies.Clear();
		FindRangeInTargetController.Position	= this._Owner.transform.position;
		FindRangeInTargetController.Range		= this._Enchant.Range;
		FindRangeInTargetController.FindTargetInRangeNonAlloc(
			ref this._EnemyPlayeies,
			SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.HostileTeam),
			filter,
			hitResult
		);
	}

//----------------------------------------------------------------------
/// <summary>
/// Search the ally unit.
/// </summary>
/// <param name="eff"> effect. </param>
//----------------------------------------------------------------------
	private void SearchOnFrindUnit(EnchantEfficacy eff){
		// Unit searches filter on the unit's leader: the filter returns true for units without a
		// leader, a unit whose UniqueId equals the owner's UniqueID, units led by a General-type
		// character and units already in _FriendUnits.
		this._SearchFriendUnit = true;
		System.Func<CharacterUnit, bool> filter = (CharacterUnit obj) => {
			if( obj.LeaderChar == null ){
				return true;
			}
			if( obj.UniqueId == this._Owner.UniqueID ){
				return true;
			}
			if( obj.LeaderChar.CharType == CharacterCore.CharacterType.General ){
				return true;
			}
			if( this._FriendUnits.Contains(obj) ){
				return true;
			}
			return false;
		};
		// Unit enchants go on the CharacterUnit itself rather than on a Status object.
		System.Func<CharacterUnit, CharacterUnit> hitResult = (CharacterUnit obj) => {
			if(eff != null){
				obj.AddEnchant(eff);
			}
			return obj;
		};
		// The unit lists are cleared only here and pruned only in AdaptationContinuation;
		// ExecuteEnchant leaves them as they are until the next unit search of that side.
		this._FriendUnits.Clear();
		FindRangeInTargetController.Position	= this._Owner.transform.position;
		FindRangeInTargetController.Range		= this._Enchant.Range;
		FindRangeInTargetController.FindTargetInRangeNonAlloc(
			ref this._FriendUnits,
			SystemBase<UnitController>.Instance.GetUnitList(this._Owner.OwnTeam),
			filter,
			hitResult
		);
	}

//----------------------------------------------------------------------
/// <summary>
/// Pursuit of the enemy unit.
/// </summary>
/// <param name="eff"> effect. </param>
//----------------------------------------------------------------------
	private void SearchOnEnemyUnit(EnchantEfficacy eff){
		// Same search as SearchOnFrindUnit against the owner's hostile team, filling _EnemyUnits.
		this._SearchEnemyUnit = true;
		System.Func<CharacterUnit, bool> filter = (CharacterUnit obj) => {
			if( obj.LeaderChar == null ){
				return true;
			}
			if( obj.UniqueId == this._Owner.UniqueID ){
				return true;
			}
			if( obj.LeaderChar.CharType == CharacterCore.CharacterType.General ){
				return true;
			}
			if( this._EnemyUnits.Contains(obj) ){
				return true;
			}
			return false;
		};
		System.Func<CharacterUnit, CharacterUnit> hitResult = (CharacterUnit obj) => {
			if(eff != null){
				obj.AddEnchant(eff);
			}
			return obj;
		};
		this._EnemyUnits.Clear();
		FindRangeInTargetController.Position	= this._Owner.transform.position;
		FindRangeInTargetController.Range		= this._Enchant.Range;
		FindRangeInTargetController.FindTargetInRangeNonAlloc(
			ref this._EnemyUnits,
			SystemBase<UnitController>.Instance.GetUnitList(this._Owner.HostileTeam),
			filter,
			hitResult
		);
	}

//----------------------------------------------------------------------
/// <summary>
/// Compatible all kinds.
/// </summary>
//----------------------------------------------------------------------
	private void AdaptationAll(){
		// Handles Range -1. Nothing is cached, so every call applies each efficacy straight to the
		// owner, the target or full team lists. The lambda captures the variable eff, not its
		// value, so each filter call checks CanActivateEnchant against the efficacy the loop is
		// currently on.
		EnchantEfficacy	eff = null;
		System.Func<PlayerCore, bool> filter           = (PlayerCore chara) => {
			if(chara == null){
				return true;
			}
			if( chara.UniqueID == this._Owner.UniqueID ){
				return true;
			}
			if( chara.CheckChrFlag(2097158) ){
				return true;
			}
			if( !this.CanActivateEnchant(eff, chara) ){
				return true;
			}
			return false;
		};
		// A continue inside the switch moves on to the next efficacy, which has the same effect as
		// break here.
		for(int j=0; j<this._Enchant.EfficacyList.Count; j++){
			eff = this._Enchant.EfficacyList[j];
			switch(eff.TargetKind){
			case EnchantDefine.TargetKind.Player:
				// The Player and Target kinds skip the efficacy when the character carries flag
				// 2097158 or fails its activation conditions.
				if( this._Owner.CheckChrFlag(2097158) ){
					continue;
				}
				if( !this.CanActivateEnchant(eff, this._Owner) ){
					continue;
				}
				this._Owner.Status.AddEnchant(eff);
				break;
			case EnchantDefine.TargetKind.Target:
				if(this._Target == null){
					continue;
				}
				if( this._Target.CheckChrFlag(2097158) ){
					continue;
				}
				if( !this.CanActivateEnchant(eff, this._Target) ){
					continue;
				}
				this._Target.Status.AddEnchant(eff);
				break;
			case EnchantDefine.TargetKind.Friend:{
					PlayerCore	nearestTarget = null;
					// Friend picks one nearest player from the owner's team. The filter returns
					// true for null entries, the owner, flagged players and players failing the
					// conditions. The efficacy is applied only when the call returns true.
					if(FindRangeInTargetController.FindNearestTargetInRange(
							ref	nearestTarget,
							SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.OwnTeam),
							filter,
							null
					)){
						nearestTarget.Status.AddEnchant(eff);
					}
				}
				break;
			case EnchantDefine.TargetKind.Friends:
				// Friends applies to every teammate except the owner and flagged players, with no
				// range or condition check.
				foreach( PlayerCore obj in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.OwnTeam) ){
					if( obj.UniqueID == this._Owner.UniqueID ){
						continue;
					}
					if( obj.CheckChrFlag(2097158) ){
						continue;
					}
					obj.Status.AddEnchant(eff);
				}
				break;
			case EnchantDefine.TargetKind.Enemy:{
					PlayerCore	nearestTarget = null;
					if(FindRangeInTargetController.FindNearestTargetInRange(
							ref	nearestTarget,
							SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.HostileTeam),
							filter,
							null
					)){
						nearestTarget.Status.AddEnchant(eff);
					}
				}
				break;
			case EnchantDefine.TargetKind.Enemies:
				foreach( PlayerCore obj in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.HostileTeam) ){
					if( obj.UniqueID == this._Owner.UniqueID ){
						continue;
					}
					if( obj.CheckChrFlag(2097158) ){
						continue;
					}
					obj.Status.AddEnchant(eff);
				}
				break;
			// Unit kinds apply to every unit of that team with no filter at all.
			case EnchantDefine.TargetKind.OwnUnit:
				foreach( CharacterUnit obj in SystemBase<UnitController>.Instance.GetUnitList(this._Owner.OwnTeam) ){
					obj.AddEnchant(eff);
				}
				break;
			case EnchantDefine.TargetKind.HostileUnit:
				foreach( CharacterUnit obj in SystemBase<UnitController>.Instance.GetUnitList(this._Owner.HostileTeam) ){
					obj.AddEnchant(eff);
				}
				break;
			}
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// Check whether there is compatible.
/// </summary>
//----------------------------------------------------------------------
	private void AdaptationSearch(){
		// Used for any Range other than -1. The search flags, reset by the caller, let the first
		// efficacy of a kind run the range search and later ones reuse its list. Example: with two
		// Friends efficacies A then B, A triggers SearchOnFriends(A), which applies A to each hit,
		// and B then loops over _FriendPlayeies.
		EnchantEfficacy	eff = null;
		System.Func<PlayerCore, bool> filter           = (PlayerCore chara) => {
			if(chara == null){
				return true;
			}
			if( chara.UniqueID == this._Owner.UniqueID ){
				return true;
			}
			if( chara.CheckChrFlag(2097158) ){
				return true;
			}
			if( !this.CanActivateEnchant(eff, chara) ){
				return true;
			}
			return false;
		};
		for(int j=0; j<this._Enchant.EfficacyList.Count; j++){
			eff = this._Enchant.EfficacyList[j];
			switch(eff.TargetKind){
			// Here break leaves the switch and so skips the efficacy, as continue does in
			// AdaptationAll.
			case EnchantDefine.TargetKind.Player:
				if( this._Owner.CheckChrFlag(2097158) ){
					break;
				}
				if( !this.CanActivateEnchant(eff, this._Owner) ){
					break;
				}
				this._Owner.Status.AddEnchant(eff);
				break;
			case EnchantDefine.TargetKind.Target:
				if(this._Target == null){
					break;
				}
				if( this._Target.CheckChrFlag(2097158) ){
					break;
				}
				if( !this.CanActivateEnchant(eff, this._Target) ){
					break;
				}
				this._Target.Status.AddEnchant(eff);
				break;
			case EnchantDefine.TargetKind.Friend:
				// Friend searches with a null efficacy so the list is only collected; an empty
				// result skips the efficacy.
				if(!this._SearchFriends){
					this.SearchOnFriends(null);
				}
				if(this._FriendPlayeies.Count == 0){
					break;
				}
				PlayerCore	nearestTarget = null;
				// The nearest pick gets the whole team list and the condition filter, not
				// _FriendPlayeies; the cached list only decides whether the pick is tried at all.
				if(FindRangeInTargetController.FindNearestTargetInRange(
						ref	nearestTarget,
						SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.OwnTeam),
						filter,
						null
				)){
					nearestTarget.Status.AddEnchant(eff);
				}
				break;
			case EnchantDefine.TargetKind.Friends:
				// The first Friends efficacy applies itself during the search; later ones walk the
				// cached list, skipping only the owner, with no flag or condition check.
				if(!this._SearchFriends){
					this.SearchOnFriends(eff);
				}else{
					foreach( PlayerCore obj in this._FriendPlayeies ){
						if( obj.UniqueID == this._Owner.UniqueID ){
							continue;
						}
						obj.Status.AddEnchant(eff);
					}
				}
				break;
			// Enemy mirrors Friend, using the hostile team and _EnemyPlayeies.
			case EnchantDefine.TargetKind.Enemy:{
					if(!this._SearchEnemies){
						this.SearchOnEnemies(null);
					}
					if(this._EnemyPlayeies.Count == 0){
						break;
					}
					PlayerCore	nearestTarget2 = null;
					if(FindRangeInTargetController.FindNearestTargetInRange(
							ref	nearestTarget2,
							SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(this._Owner.HostileTeam),
							filter,
							null
					)){
						nearestTarget2.Status.AddEnchant(eff);
					}
				}
				break;
			case EnchantDefine.TargetKind.Enemies:
				// Enemies mirrors Friends for the hostile team.
				if(!this._SearchEnemies){
					this.SearchOnEnemies(eff);
				}else{
					foreach( PlayerCore obj in this._EnemyPlayeies ){
						if( obj.UniqueID == this._Owner.UniqueID ){
							continue;
						}
						obj.Status.AddEnchant(eff);
					}
				}
				break;
			case EnchantDefine.TargetKind.OwnUnit:
				// Unit kinds follow the same first-search-then-reuse pattern, with no check at all
				// when the list is reused.
				if(!this._SearchFriendUnit){
					this.SearchOnFrindUnit(eff);
				}else{
					foreach( CharacterUnit obj in this._FriendUnits ){
						obj.AddEnchant(eff);
					}
				}
				break;
			case EnchantDefine.TargetKind.HostileUnit:
				if(!this._SearchEnemyUnit){
					this.SearchOnEnemyUnit(eff);
				}else{
					foreach( CharacterUnit obj in this._EnemyUnits ){
						obj.AddEnchant(eff);
					}
				}
				break;
			}
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// A subject to rule out range.
/// </summary>
//----------------------------------------------------------------------
	private void	AdaptationContinuation(){
		// Prunes cached targets before UpdateEnchant searches again. Each loop advances index only
		// when the entry stays, because RemoveAt shifts later entries down. Distance is compared
		// squared: with Range 5 the limit is 25, so a player at offset (3,0,4) has sqrMagnitude 25
		// and stays, while one at (3,0,5) gives 34 and loses this enchant's efficacies.
		if(this._FriendPlayeies == null){
			return;
		}
		int index=0;
		while(index<this._FriendPlayeies.Count){
			// Players carrying flag 2097158 lose the enchant and leave the list whatever their
			// distance.
			if( this._FriendPlayeies[index].CheckChrFlag(2097158) ){
				this.InvalidEnchant(this._FriendPlayeies[index]);
				this._FriendPlayeies.RemoveAt(index);
			}else{
				Vector3 diff = this._FriendPlayeies[index].transform.position - this._Owner.transform.position;
				if(diff.sqrMagnitude > this._Enchant.Range*this._Enchant.Range){
					this.InvalidEnchant(this._FriendPlayeies[index]);
					this._FriendPlayeies.RemoveAt(index);
				}else{
					index++;
				}
			}
		}
		// A null enemy list returns here, before the unit lists are checked.
		if(this._EnemyPlayeies == null){
			return;
		}
		index=0;
		while(index<this._EnemyPlayeies.Count){
			if( this._EnemyPlayeies[index].CheckChrFlag(2097158) ){
				this.InvalidEnchant(this._EnemyPlayeies[index]);
				this._EnemyPlayeies.RemoveAt(index);
			}else{
				Vector3 diff = this._EnemyPlayeies[index].transform.position - this._Owner.transform.position;
				if(diff.sqrMagnitude > this._Enchant.Range*this._Enchant.Range){
					this.InvalidEnchant(this._EnemyPlayeies[index]);
					this._EnemyPlayeies.RemoveAt(index);
				}else{
					index++;
				}
			}
		}
		index=0;
		while(index<this._FriendUnits.Count){
			// Null units, or units without a gameObject, are dropped without calling
			// InvalidEnchant, since the unit overload reads target.OwnTeam and has no null check.
			if(this._FriendUnits[index] == null || this._FriendUnits[index].gameObject == null){
				this._FriendUnits.RemoveAt(index);
				continue;
			}
			Vector3 diff = this._FriendUnits[index].transform.position - this._Owner.transform.position;
			if(diff.sqrMagnitude > this._Enchant.Range*this._Enchant.Range){
				this.InvalidEnchant(this._FriendUnits[index]);
				this._FriendUnits.RemoveAt(index);
			}else{
				index++;
			}
		}
		index=0;
		while(index<this._EnemyUnits.Count){
			if(this._EnemyUnits[index] == null || this._EnemyUnits[index].gameObject == null){
				this._EnemyUnits.RemoveAt(index);
				continue;
			}
			Vector3 diff = this._EnemyUnits[index].transform.position - this._Owner.transform.position;
			if(diff.sqrMagnitude > this._Enchant.Range*this._Enchant.Range){
				this.InvalidEnchant(this._EnemyUnits[index]);
				this._EnemyUnits.RemoveAt(index);
			}else{
				index++;
			}
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// The target nullity.
/// </summary>
/// <param name="target">  target. </param>
//----------------------------------------------------------------------
	private void InvalidEnchant(CharacterCore target){
		// Removes only the efficacies this target could have received from this enchant, chosen by
		// comparing the target's team with the owner's. Example: for a hostile-team player,
		// Target, Enemy and Enemies efficacies are removed, while Player, Friend and Friends ones
		// are left alone.
		if(target == null){
			return;
		}
		EnchantEfficacy			eff;
		ChrDefine.UnitTeam		team  = target.OwnTeam;
		for(int j=0; j<this._Enchant.EfficacyList.Count; j++){
			eff = this._Enchant.EfficacyList[j];
			if(eff.TargetKind == EnchantDefine.TargetKind.Target){
				target.Status.RemoveEnchant(eff);
			}else if(this._Owner.OwnTeam == team){
				// Same-team removal is skipped while no BattleSystemManager instance exists, so
				// own-team enchants stay on in that state.
				if(!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance()){
					continue;
				}
				// The Player kind is removed only when the target is the owner itself; a teammate
				// passed here has no Player efficacy removed.
				if(target.UniqueID == this._Owner.UniqueID && eff.TargetKind == EnchantDefine.TargetKind.Player){
					target.Status.RemoveEnchant(eff);
				}else if(eff.TargetKind == EnchantDefine.TargetKind.Friends || eff.TargetKind == EnchantDefine.TargetKind.Friend){
					target.Status.RemoveEnchant(eff);
				}
			}else if(this._Owner.HostileTeam == team){
				if(eff.TargetKind == EnchantDefine.TargetKind.Enemy || eff.TargetKind == EnchantDefine.TargetKind.Enemies){
					target.Status.RemoveEnchant(eff);
				}
			}
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// The target nullity.
/// </summary>
/// <param name="target">  target. </param>
//----------------------------------------------------------------------
	private void InvalidEnchant(CharacterUnit target){
		// Unit version; target must be non-null, since target.OwnTeam is read at once. Target
		// efficacies are removed from any unit, OwnUnit ones from own-team units and HostileUnit
		// ones from hostile-team units.
		EnchantEfficacy			eff;
		ChrDefine.UnitTeam		team  = target.OwnTeam;
		for(int j=0; j<this._Enchant.EfficacyList.Count; j++){
			eff = this._Enchant.EfficacyList[j];
			if(eff.TargetKind == EnchantDefine.TargetKind.Target){
				target.RemoveEnchant(eff);
			}else if(this._Owner.OwnTeam == team){
				if(eff.TargetKind == EnchantDefine.TargetKind.OwnUnit){
					target.RemoveEnchant(eff);
				}
			}else if(this._Owner.HostileTeam == team){
				if(eff.TargetKind == EnchantDefine.TargetKind.HostileUnit){
					target.RemoveEnchant(eff);
				}
			}
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// Whether to confirm the activation conditions.
/// </summary>
/// <returns></returns>
//----------------------------------------------------------------------
	private bool CanActivateEnchant(EnchantEfficacy eff){
		// Check that needs no character; a null condition list passes.
		if(eff.Conditions == null){
			return true;
		}
		EnchantInvocationConditions	cond = null;
		bool	containCond = false;
		// This uses the same OR rule as the character overload, but without the Telmerio and HitPoint
		// kinds, which need a character.
		for( int v=0; v<eff.Conditions.Count; v++ ){
			cond = eff.Conditions[v];
			// Kinds other than these three are ignored, so a list holding only other kinds returns
			// true.
			switch( cond.Conditions ){
			case EnchantDefine.InvocationConditions.Weapon:
				// Weapon marks the list as conditional before the id check, so an empty WeaponId
				// counts as a failed condition rather than an absent one.
				containCond = true;
				if(this._WeaponId.IsNullOrEmpty()){
					break;
				}
				for( int w=0; w<cond.GetValues().Length; w++ ){
					if( cond.GetValues()[w] == this._WeaponId ){
						return true;
					}
				}
				break;
			case EnchantDefine.InvocationConditions.WithinTimes:
				if( SingletonByMonoBehaviour<TimeController>.Instance.GameTime <= cond.GetIntValue() ){
					return true;
				}
				containCond = true;
				break;
			case EnchantDefine.InvocationConditions.AfterTimes:
				if( SingletonByMonoBehaviour<TimeController>.Instance.RemainingTime <= cond.GetIntValue() ){
					return true;
				}
				containCond = true;
				break;
			}
		}
		// Reached only when no condition was met; the result is false if any recognised condition
		// was present.
		if(containCond){
			return false;
		}
		return true;
	}

//----------------------------------------------------------------------
/// <summary>
/// Whether to confirm the activation condition character .
/// </summary>
//----------------------------------------------------------------------
	private bool CanActivateEnchant(EnchantEfficacy eff, CharacterCore chara){
		// Skipped continuation, a null efficacy or a null condition list all pass at once. chara
		// is dereferenced only after these checks, when conditions exist.
		if(this._SkipnContinuationWhenActive){
			return true;
		}
		if(eff == null){
			return true;
		}
		if(eff.Conditions == null){
			return true;
		}
		EnchantInvocationConditions	cond = null;
		bool	containCond = false;
		// Telmerio compares character ids as strings, so the id is converted once before the loop.
		string	charId = chara.CharaId.ToString();
		// Conditions are ORed: the first one met returns true, and false follows only if at least
		// one recognised condition was present and none was met. Example: Weapon with values [a,
		// b] plus WithinTimes 60, with WeaponId c at GameTime 30, fails Weapon and then passes on
		// WithinTimes.
		for( int v=0; v<eff.Conditions.Count; v++ ){
			cond = eff.Conditions[v];
			switch( cond.Conditions ){
			case EnchantDefine.InvocationConditions.Telmerio:
				for( int w=0; w<cond.GetValues().Length; w++ ){
					if( cond.GetValues()[w] == charId ){
						return true;
					}
				}
				containCond = true;
				break;
			case EnchantDefine.InvocationConditions.Weapon:
				containCond = true;
				if(this._WeaponId.IsNullOrEmpty()){
					break;
				}
				for( int w=0; w<cond.GetValues().Length; w++ ){
					if( cond.GetValues()[w] == this._WeaponId ){
						return true;
					}
				}
				break;
			case EnchantDefine.InvocationConditions.WithinTimes:
				// WithinTimes passes while GameTime is at most the value; AfterTimes passes once
				// RemainingTime drops to the value or below.
				if( SingletonByMonoBehaviour<TimeController>.Instance.GameTime <= cond.GetIntValue() ){
					return true;
				}
				containCond = true;
				break;
			case EnchantDefine.InvocationConditions.AfterTimes:
				if( SingletonByMonoBehaviour<TimeController>.Instance.RemainingTime <= cond.GetIntValue() ){
					return true;
				}
				containCond = true;
				break;
			case EnchantDefine.InvocationConditions.HitPoint:{
					// HitPoint treats the value as a percentage of max hit points, truncated to
					// int. Example: MaxHitPoint 1000 and value 30 give rate 300, so the condition
					// is met at 300 HP or less and fails at 301.
					int rate = (int)((double)chara.MaxHitPoint * cond.GetIntValue() / 100.0);
					if( rate >= chara.HitPoint ){
						return true;
					}
					containCond = true;
				}
				break;
			}
		}
		if(containCond){
			return false;
		}
		return true;
	}

//----------------------------------------------------------------------
//		パブリックメソッド
//----------------------------------------------------------------------
//----------------------------------------------------------------------
/// <summary>
/// Establish a target.
/// </summary>
/// <param name="core">  target. </param>
/// <param name="forced">  compulsion. </param>
//----------------------------------------------------------------------
	public void SetTarget(CharacterCore core, bool forced=false){
		// A target is stored only once an enchant definition exists.
		if(this._Enchant == null){
			return;
		}
		// forced stores the target directly, but only when flag 4 is clear; with flag 4 set,
		// forced has no effect and the target is cleared below.
		if( !core.CheckChrFlag( 4u ) ){
			if( forced ){
				this._Target = core;
				return;
			}
		}
		// Otherwise the target is cleared if flag 8192 or flag 4 is set. Example: SetTarget(c)
		// with only 8192 set leaves _Target null, while SetTarget(c, true) in that case stores c.
		if( core.CheckChrFlag( 8192u ) || core.CheckChrFlag( 4u ) ){
			this._Target = null;
		}else{
			this._Target = core;
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// Start enchanting.
/// </summary>
//----------------------------------------------------------------------
	public void ExecuteEnchant(){
		// Starts a pass. It shows the effect once if a name is set, resets the search flags so the
		// first efficacy of each kind searches again, and clears the player lists before applying.
		if(this._Enchant == null){
			return;
		}
		if( this._Particle == null && !this._Enchant.EffectName.IsNullOrEmpty() ){
// Show effect.
			this._Particle = ParticleManager.View( this._Owner.gameObject, this._Enchant.EffectName );
		}
// Search flag.
		this._SearchFriends		= false;
		this._SearchEnemies		= false;
		this._SearchFriendUnit	= false;
		this._SearchEnemyUnit	= false;
// Clear targets.
		this._FriendPlayeies.Clear();
		this._EnemyPlayeies.Clear();
		// With a Range of -1, AdaptationAll applies to whole teams and caches nothing.
		if(this._Enchant.Range == -1){
			this.AdaptationAll();
		}else{
			this.AdaptationSearch();
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// Update enchanting.
/// </summary>
//----------------------------------------------------------------------
	public void UpdateEnchant(){
		// For Range -1, each update simply reapplies every efficacy; nothing is pruned because
		// nothing is cached.
		if(this._Enchant == null){
			return;
		}
		if(this._Enchant.Range == -1){
			this.AdaptationAll();
			return;
		}
// Search flag.
		this._SearchFriends		= false;
		this._SearchEnemies		= false;
		this._SearchFriendUnit	= false;
		this._SearchEnemyUnit	= false;
// Whether the out of range.
		this.AdaptationContinuation();
// Search.
		this.AdaptationSearch();
	}

//----------------------------------------------------------------------
/// <summary>
/// Initialization.
/// </summary>
//----------------------------------------------------------------------
	public void Initailize(CharacterCore owner, MstEnchant enchant){
		// Must run before any other member, since it creates the four lists. It does not reset the
		// unit search flags; ExecuteEnchant and UpdateEnchant reset all four.
		this._Owner   = owner;
		this._Enchant = enchant;
		this._SearchFriends      = false;
		this._SearchEnemies      = false;
		this._FriendPlayeies     = new List<PlayerCore>();
		this._EnemyPlayeies      = new List<PlayerCore>();
		this._FriendUnits        = new List<CharacterUnit>();
		this._EnemyUnits         = new List<CharacterUnit>();
	}

//----------------------------------------------------------------------
/// <summary>
/// Particle play. 
/// </summary>
//----------------------------------------------------------------------
	public void PlayParticle(){
		// Unlike ExecuteEnchant, this switches the particle to animator control and plays its IN
		// animation; it does nothing while a particle is already held.
		if( this._Particle == null && !this._Enchant.EffectName.IsNullOrEmpty() ){
			this._Particle = ParticleManager.View( this._Owner.gameObject, this._Enchant.EffectName );
			if( this._Particle != null ){
				this._Particle.UseAnimator = true;
				this._Particle.PlayAnimation("IN", null);
			}
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// The particle to stop.
/// </summary>
//----------------------------------------------------------------------
	public void StopParticle(){
		// Clearing the reference after stopping lets PlayParticle or ExecuteEnchant create a new
		// effect.
		if( this._Particle == null ){
			return;
		}
		this._Particle.StopImmediate();
		this._Particle = null;
	}

//----------------------------------------------------------------------
/// <summary>
/// All nullity.
/// </summary>
//----------------------------------------------------------------------
	public void InvalidEnchantAll(){
		// Removes this enchant's efficacies from the owner, the target and every cached player and
		// unit, but leaves the lists themselves filled.
		if(this._Owner == null || this._Enchant == null){
			return;
		}
// Nullity
		this.InvalidEnchant(this._Owner);
		// A null target returns early in the character overload.
		this.InvalidEnchant(this._Target);
		for(int j=0; j<this._FriendPlayeies.Count; j++){
			this.InvalidEnchant(this._FriendPlayeies[j]);
		}
		for(int j=0; j<this._EnemyPlayeies.Count; j++){
			this.InvalidEnchant(this._EnemyPlayeies[j]);
		}
		for(int j=0; j<this._FriendUnits.Count; j++){
			this.InvalidEnchant(this._FriendUnits[j]);
		}
		for(int j=0; j<this._EnemyUnits.Count; j++){
			this.InvalidEnchant(this._EnemyUnits[j]);
		}
	}

//----------------------------------------------------------------------
/// <summary>
/// Is receiving the enchanted ally.
/// </summary>
/// <returns></returns>
//----------------------------------------------------------------------
	public bool IsReciveEnchantFriendPlayeies(){
		// Returns true if any cached friend player's Status reports a received enchant; an empty
		// list gives false.
		for(int j=0; j<this._FriendPlayeies.Count; j++){
			PlayerCore	core = this._FriendPlayeies[j];
			if( core.Status.IsReciveEnchant() ){
				return true;
			}
		}
		return false;
	}

//----------------------------------------------------------------------
/// <summary>
/// Is receiving the enchanted ally units.
/// </summary>
/// <returns></returns>
//----------------------------------------------------------------------
	public bool IsReciveEnchantFriendUnits(){
		// Checks each core of each cached friend unit, skipping null cores, and returns true at
		// the first core whose Status reports a received enchant.
		for(int j=0; j<this._FriendUnits.Count; j++){
			CharacterUnit	unit = this._FriendUnits[j];
			List<UnitCore>	cores = unit.GetUnitArray();
			for(int k=0; k<cores.Count; k++){
				var uCore = cores[k];
				if(uCore == null){
					continue;
				}
				if( uCore.Status.IsReciveEnchant() ){
					return true;
				}
			}
		}
		return false;
	}
}
