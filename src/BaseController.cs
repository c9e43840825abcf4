/*
 * Keeps the bases of the two teams in separate lists, builds sub bases and general bases from
 * templates found under the field's build container, and routes network sync messages to the base
 * they name. Each base carries a unique ID whose top four bits hold the team, and a master base's
 * ID has all lower 28 bits zero. Removing a base nulls its list slot and records its ID in a
 * deduplicated buffer that SendForceDestroyBase sends over the network and then empties. BuildBase
 * also keeps per-team totals of sub base maximum hit points, which GetBaseDamageRate compares with
 * current hit points to scale damage to bases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class BaseController : SystemBase<BaseController>
{
	public enum eBuildType
	{
		NONE = -1,
		Master,				// マスターベース
		Base,				// サブベース
		General				// 将軍ベース
	}

	private GameObject prefabBaseR;
	private GameObject prefabBaseE;
	private GameObject prefabGeneralBase;
	public GameObject prefabDestroyBuildPoint;

	private List<uint> destroyedBaseUniqueIDs = new List<uint>();	// 削除する(したい)BaseUniqueID

	[SerializeField]
	private List<BaseCommon> mBaseList_R = new List<BaseCommon>();
	[SerializeField]
	private List<BaseCommon> mBaseList_E = new List<BaseCommon>();

	/// <summary>
	/// Counts builds made through BuildBase; its value before each increment is the new object's
	/// name suffix, so the first copy is named SubBase_0 or GeneralBase_0.
	/// </summary>
	private int mBuildCount;
	/// <summary>
	/// Counts sub bases built for the local player's team, whichever team the damage rate is later
	/// asked for; GetBaseDamageRate raises its minimum while this is below 3.
	/// </summary>
	private int _ownBaseBuildCount;
	/// <summary>
	/// Sum of MaxHitPoint over every sub base built for each team; removing a base never lowers it,
	/// so it stays the denominator of the damage rate.
	/// </summary>
	private int _totalBaseMaxPoint_R;
	private int _totalBaseMaxPoint_E;

	/// <summary>
	/// Returns the live list, not a copy, so changes made by the caller change this controller's
	/// state.
	/// </summary>
	public List<BaseCommon> GetBaseList_R()
	{
		return mBaseList_R;
	}

	public List<BaseCommon> GetBaseList_E()
	{
		return mBaseList_E;
	}
	public List<uint> DestroyedBaseUniqueIDs
	{
		get { return destroyedBaseUniqueIDs; }
	}

	/// <summary>
	/// Without a network controller instance no handler is registered, and BaseSync messages are
	/// not routed to ReceiveSyncData.
	/// </summary>
	void Awake()
	{
		mBaseList_R.Clear();
		mBaseList_E.Clear();
		this.mBuildCount = 0;

		if (PhotonController.Instance == null)
			return;
		PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.BaseSync, ReceiveSyncData);
	}

	/// <summary>
	/// Bases the object.
	/// </summary>
	/// <param name="_base">Base.</param>
	public void AddBaseObj(BaseCommon _base)
	{
		// Any team other than Republic, including values that are neither team, goes into the
		// Empire list.
		switch (_base.OwnTeam) {
		case ChrDefine.UnitTeam.Republic:
			mBaseList_R.Add(_base);
			break;
		default:
			mBaseList_E.Add(_base);
			break;
		}
	}

	/// <summary>
	/// Bases the list.
	/// </summary>
	/// <returns>The list.</returns>
	public List<BaseCommon> GetBaseList(ChrDefine.UnitTeam team)
	{
		// Empire and Republic get the live lists; any other team gets a new list with Empire bases
		// first, then Republic bases, so adding to it changes nothing here.
		switch (team) {
		default:
			var list = new List<BaseCommon>();
			list.AddRange(mBaseList_E);
			list.AddRange(mBaseList_R);
			return list;

		case ChrDefine.UnitTeam.Empire:
			return mBaseList_E;

		case ChrDefine.UnitTeam.Republic:
			return mBaseList_R;
		}
	}

	/// <summary>
	/// Gets the base master.
	/// </summary>
	/// <returns>The base master.</returns>
	/// <param name="team">Team.</param>
	public BaseMaster GetBaseMaster(ChrDefine.UnitTeam team)
	{
		// The master's ID is the team value shifted into the top four bits with the lower 28 bits
		// zero, the same form IsMaster tests for.
		uint id = (uint)team << 28;

		// Only Empire searches the Empire list; every other team searches the Republic list.
		var base_list = team == ChrDefine.UnitTeam.Empire ? SystemBase<BaseController>.Instance.mBaseList_E : SystemBase<BaseController>.Instance.mBaseList_R;

		for (int i = 0; i < base_list.Count; ++i) {
			// _Baseリストにnullが入ってたら飛ばす
			if (base_list [i] == null)
				continue;

			if (base_list [i].UniqueID == id) {
				return (BaseMaster)base_list [i];
			}
		}

		return null;

	}

	/// <summary>
	/// 現在生きているベースかを確認
	/// </summary>
	/// <returns><c>true</c>, if alive base was checked, <c>false</c> otherwise.</returns>
	/// <param name="_base">Base.</param>
	public bool CheckAliveBase(BaseCommon _base)
	{
		if (_base == null) {
			return false;
		}
		// Removed bases leave null in their slot, so Contains fails for them and they count as not
		// alive.
		var baseList = GetBaseList (_base.OwnTeam);
		if (baseList != null && baseList.Contains (_base)) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Determines whether this instance is master the specified common.
	/// </summary>
	/// <returns><c>true</c> if this instance is master the specified common; otherwise, <c>false</c>.</returns>
	/// <param name="common">Common.</param>
	public bool IsMaster(BaseCommon common)
	{
		// Masks off the team bits: an ID of 2 << 28 leaves 0 and is a master, while (2 << 28) + 5
		// leaves 5 and is not.
		uint result = common.UniqueID & 0xFFFFFFF;

		if (result == 0) {
			// マスター
			return true;
		}

		return false;
	}

	/// <summary>
	/// Bases remove.
	/// </summary>
	/// <param name="_base">Base.</param>
	public void RemoveBase(BaseCommon _base)
	{
		if (_base == null) {
			return;
		}
		// The ID is buffered even when the base is not found in its list.
		SetDestroyedBaseUniqueID(_base.UniqueID);

		if (_base.OwnTeam == ChrDefine.UnitTeam.Republic) {
			int index = mBaseList_R.IndexOf (_base);
			if (index >= 0) {
				// The slot is set to null rather than removed, so other entries keep their
				// indices; the loops in this class skip null slots, and BaseAllClear later empties
				// the lists.
				mBaseList_R [index] = null;
			}
		} else {
			int index = mBaseList_E.IndexOf (_base);
			if (index >= 0) {
				mBaseList_E [index] = null;
			}
		}
	}

	#region 削除ベース管理
	/// <summary>
	/// 破棄したベースの情報をバッファに格納
	/// </summary>
	/// <param name="_uniqueID">破棄したベースのユニークID</param>
	public void SetDestroyedBaseUniqueID(uint _uniqueID)
	{
		// An ID already in the buffer is ignored, so each ID is sent at most once per flush.
		if (destroyedBaseUniqueIDs.Contains (_uniqueID))
			return;

		destroyedBaseUniqueIDs.Add(_uniqueID);
	}

	/// <summary>
	/// 同期がうまく行かない時にベースの破壊情報をすべて送る
	/// </summary>
	public void SendForceDestroyBase()
	{
		if (!destroyedBaseUniqueIDs.Any())
			return;

		// Sends one message per buffered ID, formatted as 7, a bar, then the ID.
		for (int i = 0; i < destroyedBaseUniqueIDs.Count; ++i) {
			PhotonController.Instance.SendSyncDataNotBuffering (
				PhotonSyncDataType.BaseSync,
				String.Format ("{0}|{1}", 7, destroyedBaseUniqueIDs [i])
			);
		}
		// Emptying the buffer means a later call sends only IDs recorded after this one.
		destroyedBaseUniqueIDs.Clear ();
	}
	#endregion

	/// <summary>
	/// Builds the base.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="_team">On.</param>
	/// <param name="_laneid">Laneid.</param>
	public void BuildBase(BuildPoint point, ChrDefine.UnitTeam _team, int _laneid, BaseController.eBuildType _type, int medal, uint uniqueId, float interval)
	{
		// The effect name combines the build type and the current map name.
		var buildEffect = ParticleManager.View (point.gameObject,
			StringExtension.Replacement ("EHC_{0}Builder{1}", _type.ToString (), FieldInterface.getInstance ().MapName));
		buildEffect.INAnimeName = null;
		buildEffect.OUTAnimeName = "FINISH";
		buildEffect.UseAnimator = true;
		buildEffect.SetLayerRecursively(LayerMask.NameToLayer("Layer3D"));

		// Templates must be cached before CreateBaseObj instantiates them.
		SetPrefab ();

		// 生成
		GameObject _go = CreateBaseObj (_type, _team);

		if (_go == null) {
			Debug.Log ("base build failed...");
			return;
		}
		// New bases go under the same container the templates were found in.
		_go.transform.parent = BattleFieldController.instance.BuildBox;
		_go.transform.position = point.transform.position;
		// Republic bases are turned half a turn about the vertical axis to face the other way.
		if (ChrDefine.UnitTeam.Republic == _team) {
			_go.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		}
		_go.SetActive (true);

		//インスタンス追加だけ先に行う
		var baseCom = AddBaseComponent (_go, point, _team, _laneid, _type, medal);
		// The caller's ID overwrites whatever the component set, so lookups by ID and incoming
		// sync messages find this base.
		baseCom.UniqueID = uniqueId;

		// Online, sub bases take the team's soldier interval from the battle config and ignore the
		// argument; general bases, and every build offline, use the argument.
		if(PhotonController.IsOnline) {
			// 生成間隔を取得
			if(_type == eBuildType.General) {
				baseCom.ProductInterval = interval;
			} else {
				baseCom.ProductInterval = BattleConfig.Instance.GetSoldierInterval(_team);
			}
		} else{
			baseCom.ProductInterval = interval;
		}

		// Sub bases start with ProductTime above the interval, e.g. 11 for an interval of 10;
		// general bases start at 0, or in the tutorial that asks for a general base at 3 below the
		// interval, e.g. 7.
		baseCom.ProductTime = baseCom.ProductInterval + 1;

		if (_type == eBuildType.General) {
			baseCom.ProductTime = 0;

			if (BattleSystemManager.Instance.IsTutorialBattle
				&& TutorialSystemManager.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.BUILD_GENERAL_BASE) {
				baseCom.ProductTime = baseCom.ProductInterval - 3;
			}
		}

		mBuildCount++;
		
		Action callback = () => 
		{
			baseCom.SetActive(true);
		};

		if( _type == eBuildType.General ) {

			AudioManager3D.Instance.ReqSE(point.gameObject, "BTL_XLZOIDS_START");

			// A general base stays inactive for the build interval; the coroutine then runs the
			// callback to activate it and stops the effect.
			baseCom.SetActive(false);
			StartCoroutine(DelayGeneralBuildBase(buildEffect, callback, BattleDefine.GENERAL_BASE_BUILD_INTERVAL));

			//何らかの理由で建造直後に撃破されたらメッセージを出さない
			if (BattleSystemManager.Instance.IsTutorialBattle
				&& baseCom.ProductTime >= baseCom.ProductInterval) {
			} else {
				UIViewByInformation uI = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
				uI.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform,
					ObjectPlayer.Instance.PlayableChar.OwnTeam != _team ? "BuildBaseGeneral.Enemy" : "BuildBaseGeneral.Friend");
				uI.SetActive(true);
			}
			
		} else if( _type == eBuildType.Base )
		{
			// Only builds for the local player's team count toward _ownBaseBuildCount.
			if (ObjectPlayer.Instance.IsTeam (_team)) { 
				_ownBaseBuildCount++;
			} 
			// TotalMaxPoint
			if (baseCom.OwnTeam == ChrDefine.UnitTeam.Empire) {
				_totalBaseMaxPoint_E += baseCom.MaxHitPoint;
			} else {
				_totalBaseMaxPoint_R += baseCom.MaxHitPoint;
			}

			// Sub bases stop the build effect at once, while general bases stop it after the
			// delay.
			buildEffect.Stop(null);
		}
	}

	/// <summary>
	/// Waits the given seconds, activates the base through the callback, stops the effect, and in
	/// the tutorial whose clear condition is building a general base adds one to the break count.
	/// </summary>
	IEnumerator DelayGeneralBuildBase(ParticleController _effect, Action _cb, float _waittime)
	{
		yield return new WaitForSeconds (_waittime);
		_cb();
		_effect.Stop(null);

		if (BattleSystemManager.Instance.IsTutorialBattle
			&& TutorialSystemManager.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.BUILD_GENERAL_BASE)
		{
			TutorialSystemManager.Instance.TutorialBreakCount += 1;
		}

		yield break;
	}

	/// <summary>
	/// Sets the prefab.
	/// </summary>
	void SetPrefab()
	{
		// Each template is looked up once by child name under the build container and then cached
		// for later builds.
		if (prefabBaseR == null)
			prefabBaseR = BattleFieldController.instance.BuildBox.Find(":Base_R").gameObject;
		if (prefabBaseE == null)
			prefabBaseE = BattleFieldController.instance.BuildBox.Find(":Base_E").gameObject;
		if (prefabGeneralBase == null)
			prefabGeneralBase = BattleFieldController.instance.BuildBox.Find(":Base_G").gameObject;
		if (prefabDestroyBuildPoint == null)
			prefabDestroyBuildPoint = BattleFieldController.instance.BuildBox.Find(":PartsBase_Destroy").gameObject;
	}

	/// <summary>
	/// Any team other than Republic gets the Empire template.
	/// </summary>
	GameObject GetBasePrefab(ChrDefine.UnitTeam team)
	{
		if (team == ChrDefine.UnitTeam.Republic)
			return prefabBaseR;
		else
			return prefabBaseE;
	}

	/// <summary>
	/// Creates the base object.
	/// </summary>
	/// <returns>The base object.</returns>
	/// <param name="_type">Type.</param>
	GameObject CreateBaseObj(eBuildType _type, ChrDefine.UnitTeam _team)
	{
		GameObject _go = null;
		// Sub bases copy their team's template, while general bases copy one template shared by
		// both teams.
		switch (_type) {
		case eBuildType.Base:
			// 複製
			_go = UnityEngine.Object.Instantiate(GetBasePrefab(_team)) as GameObject;
			_go.name = string.Format("SubBase_{0}", this.mBuildCount);
			break;
		case eBuildType.General:
			// 複製
			_go = UnityEngine.Object.Instantiate(prefabGeneralBase) as GameObject;
			_go.name = string.Format("GeneralBase_{0}", this.mBuildCount);
			break;
		}

		// Puts the copy's root on the Layer3D layer, the same layer the build effect was set to.
		_go.layer = LayerMask.NameToLayer("Layer3D");
		return _go;
	}

	/// <summary>
	/// Gets the object.
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="index">Unique ID.</param>
	public CharacterCore GetBase(uint index)
	{
		BaseCommon common = null;
		uint team = 0;

		// The team is read from the top four bits of the ID; a value of 2 searches the Empire list
		// and any other value the Republic list.
		team = index >> 28;

		var base_list = team == 2 ? SystemBase<BaseController>.Instance.mBaseList_E : SystemBase<BaseController>.Instance.mBaseList_R;

		for (int i = 0; i < base_list.Count; ++i) {
			// _Baseリストにnullが入ってたら飛ばす
			if(base_list[i] == null) {
				continue;
			}

			if (base_list [i].UniqueID == index) {
				common = base_list [i];
				break;
			}
		}

		// An ID that is not found, including one whose base was removed, is logged as an error and
		// gives null.
		if (common == null) {
			Debug.LogError (StringExtension.Replacement ("Not Find Base Object Team:{0} ID:{1}", team, index));
			return null;
		}
		return common;
	}

	/// <summary>
	/// Bases the AL.
	/// </summary>
	public void BaseAllClear()
	{
		// Destroys each remaining base's object immediately and skips removed slots.
		for (int i = 0; i < mBaseList_R.Count; i++) {
			// _Baseリストにnullが入ってたら飛ばす
			if(mBaseList_R[i]==null){
				continue;
			}
			mBaseList_R[i].gameObject.RemoveSelfImmediate();
		}
		for (int i = 0; i < mBaseList_E.Count; i++) {
			// _Baseリストにnullが入ってたら飛ばす
			if(mBaseList_E[i]==null){
				continue;
			}
			mBaseList_E[i].gameObject.RemoveSelfImmediate();
		}
		// The destroyed ID buffer, the build counters and the hit point totals are left unchanged.
		mBaseList_R.Clear();
		mBaseList_E.Clear();
	}

	BaseCommon AddBaseComponent(GameObject _go, BuildPoint point, ChrDefine.UnitTeam _team, int _laneid, BaseController.eBuildType _type = eBuildType.Base, int medal = 0)
	{
		BaseCommon _common = null;
		switch (_type) {
		case eBuildType.Base:
			_common = _go.AddComponent<BaseSub> ();
			break;
		case eBuildType.General:
			_common = _go.AddComponent<BaseGeneral> ();
			break;
		}

		// Parameters come from the monster master entry that the battle config names for this
		// build type and team; Point and SetParam are applied after them.
		var monId = BattleConfig.Instance.GetBaseId(_type, _team);
		_common.ParameterSetting (MstMonster.GetInstance().Get(monId));
		_common.Point = point;

		if (_common != null) {
			_common.SetParam (_team, _laneid, medal);
		}

		return _common;
	}

	/// <summary>
	/// Receives the sync data.
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	public static void ReceiveSyncData(string[] parameters)
	{
		// Needs at least three fields: index 1 holds the sync data type and index 2 the base's
		// unique ID.
		if (parameters.Length < 3) {
			PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。" + " Data:" + parameters.ToStringFull());
			return;
		}
		
		BaseCommon _base = null;
		int syncDataType = 0;
		uint id = 0; 
		uint team = 0;

		// Parse errors and any exception from the lookup or from the base's handler are caught and
		// logged instead of leaving this handler.
		try {
			syncDataType = int.Parse(parameters [1]);
			id 	  = uint.Parse(parameters [2]);

			// The top four bits of the ID select the list, as in GetBase.
			team = id >> 28;
			
			var base_list = team == 2 ? SystemBase<BaseController>.Instance.mBaseList_E : SystemBase<BaseController>.Instance.mBaseList_R;
			
			for(int i = 0; i < base_list.Count; ++i) {
				// _Baseリストにnullが入ってたら飛ばす
				if(base_list[i] == null) {
					continue;
				}

				if(base_list[i].UniqueID == id) {
					_base = base_list[i];
					break;
				}
			}

			if (_base == null) {
				PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, 
				                                  StringExtension.Replacement("Not Find Base Object Type:{0} Team:{1} ID:{2}", 
				                 							parameters [1],team,  id));
				return;
			}

			// The full parameter array, header fields included, is passed on with the parsed type.
			_base.ReceiveSyncData((PhotonSyncObject.SyncDataType)syncDataType, parameters);
			
		} catch (Exception exception) {
			PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, exception);
		}
	}

	#region 勝利条件判定
	/// <summary>
	/// Interpolates between a minimum rate and 1 by the share of sub base hit points left; the
	/// minimum grows by one step per own sub base short of 3. Example: minimum 0.2, step 0.1, one
	/// own sub base built gives 0.2 + 2 × 0.1 = 0.4; with 500 of 1000 hit points left the rate is
	/// 0.6 × 0.5 + 0.4 = 0.7, and at full health it is 1.
	/// </summary>
	public float GetBaseDamageRate(ChrDefine.UnitTeam team)
	{
		float DamageRateOfUpByNumberOfBase = BattleConfig.Instance.VSBattleSetting.DamageRateOfUpByNumberOfBase;	// $BS-70B
		float MinimumBaseDamageRage = BattleConfig.Instance.VSBattleSetting.MinimumBaseDamageRage;					// $BS-70A

		// 拠点の被ダメージ補正計算
		if ( _ownBaseBuildCount < 3 ) {
			MinimumBaseDamageRage += (3 - _ownBaseBuildCount) * DamageRateOfUpByNumberOfBase;
		}

		var iTotalHitPoint = 0;
		var iTotalBaseMaxPoint = team == ChrDefine.UnitTeam.Empire ? _totalBaseMaxPoint_E : _totalBaseMaxPoint_R;

		foreach(var baseObj in GetBaseList(team)) {
			// _Baseリストにnullが入ってたら飛ばす
			if(baseObj ==  null) {
				continue;
			}

			// Only sub bases count toward the current total, matching the maximum, which BuildBase
			// sums only for sub bases.
			if ( eBuildType.Base != baseObj.BuildType ) {
				continue;
			}
			iTotalHitPoint += baseObj.HitPoint;
		}
		
		// If no sub base was ever built for the team, the rate is the minimum, as when none is left.
		if (iTotalBaseMaxPoint == 0) {
			return MinimumBaseDamageRage;
		}
		return (1 - MinimumBaseDamageRage) * (float)iTotalHitPoint / (float)iTotalBaseMaxPoint + MinimumBaseDamageRage;
	}
	#endregion
}
