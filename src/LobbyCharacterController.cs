/*
 * Holds one lobby character's data and presentation: the master and transaction records for an
 * inventory id, the active model, its motion component and three equipment slots. Join data is
 * looked up lazily from the owned-monster list and cached in _MstJoin until ReloadingMasterData
 * clears it, while a master record set directly through Initialize(string) or
 * InitilizeMotion(MotionTag, MstMonster) takes precedence in MstData. Callers first run Initilize
 * or Initialize to create the three empty slots, then InitilizeMotion once a model exists;
 * PlayMotion and OnEnable do nothing until that has created _Motion.
 */
using UnityEngine;
using System.Linq;
using System;
using LitJson;

//------ ロビーキャラクター制御用クラス ------//
public class LobbyCharacterController : MonoBehaviour
{
	//------ マスターデータID ------//
	[SerializeField]
	private int _InventoryId;
	/// <summary>
	/// Cached owned-monster join, filled on first access by MstData, TrnData or JoinData and
	/// cleared by ReloadingMasterData so the next access re-queries.
	/// </summary>
	[SerializeField]
	private MonsterJoin _MstJoin;

	//------ キャラクターの皮一覧 ------//
	[SerializeField]
	private GameObject _Character;

	//------ アニメーション制御用 ------//
	private LobbyCharacterMotion _Motion;

	//------ デフォルト状態モーション名 ------//
	[SerializeField]
	private MotionTag _DefaultMotionTag;

	//------ 装備武器情報 ------//
	[SerializeField]
	private EquipmentWeaponData[] _WeaponObjects;

	//------ 直接指定されたマスターデータ ------//
	[SerializeField]
	private MstMonster _MstMonster;

	//------ マスターデータ参照 ------//
	public MstMonster MstData {
		get {
			// A directly assigned master record wins, so controllers built from a master id never
			// need an owned inventory entry here.
			if (_MstMonster != null)
			{
				return _MstMonster;
			}

			if(_MstJoin == null)
			{
				// First throws when no owned entry has this inventory id, so a missing entry
				// surfaces as an exception rather than a null result.
				_MstJoin = MonsterManager.JoinOfHaving().First(p => p.trn.userInventoryId == _InventoryId);
			}

			return _MstJoin.mst;
		}
	}

	//------ トランザクションデータ参照 ------//
	public TrnMonster TrnData {
		// Unlike MstData this ignores _MstMonster and always goes through the inventory lookup.
		get {
			if (_MstJoin == null)
			{
				_MstJoin = MonsterManager.JoinOfHaving().First(p => p.trn.userInventoryId == _InventoryId);
			}

			return _MstJoin.trn;
		}
	}

	//------ モデルオブジェクト参照 ------//
	public GameObject Model {
		get {
			return _Character;
		}
	}

	//------ 結合データ参照 ------//
	public MonsterJoin JoinData
	{
		get
		{
			if (_MstJoin == null) {
				_MstJoin = MonsterManager.JoinOfHaving().First(p=>p.trn.userInventoryId == _InventoryId);
			}
			return _MstJoin;
		}
	}

	//------ 消費コスト合計 ------//
	public int UseTotalCost {
		get {
			// Sums EquipCost over slots that hold a status and skips empty ones, e.g. costs 3 and
			// 5 with one empty slot give 8.
			var cost = 0;
			for (int i = 0; i < _WeaponObjects.Length; ++i) {
				if (_WeaponObjects [i].Status == null)
					continue;
				cost += _WeaponObjects[i].Status.EquipCost;
			}
			return cost;
		}
	}

	/// <summary>
	/// Adds up EquipType over slots whose weapon object is set; slots holding only a status are not
	/// counted here.
	/// </summary>
	public int UseEquipType {
		get {
			int equipType = 0;
			for(int i=0;i < _WeaponObjects.Length;++i){
				if(_WeaponObjects[i].Weapon == null)
					continue;
				equipType += _WeaponObjects[i].Status.EquipType;
			}
			return equipType;
		}
	}

	//------ 装備武器データ ------//
	[System.Serializable]
	public class EquipmentWeaponData
	{
		//------ 武器オブジェクト ------//
		[SerializeField]
		private GameObject _WeaponObject;

		//------ マスターデータ ------//
		[SerializeField]
		private EquipJoin _JoinData;

		//------ 武器ステータス ------//
		[SerializeField]
		private WeaponStatus _Status;

		//------ ビルボード武器（装備マウント中） ------//
		[SerializeField]
		private GameObject _WBTObject;

		//------ ビルボード武器（装備戦闘） ------//
		[SerializeField]
		private GameObject _WBFObject;

