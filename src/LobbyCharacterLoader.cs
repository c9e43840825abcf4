/*
 * Builds lobby characters from asset bundles and mounts their equipment onto the loaded model's
 * joints. LoadCharacter starts the equipment loads and the model load together; the weapon
 * coroutines run on the LobbyCharacterManager singleton and poll LoadCharModel until the model
 * coroutine has set it, so mounting always follows model creation. ChangeSkin reuses the same
 * model path after refreshing the cached data, swapping to an already loaded model by name when
 * possible. LoadModel and LoadSkinModel build a display model straight from a master or skin id
 * and attach a fresh controller to it. Each load registers this object in the background frame's
 * progress list and removes it when the model is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;

//------ ロビーキャラクター読み込み用クラス ------//
public class LobbyCharacterLoader : MonoBehaviour
{
    //------ ロードステップ ------//
    public enum LoaderStep
	{
		Initialized,
		LoadCoroutineStart,
		LoadedCharaModel,
		LoadCoroutineFinish
	};

	//------ ロード完了時コールバック ------//
	private Action<LobbyCharacterController> _OnFinichCallback;

	//------ ロード完了時コールバック ------//
	public Action<LobbyCharacterController> OnFinich {
		// A missing callback is replaced by a no-op, so call sites invoke it without a null check.
		get {
			return _OnFinichCallback ?? new Action<LobbyCharacterController>(_=>{});
		}
		set {
			_OnFinichCallback = value;
		}
	}

	private Action _OnLoadedWeaponCallback;


	//------ ロード完了時コールバック ------//
	public Action OnLoadedWeapon {
		// Each weapon coroutine invokes this and then clears it, so only the first weapon to
		// finish triggers a set callback.
		get {
			return _OnLoadedWeaponCallback ?? new Action(()=>{});
		}
		set {
			_OnLoadedWeaponCallback = value;
		}
	}

	/// <summary>
	/// The most recently instantiated model; weapon coroutines wait on it and resolve their mount
	/// joints from it.
	/// </summary>
	[SerializeField]
	private GameObject LoadCharModel;

	//------ 変形に関与するジョイント名 ------//
	private readonly string[] _ChangeJointName = new string[]{"WB_L{0:00}_{1}", "WB_R{0:00}_{1}", "WB_U{0:00}_{1}"};
	/// <summary>
	/// Model names already instantiated under this object, letting a skin change reactivate an
	/// existing model instead of loading it again.
	/// </summary>
	[SerializeField]
	private HashSet<string> _LoadedSkinModel = new HashSet<string> ();
	/// <summary>
	/// Falls back to the base model_id at every step: no transaction, a skinId of 0, no user skin
	/// record, or no skin master record.
	/// </summary>
	private string GetModelName(LobbyCharacterController controller)
	{
		if (controller.TrnData == null || controller.TrnData.skinId == 0)
			return controller.MstData.model_id;
		
		var skIusrData = ILoadJsonUserDefault<TelmerioSkinUserData>.GetInstance().Get (p => p.Value.mstId == controller.TrnData.skinId);

		if (skIusrData == null)
			return controller.MstData.model_id;
		
		var skMstData = ILoadJsonUserDefault<MstSkin>.GetInstance ().Get (skIusrData.mstId.ToString ());

		if (skMstData == null)
			return controller.MstData.model_id;

		return skMstData.model_id;
	}

	//------ キャラクターのロード ------//
	private IEnumerator LoadCharacterCoroutine(LobbyCharacterController controller)
	{
		// Waits one frame at a time until the monster, skin, user skin and user list stores all
		// exist and report loaded, plus the asset bundle boot below.
		while(ILoadJsonUserDefault<MstMonster>.GetInstance() == null || !ILoadJsonUserDefault<MstMonster>.GetInstance().isLoaded()
			|| ILoadJsonUserDefault<MstSkin>.GetInstance() == null
			|| ILoadJsonUserDefault<TelmerioSkinUserData>.GetInstance() == null || ILoadJsonUserNlib<JsonData_AllUserDataList,AllUserDataList>.GetInstance() == null
			|| !ILoadJsonUserNlib<JsonData_AllUserDataList,AllUserDataList>.GetInstance().isLoaded() || !ILoadJsonUserDefault<MstSkin>.GetInstance().isLoaded()) {
			yield return true;
		}

		while (!AssetBundleDLFromXML.instance.OnBootIsLoaded)
			yield return true;
		
		string model_name = GetModelName(controller);
		// 読み込まれた場合その場で切り替える
		if (_LoadedSkinModel.Contains (model_name)) {
			// Fast path: swap visibility between the current model and the cached one and re-run
			// motion setup, skipping the bundle load and joint scaling.
			GameObject oldModel = controller.Model;
			LoadCharModel = gameObject.FindDeep (model_name);
			if (LoadCharModel != null) {
				oldModel.SetActive (false);
				LoadCharModel.SetActive (true);
				controller.InitilizeMotion (MotionTag.HANGAR, LoadCharModel);
				OnFinich (controller);
				if(LocationEntityBase<BackGroundFrame>.getInstance ())
					LocationEntityBase<BackGroundFrame>.getInstance ().RemoveProgressList (gameObject);
				yield break;
			} else {
				// The name was recorded but no child with it exists any more, so it is dropped and
				// the model is loaded afresh.
				_LoadedSkinModel.Remove (model_name);
			}
		}

		// Recorded before loading, so a later skin change to this name takes the fast path.
		_LoadedSkinModel.Add (model_name);

		//--- キャラクターモデルのロード ---//
		var loader = new FactoryPrefabFromAssetBundle();
		// The bundle comes from the base master record even when model_name is a skin model.
		StartCoroutine(loader.loadAsync(controller.MstData.bundle, model_name, true));
		while(!loader.isLoaded)
		{
			yield return true;
		}

		GameObject prevModel = controller.Model;
		LoadCharModel = FactoryPrefab.Initialize(loader.LoadAsyncResult, controller.gameObject);
		if (prevModel != null)
			prevModel.SetActive (false);

		controller.gameObject.SetLayerRecursively(LoadCharModel.layer);

		//--- デバッグ用に名前を変更 ---//
		controller.gameObject.name = controller.MstData.resource.Substring (0, 4);
		LoadCharModel.name = (model_name);

		//--- モデル情報により、動的に消去されるジョイント対策にコントローラー着けるタイミングを遅延 ---//
		controller.InitilizeMotion(MotionTag.HANGAR, LoadCharModel);

		//--- 変形ジョイントのスケーリング ---//
		controller.SetLayerRecursively (Define._layer_Layer3D);

		// For each of the three side patterns, joints are walked from index 1 upward: the T joint
		// is hidden and the F joint restored, e.g. if indices 1 and 2 exist the loop stops at 3.
		// The walk ends at the first index where either the T or the F joint is missing.
		for(int i = 0; i < _ChangeJointName.Length; i++)
		{
			var jointIndex = 1;
			while (true) {

				var jointObj = ModelJointCashier.GetJoint(LoadCharModel, (_ChangeJointName[i]).Replacement(jointIndex, "T"), 10);

				if(jointObj == null)
				{
					break;
				}

				jointObj.transform.SetLocalScale(0,0,0);

				jointObj = ModelJointCashier.GetJoint(LoadCharModel, (_ChangeJointName[i]).Replacement(jointIndex, "F"), 10);
				
				if(jointObj == null)
				{
					break;
				}

				jointObj.transform.ResetLocalScale();

				jointIndex++;
			}
		}


		// Collider centre and size are fixed values, not derived from the model.
		var collider = controller.gameObject.GetComponentSafe<BoxCollider>();
		collider.center = new Vector3 (0.3f, 0.9f, 0);
		collider.size = new Vector3 (1, 1, 1);

		//------ ディスプレイから非表示 ------//
		controller.SetActive(false);

		OnFinich(controller);

		if(LocationEntityBase<BackGroundFrame>.getInstance ())
			LocationEntityBase<BackGroundFrame>.getInstance ().RemoveProgressList (gameObject);
	}

	//------ 装備のロード ------//
	private IEnumerator LoadWeaponCoroutine(LobbyCharacterLoader loaderChar, LobbyCharacterController.EquipmentWeaponData weapon, WeaponStatus status)
	{
		// A status without a model id still fills the slot and fires the callback, with no asset
		// load and no StartLoading/EndLoading pair.
		if(status.ModelId.IsNullOrEmpty())
		{
			weapon.SetWeapon(null, status);
			OnLoadedWeapon();
			OnLoadedWeapon = null;
			yield break;
		}

		//--- 装備プレハブ ---//
		FactoryPrefabFromAssetBundle loader;

		// Each StartLoading is paired with an EndLoading on the normal end and on these early
		// exits.
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.StartLoading();

		// Weapon loads can start before the character model exists, so this polls until
		// LoadCharModel is set or the loader is destroyed.
		while(LoadCharModel == null)
		{
			if(loaderChar == null || loaderChar.gameObject == null)
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EndLoading();
				yield break;
			}

			yield return 0;
		}

		loader = new FactoryPrefabFromAssetBundle();
		// Started on the background frame rather than this object, so the bundle load keeps
		// running while this coroutine polls it.
		LocationEntityBase<BackGroundFrame>.getInstance ().StartCoroutine(loader.loadAsync(status.AsseBundle, status.ModelId, true, true));
		while(!loader.isLoaded)
		{
			if(loaderChar == null || loaderChar.gameObject == null)
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EndLoading();
				yield break;
			}

			yield return true;
		}

		if(loader.LoadAsyncResult == null)
		{
            Debug.LogError("Not Find Weapon Medol Name:{0}".Replacement(status.ModelId));
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EndLoading();
			yield break;
		}

		// Unity's overloaded null check catches a loader destroyed during the asynchronous load.
		if(this == null || gameObject == null)
		{
			yield break;
		}

		var weaponObj = FactoryPrefab.Initialize(loader.LoadAsyncResult, gameObject);

		weapon.SetWeapon(weaponObj, status);

		weaponObj.SetLayerRecursively(gameObject.layer);

		//--- 装備マウント名 ---//
		var mountposition = status.MountPosition;
		//--- 右手左手の場合は反転 ---//
		if(mountposition.Contains("R"))
		{
			// Any mount name containing R gets a mirrored X scale.
			weaponObj.transform.SetLocalScaleX(-1);
		}
		//--- マウントポジション名に対応したジョイントを取得 ---//
		var go = ModelJointCashier.GetJoint(LoadCharModel, mountposition, 10);

		if(go == null)
        {
            // Fallback: the last two characters are replaced with 01, e.g. a name ending in 03 is
            // retried as the same name ending in 01.
            mountposition = mountposition.Remove(mountposition.Length - 2, 2) + "01";

            go = ModelJointCashier.GetJoint(LoadCharModel, mountposition, 10);

            if(go == null)
            {
                Debug.LogError("Not Find Joint!! Name:{0}", mountposition);
                SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EndLoading();
                yield break;
            }
        }

        // Dropping the first three characters leaves the part used to build the WB_..._T and
        // WB_..._F billboard joint names.
        mountposition = mountposition.Remove(0, 3);

        //--- ビルボード装備のジョイントを取得 ---//
        var wb = ModelJointCashier.GetJoint(LoadCharModel, "WB_{0}_T".Replacement(mountposition), 10);

		//--- 装備中のビルボード表示 ---//
		if(wb != null)
		{
			// While a weapon is mounted, the T billboard is shown and the F billboard hidden;
			// RemoveWeapon reverses both.
			wb.transform.ResetLocalScale();
			weapon.WBT = wb;
		}

		wb = ModelJointCashier.GetJoint(LoadCharModel, "WB_{0}_F".Replacement(mountposition), 10);

		//--- 重装備中の非表示 ---//
		if(wb != null)
		{
			wb.transform.SetLocalScale(0, 0, 0);
			weapon.WBF = wb;
		}

		OnLoadedWeapon ();
		OnLoadedWeapon = null;

		//--- パーツの親変更 ---//
		weaponObj.SetParent(go, false);

		// The part is reparented to the mount joint without keeping world position, so its local
		// transform applies relative to the joint.
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EndLoading();
	}

	//------ スキン変更 ------//
	private IEnumerator ChangeSkinCoroutine(LobbyCharacterController chara){

		// When a skin-change request store exists, the reload waits until it has finished, so the
		// reloaded transaction data reflects the new skin.
		if(ILoadJsonUserNlib<JsonData, ChangeInventorySkin_TrnMonster>.GetInstance()!= null)
		{
			while(!ILoadJsonUserNlib<JsonData, ChangeInventorySkin_TrnMonster>.GetInstance().isLoaded())
			{
				yield return 0;
			}
		}

		// Clears the cached join so TrnData and GetModelName read the updated skin id.
		chara.ReloadingMasterData();

		if(LocationEntityBase<BackGroundFrame>.getInstance ())
			LocationEntityBase<BackGroundFrame>.getInstance ().AddProgressList (gameObject);

		// Unity runs the nested coroutine to completion before continuing, so weapons are
		// requested after the model step has finished.
		yield return LoadCharacterCoroutine (chara);

		if(chara.TrnData == null)
		{
			yield break;
		}

		// Slots were emptied by ChangeSkin, so all three parts are loaded again onto the new
		// model.
		LoadWeapon(chara.GetEquipmentWeapon(0), chara.TrnData.subPartsId_1);
		LoadWeapon(chara.GetEquipmentWeapon(1), chara.TrnData.subPartsId_2);
		LoadWeapon(chara.GetEquipmentWeapon(2), chara.TrnData.subPartsId_3);
	}

	//------ ロビーキャラモデルの生成 ------//
	public IEnumerator LoadModel(string mstId)
	{
		while(ILoadJsonUserDefault<MstMonster>.GetInstance() == null || !ILoadJsonUserDefault<MstMonster>.GetInstance().isLoaded())
		{
			yield return true;
		}

		// A missing master id ends the coroutine without registering progress or firing OnFinich.
		var mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(mstId);

		if (mstData == null)
		{
			yield break;
		}

		if(LocationEntityBase<BackGroundFrame>.getInstance ())
			LocationEntityBase<BackGroundFrame>.getInstance ().AddProgressList (gameObject);

		//--- キャラクターモデルのロード ---//
		var loader = new FactoryPrefabFromAssetBundle();
		StartCoroutine(loader.loadAsync(mstData.bundle, mstData.model_id, true));
		while(!loader.isLoaded)
		{
			yield return true;
		}

		// The model is parented to this loader's object, and the controller is then added to the
		// model itself, not to this object.
		LoadCharModel = FactoryPrefab.Initialize(loader.LoadAsyncResult, gameObject);

		//--- 変形ジョイントのスケーリング ---//
		for(int i = 0; i < _ChangeJointName.Length; i++)
		{
			var jointIndex = 1;
			while (true) {
				var jointObj = ModelJointCashier.GetJoint(LoadCharModel, (_ChangeJointName[i]).Replacement(jointIndex, "T"), 10);

				if(jointObj == null)
				{
					break;
				}

				jointObj.transform.SetLocalScale(0,0,0);

				jointObj = ModelJointCashier.GetJoint(LoadCharModel, (_ChangeJointName[i]).Replacement(jointIndex, "F"), 10);
				
				if(jointObj == null)
				{
					break;
				}

				jointObj.transform.ResetLocalScale();

				jointIndex++;
			}
		}

		//--- 装着コンポーネント ---//
		var controller = LoadCharModel.AddComponent<LobbyCharacterController>();
		// Passing the master record sets it directly on the controller, so MstData never needs an
		// inventory entry.
		controller.InitilizeMotion(MotionTag.HANGAR, mstData);

		//------ ディスプレイから非表示 ------//
		LoadCharModel.SetActive(false);

		//--- コールバック実行 ---//
		OnFinich(controller);

		if(LocationEntityBase<BackGroundFrame>.getInstance ())
			LocationEntityBase<BackGroundFrame>.getInstance ().RemoveProgressList (gameObject);
	}

	//------ ロビーキャラモデルの生成 ------//
	public IEnumerator LoadSkinModel(string skinId)
	{
		while(ILoadJsonUserDefault<MstMonster>.GetInstance() == null 
			|| !ILoadJsonUserDefault<MstMonster>.GetInstance().isLoaded()
			|| !ILoadJsonUserDefault<MstSkin>.GetInstance().isLoaded()) {
			yield return true;
		}

		while (!AssetBundleDLFromXML.instance.OnBootIsLoaded)
			yield return true;
		
		// The skin's chara_id selects the first monster master sharing it, and that monster
		// supplies the bundle.
		var mstSkin = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(skinId);

		var mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().GetAll()
			.FirstOrDefault(mst=>mst.Value.chara_id == mstSkin.chara_id)
			.Value;

		// FirstOrDefault on the dictionary yields a default pair whose Value is null when no
		// monster matches, which ends the coroutine here.
		if (mstData == null)
		{
			yield break;
		}
			
		//--- キャラクターモデルのロード ---//
		var loader = new FactoryPrefabFromAssetBundle();
		// Bundle from the monster master, model name from the skin master.
		StartCoroutine(loader.loadAsync(mstData.bundle, mstSkin.model_id, true));
		while(!loader.isLoaded)
		{
			yield return true;
		}

		LoadCharModel = FactoryPrefab.Initialize(loader.LoadAsyncResult, gameObject);

		//--- 変形ジョイントのスケーリング ---//
		for(int i = 0; i < _ChangeJointName.Length; i++)
		{
			var jointIndex = 1;
			while (true) {
				var jointObj = ModelJointCashier.GetJoint(LoadCharModel, (_ChangeJointName[i]).Replacement(jointIndex, "T"), 10);

				if(jointObj == null)
				{
					break;
				}

				jointObj.transform.SetLocalScale(0,0,0);

				jointObj = ModelJointCashier.GetJoint(LoadCharModel, (_ChangeJointName[i]).Replacement(jointIndex, "F"), 10);
				
				if(jointObj == null)
				{
					break;
				}

				jointObj.transform.ResetLocalScale();

				jointIndex++;
			}
		}

		//--- 装着コンポーネント ---//
		var controller = LoadCharModel.AddComponent<LobbyCharacterController>();
		controller.InitilizeMotion(MotionTag.HANGAR, mstData);

		//------ ディスプレイから非表示 ------//
		LoadCharModel.SetActive(false);

		//--- コールバック実行 ---//
		OnFinich(controller);

		if(LocationEntityBase<BackGroundFrame>.getInstance ())
			LocationEntityBase<BackGroundFrame>.getInstance ().RemoveProgressList (gameObject);
	}

	//------ プレイヤーが使用しているキャラモデルを取得し、ダウンロード ------//
	public void LoadCharacter(int inventoryId)
	{
		// Reuses or adds the controller on this object; Initilize creates its three slots before
		// the weapon loads reference them.
		var chara = gameObject.GetComponentSafe<LobbyCharacterController>();
		chara.Initilize (inventoryId);

		if(chara.MstData == null)
		{
			return;
		}

		//--- 複数コルーチン対策 画面遷移でキャンセルを行ってくれるが、明示する為に追加 ---//
		if(LocationEntityBase<BackGroundFrame>.getInstance ())
			LocationEntityBase<BackGroundFrame>.getInstance ().AddProgressList (gameObject);

		// Weapon coroutines are started before the model coroutine and wait for LoadCharModel
		// themselves.
		if(chara.TrnData != null)
		{
			LoadWeapon(chara.GetEquipmentWeapon(0), chara.TrnData.subPartsId_1);
			LoadWeapon(chara.GetEquipmentWeapon(1), chara.TrnData.subPartsId_2);
			LoadWeapon(chara.GetEquipmentWeapon(2), chara.TrnData.subPartsId_3);
		}

		StartCoroutine (LoadCharacterCoroutine(chara));
	}

	//------ 装備をダウンロード ------//
	public void LoadWeapon(LobbyCharacterController.EquipmentWeaponData weapon, WeaponStatus status)
	{
		// Runs on the manager singleton so the coroutine outlives this component and can detect
		// its destruction.
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.StartCoroutine(LoadWeaponCoroutine(this, weapon, status));
	}
	//------ 装備をダウンロード ------//
	public void LoadWeapon(LobbyCharacterController.EquipmentWeaponData weapon, int mstId)
	{
		//--- 武器のマスターデータ取得 ---//
		if(mstId == 0)
		{
			// An id of 0 means the slot has no part, so nothing is loaded and no callback fires.
			return;
		}

		var status = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(mstId.ToString());

		if(status == null)
		{
			return;
		}

		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.StartCoroutine(LoadWeaponCoroutine(this, weapon, status));
	}

	//------ スキン変更 ------//
	public void ChangeSkin(LobbyCharacterController chara)
	{
		// Existing parts are removed first; ChangeSkinCoroutine reloads them from the updated
		// transaction data.
		chara.ReleaseWeapon();
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.StartCoroutine(ChangeSkinCoroutine (chara));

	}
}