		//------ 武器オブジェクト参照 ------//
		public GameObject Weapon
		{
			get
			{
				return _WeaponObject;
			}
		}

		//------ 武器ステータス参照 ------//
		public WeaponStatus Status
		{
			get
			{
				return _Status;
			}
		}

		//------ マスターデータ参照 ------//
		public EquipJoin JoinData
		{
			get
			{
				if(_JoinData != null)
				{
					return _JoinData;
				}

				if(_Status == null)
				{
					return null;
				}

				// Resolved once from the owned equipment list by matching the status index, then
				// cached until RemoveWeapon or ResetJoinData clears it.
				_JoinData = EquipManager.JoinOfHaving().First(equip=>equip.mst.index == _Status.index);

				return _JoinData;
			}
		}

		//------ ビルボード武器（装備マウント中）オブジェクト参照 ------//
		public GameObject WBT
		{
			get
			{
				return _WBTObject;
			}
			set
			{
				_WBTObject = value;
			}
		}

		//------ ビルボード武器（装備戦闘）オブジェクト参照 ------//
		public GameObject WBF
		{
			get
			{
				return _WBFObject;
			}
			set
			{
				_WBFObject = value;
			}
		}

		//------ 武器設定 ------//
		public void SetWeapon(GameObject weapon, WeaponStatus status)
		{
			// Clearing first destroys any previous object and restores the billboard joints before
			// the new pair is stored.
			RemoveWeapon();

			_WeaponObject = weapon;
			_Status = status;
		}

		//------ 武器破棄 ------//
		public void RemoveWeapon()
		{
			// Keyed on the status, not the object: a slot with no status is left untouched even if
			// an object is present.
			if(_Status == null)
			{
				return;
			}

			_Status = null;
			_JoinData = null;

			if(_WeaponObject != null)
			{
				_WeaponObject.RemoveSelfImmediate ();
			}

			// Undoes the loader's billboard setup: the F joint, hidden while a weapon is mounted,
			// gets its scale back and the T joint is hidden again.
			if(_WBFObject != null)
			{
				_WBFObject.transform.ResetLocalScale();
			}

			if(_WBTObject != null)
			{
				_WBTObject.transform.SetLocalScale(0, 0, 0);
			}
		}

		//------ マスターデータ再取得 ------//
		public void ResetJoinData()
		{
			_JoinData = null;
		}
	}

	//------ 有効化コールバック ------//
	private void OnEnable()
	{
		// Before InitilizeMotion has run there is no motion component, so re-enabling does
		// nothing.
		if(_Motion == null)
		{
			return;
		}

		//--- 再生中のモーションがあれば初期化 ---//
		_Motion.StopMotion(_Motion.PlayMotionTag, true);

		//--- 初期化時にループさせるモーションを再生 ---//
		_Motion.PlayMotion(_DefaultMotionTag, true);
	}

	//------ コントローラーの初期化 ------//
	public void Initilize(int inventoryId) 
	{
		_InventoryId = inventoryId;

		// Reading MstData here triggers the inventory lookup, so the slots are only created for
		// ids with a resolvable record.
		if(MstData == null)
		{
			Debug.LogError("マスターデータが見つかりません。 Index:{0}", inventoryId);
			return;
		}

		// Exactly three slots; SetWeapon and GetEquipmentWeapon rely on this fixed count.
		_WeaponObjects = new EquipmentWeaponData[3];

		for(int i = 0;i < 3;i++)
		{
			_WeaponObjects[i] = new EquipmentWeaponData();
		}
	}

	//------ 指定したマスターIDでシリアライズされたコントローラーの初期化 ------//
	public void Initialize(string mstId)
	{
		// Searches every MstMonster entry by key; First throws if the key is absent.
		var mst = ISettingGetter<JsonData, MstMonster>.GetAll().First (p => p.Key == mstId).Value;

		if(mst == null)
		{
			Debug.LogError("マスターデータが見つかりません。 Index:{0}",　mstId);
			return;
		}

		_MstMonster = mst;

		_WeaponObjects = new EquipmentWeaponData[3];

		for(int i = 0;i < 3;i++)
		{
			_WeaponObjects[i] = new EquipmentWeaponData();
		}
	}

	//------ モーション設定の初期化 ------//
	public void InitilizeMotion(MotionTag defaultTag, GameObject model)
	{
		if(model == null)
		{
			return;
		}

		// The previous model is hidden, not destroyed, so the loader can later reactivate it by
		// name.
		if(_Character != null)
		{
			_Character.SetActive(false);
		}

		_Character = model;

		if(_Character == null)
		{
			return;
		}

		if(MstData == null)
		{
			return;
		}

		// The motion component is re-added on each call so it binds to the newly assigned model.
		_Motion = gameObject.ReAddingComponent<LobbyCharacterMotion>();

		// Motion settings are keyed by the master record's resource name, so MstData must resolve
		// before this point.
		var setting = ILoadJsonUserDefault<MotionSetting>.GetInstance().Get(MstData.resource);

		if (setting == null) 
		{
			Debug.LogError ("モーション設定が見つかりません。 Index:{0}", MstData.resource);
			return;
		}
		
		_Motion.SetMotionSetting (setting, true);

		_DefaultMotionTag = defaultTag;

		//--- 初期化時にループさせるモーションを再生 ---//
		_Motion.PlayMotion(_DefaultMotionTag, true);
	}

	//------ モーション設定の初期化 ------//
	public void InitilizeMotion(MotionTag defaultTag, MstMonster mstData)
	{
		if(mstData == null)
		{
			return;
		}

		_MstMonster = mstData;

		_Motion = gameObject.ReAddingComponent<LobbyCharacterMotion>();

		var setting = ILoadJsonUserDefault<MotionSetting>.GetInstance().Get(mstData.resource);

		if (setting == null) {
			Debug.LogError ("モーション設定が見つかりません。 Index:{0}", MstData.resource);
			return;
		}
		
		_Motion.SetMotionSetting (setting, true);

		_DefaultMotionTag = defaultTag;

		//--- 初期化時にループさせるモーションを再生 ---//
		_Motion.PlayMotion(_DefaultMotionTag, true);
	}

	//------ モーション再生 ------//
	public void PlayMotion(MotionTag tag)
	{
		if(_Motion == null)
		{
			return;
		}

		if(tag == MotionTag.NONE)
		{
			return;
		}

		// A request is ignored while a non-default motion is still playing, so one-shot motions
		// never interrupt each other.
		if(_Motion.PlayMotionTag != _DefaultMotionTag)
		{
			return;
		}

		//--- モーションタグが初期状態モーションと異なれば ---//
		//--- モーション終了時にデフォルトのモーションを再生するよう設定 ---//
		if(tag != _DefaultMotionTag)
		{
			// After a one-shot motion ends, the registered callback switches back to the default
			// motion.
			_Motion.AddEndActionCallback(tag, c => c._Motion.PlayMotion(c._DefaultMotionTag, false));
		}

		_Motion.PlayMotion(tag, true);
	}

	//------ 特定の装備武器を設定 ------//
	public void SetWeapon(int index, EquipJoin mstData)
	{
		if(index >= 3)
		{
			return;
		}

		// An unchanged weapon already in the slot is left as it is.
		if(_WeaponObjects[index].Weapon != null && _WeaponObjects[index].Status.index == mstData.mst.index)
		{
			return;
		}
	}

	//------ 特定の装備を取得 ------//
	public EquipmentWeaponData GetEquipmentWeapon(int index)
	{
		// Indices of 3 and above return null; negative indices are not checked.
		if(index >= 3)
		{
			return null;
		}

		return _WeaponObjects[index];
	}

	//------ 全装備破棄 ------//
	public void ReleaseWeapon()
	{
		foreach(var weapon in _WeaponObjects)
		{
			weapon.RemoveWeapon();
		}
	}

	//------ マスターデータの再取得 ------//
	public void ReloadingMasterData()
	{
		_MstJoin = null;
	}

	//------ 装備中の装備メカかを確認 ------//
	public bool IsEquippedParts(EquipJoin equip)
	{
		// Incomplete input is reported as equipped, so callers treat it as unavailable.
		if(equip == null || equip.mst == null || equip.trn == null)
		{
			return true;
		}

		if(_WeaponObjects == null)
		{
			return false;
		}

		for(int i = 0;i < _WeaponObjects.Length;i++)
		{
			if(_WeaponObjects[i].Status == null)
			{
				continue;
			}

			// Matching is by master index only, so any owned copy with the same index counts as
			// equipped.
			if(_WeaponObjects[i].Status.index == equip.mst.index)
			{
				return true;
			}
		}

		return false;
	}

	//------ 装備中の装備メカのデータ更新 ------//
	public void UpdateEquipData()
	{
		if(_WeaponObjects == null)
		{
			return;
		}

		for(int i = 0;i < _WeaponObjects.Length;i++)
		{
			if(_WeaponObjects[i] == null)
			{
				continue;
			}

			// Only drops the cached joins; each slot re-resolves lazily on its next JoinData
			// access.
			_WeaponObjects[i].ResetJoinData();
		}
	}
}
