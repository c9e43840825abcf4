/*
 * Manages the lobby's 3D characters: one shown character loaded by inventory id under Root, and a
 * cache of preview models kept under a temporary sibling node. Each load goes through a
 * LobbyCharacterLoader whose OnFinich callback stores the result and clears the _LoadingChar
 * marker, so IsLoading stays true until that callback runs or while the external loading counter
 * is positive. Part changes update the owned monster's trn data and the shown character, reload
 * the weapon model, and queue a LoadJsons_EquipInventoryParts request through a coroutine that
 * issues requests one at a time in ticket order. Update checks every frame for a tap on the
 * character while no other screen or dialog is open, then switches to the view state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LobbyCharacterManager : SingletonByMonoBehaviour<LobbyCharacterManager>
{
	/// <summary>
	/// Parent for loader objects. LoadCharacter and ChangeSkin do nothing while it is null, and the
	/// preview root is created beside it.
	/// </summary>
	private GameObject _CharacterRoot;

	private GameObject _ModelRoot;

	[SerializeField]
	private LobbyCharacterController _ShowCharacter;

	[SerializeField]
	private LobbyCharacterController _ShowModel;

	[SerializeField]
	private List<LobbyCharacterController> _ModelList;

	/// <summary>
	/// Index into _ModelList of the active preview model. While a new model is loading it equals
	/// _ModelList.Count, and the finish callback uses that to decide whether to activate the model.
	/// </summary>
	private int _CurrnetModelIndex;

	/// <summary>
	/// Hit results are kept as fields and overwritten on every raycast in Update.
	/// </summary>
	private RaycastHit _Raycast;

	private RaycastHit _Raycast_2;

	/// <summary>
	/// Next ticket handed out by SendEquipmentPartsDataCoroutine.
	/// </summary>
	private int _PartsEquipmentWaitCount;

	/// <summary>
	/// Number of part requests issued so far. A coroutine may proceed only when its ticket equals
	/// this value.
	/// </summary>
	private int _PartsEquipmentMentEndCount;

	/// <summary>
	/// Non-null while a character load or skin change is in progress, and cleared by the loader's
	/// finish callback.
	/// </summary>
	[SerializeField]
	private LobbyCharacterLoader _LoadingChar;

	[SerializeField]
	private int _LoadingCount;

	[SerializeField]
	private Camera _Camera;

	/// <summary>
	/// UI 3D camera, looked up lazily by hierarchy path in Update.
	/// </summary>
	private Camera _Camera_2;

	private Action _onChangeShowCharacter;

	private Action _onChangeWeapon;

	public GameObject Root
	{
		get
		{
			return this._CharacterRoot;
		}
		set
		{
			this._CharacterRoot = value;
		}
	}

	public LobbyCharacterController ShowChar
	{
		get
		{
			return this._ShowCharacter;
		}
	}

	public LobbyCharacterController ShowModelController
	{
		get
		{
			return this._ShowModel;
		}
	}

	public bool IsLoading
	{
		get
		{
			return (this._LoadingChar != null ? true : this._LoadingCount > 0);
		}
	}

	public Action OnChangeShowCharacter
	{
		// The getter is private. It returns an empty action when nothing is set, so internal
		// callers can invoke it without a null check.
		private get
		{
			object action = this._onChangeShowCharacter;
			if (action == null)
			{
				action = new Action(() => {
				});
			}
			return (Action)action;
		}
		set
		{
			this._onChangeShowCharacter = value;
		}
	}

	public Action OnChangeWeapon
	{
		// Like OnChangeShowCharacter, but readable from outside. It yields a no-op when unset.
		get
		{
			object action = this._onChangeWeapon;
			if (action == null)
			{
				action = new Action(() => {
				});
			}
			return (Action)action;
		}
		set
		{
			this._onChangeWeapon = value;
		}
	}

	public LobbyCharacterManager()
	{
	}

	private void ExecuteRandomMotionPlay(LobbyCharacterController character)
	{
		// The int overload of Random.Range excludes its upper bound. With 4 motions the index is
		// 0, 1 or 2; with one motion Range(0, 0) returns 0.
		int count = DevelopPlayerSettings.instance.homeTouchMotions.Count;
		int intValue = UnityEngine.Random.Range(0, count - 1);
		character.PlayMotion(DevelopPlayerSettings.instance.homeTouchMotions[intValue]);
	}

	private void ExecuteHomeRoar(string _name)
	{
		// The sound key is built from the name with Replacement. If no SoundSetting exists for it,
		// an error is logged and nothing plays.
		string str = "BTL_{0}_ROAR".Replacement(new object[] { _name });
		SoundSetting soundSetting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(str);
		if (soundSetting == null)
		{
			UnityEngine.Debug.LogError("Not Find Audio Name:{0}".Replacement(new object[] { str }));
			return;
		}
		SystemBase<AudioManager2>.Instance.ReqSE(soundSetting.ClipName, "SE_Default");
	}

	private void Event_Select_View()
	{
		// Goes on only when the footer reports IsChenged and the state machine accepts the move to
		// LLState_Lobby_View.
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		if (!APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_View)))
		{
			return;
		}
		ParameterUserProfile.SetVisibilty(false);
		if (!LobbyFooterController.IsFooterBackOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("VIEW_IN");
		}
		// The home track is restarted only when a different track is playing, so a tap does not
		// cut the current BGM short.
		if ("M02_home" != SystemBase<AudioManager2>.Instance.GetCurrentBGMName())
		{
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f, null, null);
		}
	}

	/// <summary>
	/// Each call takes a ticket and waits one frame at a time while the previous request component
	/// has not loaded or an earlier request has not been issued yet. Example: calls
	/// 0, 1 and 2 in one frame; 0 goes at once, 1 waits until the end count reaches 1. Re-adding
	/// the component starts a new request with the fields set below.
	/// </summary>
	private IEnumerator SendEquipmentPartsDataCoroutine(int index, int equipID)
	{
		LoadJsons_EquipInventoryParts json = base.gameObject.GetComponent<LoadJsons_EquipInventoryParts>();
		int partWaitNumber = this._PartsEquipmentWaitCount;
		this._PartsEquipmentWaitCount++;
		// The component is fetched again each frame because another coroutine may replace it with
		// ReAddingComponent while this one waits.
		while (partWaitNumber != this._PartsEquipmentMentEndCount || (json != null && !json.isLoaded()))
		{
			yield return 0;
			json = base.gameObject.GetComponent<LoadJsons_EquipInventoryParts>();
		}
		json = base.gameObject.ReAddingComponent<LoadJsons_EquipInventoryParts>();
		// The inventory id is read from the shown character when this request is issued, not when
		// it was queued.
		json.UserInventoryId = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.userInventoryId;
		json.SubPartsNumber = index;
		json.EquipId = equipID;
		// Releases the next ticket holder, which notices on its next frame.
		this._PartsEquipmentMentEndCount++;
	}

	/// <summary>
	/// Returns early in any of these cases: no character, Home not active, an overlay screen or
	/// dialog open, a state change under way, view mode, a menu transition, or a guide or tutorial
	/// running.
	/// </summary>
	private void Update()
	{
		if (this._ShowCharacter == null)
		{
			return;
		}
		if (LocationEntityBase<Lobby_Home>.getInstance() == null || !LocationEntityBase<Lobby_Home>.getInstance().GetActive())
		{
			return;
		}
		if (LocationEntityBase<Lobby_Gasha>.getInstance() != null && LocationEntityBase<Lobby_Gasha>.getInstance().GetActive())
		{
			return;
		}
		if (PlayerProfileDialog.getInstance() == null || PlayerProfileDialog.getInstance().GetActive())
		{
			return;
		}
		if (PlayerScoreDialog.getInstance() == null || PlayerScoreDialog.getInstance().GetActive())
		{
			return;
		}
		if (LocationEntityBase<WebPageBanner>.getInstance() != null && LocationEntityBase<WebPageBanner>.getInstance().GetActive())
		{
			return;
		}
		if (LocationEntityBase<Lobby_PresentBox>.getInstance() != null && LocationEntityBase<Lobby_PresentBox>.getInstance().GetActive())
		{
			return;
		}
		if (DialogController.IsActiveDialog)
		{
			return;
		}
		if (APEvent_Lobby_ChildBase.ChengingState)
		{
			return;
		}
		if (SingletonByMonoBehaviour<LobbyBackGround3D>.HasInstance() && SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ViewMode)
		{
			return;
		}
		if (BackGroundFrame.GoToContainerRoom)
		{
			return;
		}
		if (BackGroundFrame.GoToTrainingMenu)
		{
			return;
		}
		if (APEvent_PlayerGuide.IsPlayerGuideExec())
		{
			return;
		}
		// Carries on only when GetMouseButton(0) returns 0.
		if (InputByTouch.GetMouseButton(0) != 0)
		{
			return;
		}
		if (APEvent_PlayerGuide.IsHomeTutorial())
		{
			return;
		}
		// Both cameras are found by hierarchy path and cached. If either is missing, the frame is
		// skipped and the lookup is tried again next frame.
		if (this._Camera == null)
		{
			GameObject gameObject = GameObject.Find("LobbyBackGround/Camera_root/Camera_anim/Camera");
			if (gameObject == null)
			{
				return;
			}
			this._Camera = gameObject.GetComponent<Camera>();
			if (this._Camera == null)
			{
				return;
			}
		}
		if (this._Camera_2 == null)
		{
			GameObject gameObject2 = GameObject.Find("UILayerAndCamera/Camera_3D");
			if (gameObject2 == null)
			{
				return;
			}
			this._Camera_2 = gameObject2.GetComponent<Camera>();
			if (this._Camera_2 == null)
			{
				return;
			}
		}
		Ray ray = this._Camera.ScreenPointToRay(InputByTouch.GetTouchPosition());
		Ray ray2 = this._Camera_2.ScreenPointToRay(InputByTouch.GetTouchPosition());
		// Each mask is one layer bit, with the index kept in 0–31. Any hit within 20 units on the
		// UI 3D layer blocks the tap. Otherwise, a hit on the 3D layer whose object has a
		// LobbyCharacterController in its children opens the view.
		if (!Physics.Raycast(ray2, out this._Raycast_2, 20f, 1 << (Define._layer_UINGUI3D & 31)) && Physics.Raycast(ray, out this._Raycast, 20f, 1 << (Define._layer_Layer3D & 31)) && this._Raycast.collider.gameObject.GetComponentInChildren<LobbyCharacterController>() != null)
		{
			this.Event_Select_View();
		}
	}

	public void StartLoading()
	{
		LobbyCharacterManager lobbyCharacterManager = this;
		lobbyCharacterManager._LoadingCount = lobbyCharacterManager._LoadingCount + 1;
	}

	public void EndLoading()
	{
		LobbyCharacterManager lobbyCharacterManager = this;
		lobbyCharacterManager._LoadingCount = lobbyCharacterManager._LoadingCount - 1;
	}

	/// <summary>
	/// Tears down any pending loader and the current character, releasing its weapon first, then
	/// builds a new loader object under Root. OnFinich is set before finichCallback is appended, so
	/// the manager's bookkeeping runs before the caller's callback.
	/// </summary>
	public void LoadCharacter(int inventoryId, Action<LobbyCharacterController> finichCallback = null)
	{
		if (this.Root == null)
		{
			return;
		}
		if (this._LoadingChar != null)
		{
			this._LoadingChar.gameObject.RemoveSelfImmediate();
		}
		if (this._ShowCharacter != null)
		{
			this._ShowCharacter.ReleaseWeapon();
			this._ShowCharacter.gameObject.RemoveSelfImmediate();
			this._ShowCharacter = null;
		}
		GameObject gameObject = FactoryPrefab.Initialize(new GameObject("loging.Obj"), this.Root);
		this._LoadingChar = gameObject.AddComponent<LobbyCharacterLoader>();
		this._LoadingChar.OnFinich = new Action<LobbyCharacterController>((LobbyCharacterController chara) => {
			this._ShowCharacter = chara;
			this._ShowCharacter.SetActive(true);
			this._LoadingChar = null;
			this.OnChangeShowCharacter();
		});
		// If another load starts before this one finishes, the pending loader's object is removed
		// at the top of the next call.
		if (finichCallback != null)
		{
			this._LoadingChar.OnFinich += finichCallback;
		}
		this._LoadingChar.LoadCharacter(inventoryId);
	}

	/// <summary>
	/// Does nothing when there is no root or character, while a load is running, or when the skin
	/// is already applied. Otherwise it issues a skin-change request and reuses the shown
	/// character's own loader to rebuild it.
	/// </summary>
	public void ChangeSkin(int skinId)
	{
		if (this.Root == null)
		{
			return;
		}
		if (this._ShowCharacter == null)
		{
			return;
		}
		if (this._LoadingChar != null)
		{
			return;
		}
		if (this._ShowCharacter.TrnData.skinId == skinId)
		{
			return;
		}
		LoadJsons_ChangeInventorySkin variable = base.gameObject.ReAddingComponent<LoadJsons_ChangeInventorySkin>();
		variable.UserInventoryId = this.ShowChar.TrnData.userInventoryId;
		variable.SkinId = skinId;
		// Setting _LoadingChar makes IsLoading true and blocks LoadCharacter side effects until
		// the finish callback clears it.
		this._LoadingChar = this.ShowChar.GetComponentInChildren<LobbyCharacterLoader>();
		this._LoadingChar.OnFinich = new Action<LobbyCharacterController>((LobbyCharacterController chr) => {
			chr.SetActive(true);
			this._LoadingChar = null;
		});
		this._LoadingChar.ChangeSkin(this.ShowChar);
	}

	public void HideCharacter()
	{
		if (this.ShowChar == null)
		{
			return;
		}
		this.ShowChar.SetActive(false);
	}

	/// <summary>
	/// Destroys the whole preview cache, so the next ShowModel call rebuilds its models from
	/// scratch.
	/// </summary>
	public void ShowCharacter()
	{
		if (this.ShowChar == null)
		{
			return;
		}
		if (this._ModelRoot != null)
		{
			this._ModelList.Clear();
			this._ModelRoot.RemoveSelfImmediate();
			this._ModelRoot = null;
		}
		this.ShowChar.SetActive(true);
	}

	/// <summary>
	/// Preview models are cached by the name of their loader GameObject, which is mstId. A cached
	/// match is re-shown at once and gets finichCallback synchronously; otherwise a new loader is
	/// started under the TMP root.
	/// </summary>
	public void ShowModel(string mstId, Action<LobbyCharacterController> finichCallback = null)
	{
		this.HideCharacter();
		if (this._ModelList == null)
		{
			this._ModelList = new List<LobbyCharacterController>();
		}
		else if (this._CurrnetModelIndex < this._ModelList.Count)
		{
			this._ModelList[this._CurrnetModelIndex].SetActive(false);
		}
		for (int i = 0; i < this._ModelList.Count; i++)
		{
			// The model's parent is the GameObject named after mstId, created below.
			if (this._ModelList[i].GetParent().name != mstId)
			{
				continue;
			}
			this._ModelList[i].SetActive(true);
			this._CurrnetModelIndex = i;
			if (finichCallback != null)
			{
				finichCallback(this._ModelList[i]);
			}
			return;
		}
		if (this._ModelRoot == null)
		{
			// Created once per cache lifetime as a sibling of _CharacterRoot and positioned from
			// it. HideModel or ShowCharacter destroys it.
			this._ModelRoot = new GameObject("TMP");
			this._ModelRoot.SetParent(this._CharacterRoot.GetParent(), false);
			this._ModelRoot.transform.SetLocalPosition(this._CharacterRoot, false);
		}
		GameObject gameObject = new GameObject(mstId);
		gameObject.SetParent(this._ModelRoot, false);
		LobbyCharacterLoader variable = gameObject.AddComponent<LobbyCharacterLoader>();
		// Example: with 2 cached models the index becomes 2. If ShowModel then re-shows cached
		// model 0 before this load finishes, the callback sees 0 != 2, so the new model is added
		// at position 2 but stays hidden.
		this._CurrnetModelIndex = this._ModelList.Count;
		variable.OnFinich = new Action<LobbyCharacterController>((LobbyCharacterController chara) => {
			if (this._CurrnetModelIndex == this._ModelList.Count)
			{
				chara.SetActive(true);
			}
			this._ModelList.Add(chara);
			// Only models loaded here are initialized and become _ShowModel, which
			// EquipmentPartsModel works on.
			chara.Initialize(mstId);
			this._ShowModel = chara;
		});
		if (finichCallback != null)
		{
			variable.OnFinich += finichCallback;
		}
		base.StartCoroutine(variable.LoadModel(mstId));
	}

	/// <summary>
	/// Same caching as ShowModel, keyed by skinId in the shared list, but the finished model is
	/// neither initialized nor made _ShowModel.
	/// </summary>
	public void ShowSkinModel(string skinId, Action<LobbyCharacterController> finichCallback = null)
	{
		this.HideCharacter();
		if (this._ModelList == null)
		{
			this._ModelList = new List<LobbyCharacterController>();
		}
		else if (this._CurrnetModelIndex < this._ModelList.Count)
		{
			this._ModelList[this._CurrnetModelIndex].SetActive(false);
		}
		for (int i = 0; i < this._ModelList.Count; i++)
		{
			if (this._ModelList[i].GetParent().name != skinId)
			{
				continue;
			}
			this._ModelList[i].SetActive(true);
			this._CurrnetModelIndex = i;
			if (finichCallback != null)
			{
				finichCallback(this._ModelList[i]);
			}
			return;
		}
		if (this._ModelRoot == null)
		{
			this._ModelRoot = new GameObject("TMP");
			this._ModelRoot.SetParent(this._CharacterRoot.GetParent(), false);
			this._ModelRoot.transform.SetLocalPosition(this._CharacterRoot, false);
		}
		GameObject gameObject = new GameObject(skinId);
		gameObject.SetParent(this._ModelRoot, false);
		LobbyCharacterLoader variable = gameObject.AddComponent<LobbyCharacterLoader>();
		this._CurrnetModelIndex = this._ModelList.Count;
		variable.OnFinich = new Action<LobbyCharacterController>((LobbyCharacterController chara) => {
			if (this._CurrnetModelIndex == this._ModelList.Count)
			{
				chara.SetActive(true);
			}
			this._ModelList.Add(chara);
		});
		if (finichCallback != null)
		{
			variable.OnFinich += finichCallback;
		}
		base.StartCoroutine(variable.LoadSkinModel(skinId));
	}

	/// <summary>
	/// Unlike ShowCharacter(), this destroys the preview cache without re-showing the character.
	/// </summary>
	public void HideModel()
	{
		if (this._ModelRoot != null)
		{
			this._ModelList.Clear();
			this._ModelRoot.RemoveSelfImmediate();
			this._ModelRoot = null;
		}
	}

	/// <summary>
	/// Needs _ShowModel from a finished ShowModel load. The weapon is loaded through the model's
	/// parent loader, which first takes the model's layer.
	/// </summary>
	public void EquipmentPartsModel(int index, int equipId, Action callback = null)
	{
		LobbyCharacterController.EquipmentWeaponData equipmentWeapon = this._ShowModel.GetEquipmentWeapon(index);
		LobbyCharacterLoader component = this._ShowModel.transform.parent.GetComponent<LobbyCharacterLoader>();
		component.gameObject.layer = this._ShowModel.gameObject.layer;
		component.OnLoadedWeapon = callback;
		component.LoadWeapon(equipmentWeapon, equipId);
	}

	/// <summary>
	/// Skips the load when that inventory id is already shown. ReloadCharacter calls LoadCharacter
	/// directly to force a rebuild.
	/// </summary>
	public void ShowCharacter(int inventoryId, Action<LobbyCharacterController> finichCallback = null)
	{
		if (this._ShowCharacter != null && this._ShowCharacter.TrnData.userInventoryId == inventoryId)
		{
			return;
		}
		this.LoadCharacter(inventoryId, finichCallback);
	}

	public void EquipmentParts(int index, int equipId, Action callback = null)
	{
		LobbyCharacterController.EquipmentWeaponData equipmentWeapon = this.ShowChar.GetEquipmentWeapon(index);
		List<MonsterJoin> list = MonsterManager.JoinOfHaving().ToList<MonsterJoin>();
		MonsterJoin monsterJoin = list.Where<MonsterJoin>((MonsterJoin m) => m.trn.userInventoryId == this.ShowChar.TrnData.userInventoryId).FirstOrDefault<MonsterJoin>();
		// Slots 0–2 map to subPartsId_1–3 in both the owned-monster data and the shown character's
		// data. Other indexes change no field but still load the weapon and send a request.
		switch (index)
		{
			case 0:
			{
				monsterJoin.trn.subPartsId_1 = equipId;
				this.ShowChar.TrnData.subPartsId_1 = equipId;
				break;
			}
			case 1:
			{
				monsterJoin.trn.subPartsId_2 = equipId;
				this.ShowChar.TrnData.subPartsId_2 = equipId;
				break;
			}
			case 2:
			{
				monsterJoin.trn.subPartsId_3 = equipId;
				this.ShowChar.TrnData.subPartsId_3 = equipId;
				break;
			}
		}
		LobbyCharacterLoader component = this.ShowChar.GetComponent<LobbyCharacterLoader>();
		// Runs after the weapon has loaded: the caller's callback first, then OnChangeWeapon.
		component.OnLoadedWeapon = () => {
			if (callback != null)
			{
				callback();
			}
			this.OnChangeWeapon();
		};
		component.LoadWeapon(equipmentWeapon, equipId);
		// The request's part number is 1-based, so index 0 is sent as 1.
		base.StartCoroutine(this.SendEquipmentPartsDataCoroutine(index + 1, equipId));
	}

	public void RemoveParts(int index)
	{
		// A slot whose Status is null is empty, so there is nothing to remove and no request is
		// sent.
		LobbyCharacterController.EquipmentWeaponData equipmentWeapon = this.ShowChar.GetEquipmentWeapon(index);
		if (equipmentWeapon.Status == null)
		{
			return;
		}
		equipmentWeapon.RemoveWeapon();
		List<MonsterJoin> list = MonsterManager.JoinOfHaving().ToList<MonsterJoin>();
		MonsterJoin monsterJoin = list.Where<MonsterJoin>((MonsterJoin m) => m.trn.userInventoryId == this.ShowChar.TrnData.userInventoryId).FirstOrDefault<MonsterJoin>();
		if (monsterJoin != null)
		{
			switch (index)
			{
				case 0:
				{
					monsterJoin.trn.subPartsId_1 = 0;
					this.ShowChar.TrnData.subPartsId_1 = 0;
					break;
				}
				case 1:
				{
					monsterJoin.trn.subPartsId_2 = 0;
					this.ShowChar.TrnData.subPartsId_2 = 0;
					break;
				}
				case 2:
				{
					monsterJoin.trn.subPartsId_3 = 0;
					this.ShowChar.TrnData.subPartsId_3 = 0;
					break;
				}
			}
		}
		// Fires right away, since removal loads nothing, and the request sends equipId 0 for the
		// slot.
		this.OnChangeWeapon();
		base.StartCoroutine(this.SendEquipmentPartsDataCoroutine(index + 1, 0));
	}

	public GameObject GetPartsMountNode(string mstId)
	{
		GameObject empty = null;
		WeaponStatus weaponStatu = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(mstId);
		if (weaponStatu == null || weaponStatu.MountPosition.IsNullOrEmpty())
		{
			return null;
		}
		// The mount joint is looked up by name on the shown character. If that fails, the lookup
		// is retried with every "02" in the name replaced by "01".
		empty = ModelJointCashier.GetJoint(this.ShowChar.gameObject, weaponStatu.MountPosition, 10);
		if (empty == null)
		{
			string str = weaponStatu.MountPosition.Replace("02", "01");
			UnityEngine.Debug.Log("Parts MountPos:" + str);
			empty = ModelJointCashier.GetJoint(this.ShowChar.gameObject, str, 10);
			if (empty == null)
			{
				UnityEngine.Debug.LogWarning(string.Concat("joint missing!!!!!!!!!!!!!! ", str));
			}
		}
		return empty;
	}

	/// <summary>
	/// Rebuilds the shown character from its own inventory id.
	/// </summary>
	public void ReloadCharacter()
	{
		if (this._ShowCharacter == null)
		{
			return;
		}
		int userInventoryId = this._ShowCharacter.TrnData.userInventoryId;
		this.LoadCharacter(userInventoryId, null);
	}

	public bool IsEquipmentParts(EquipJoin equip)
	{
		// Returns true if any slot of any owned monster holds this part. Ids are compared as
		// strings against equip.mst.index, so an empty slot (0) matches an index of "0".
		IEnumerator<MonsterJoin> enumerator = MonsterManager.JoinOfHaving().GetEnumerator();
		while (enumerator.MoveNext())
		{
			MonsterJoin current = enumerator.Current;
			if (current.trn.subPartsId_1.ToString() == equip.mst.index)
			{
				return true;
			}
			if (current.trn.subPartsId_2.ToString() == equip.mst.index)
			{
				return true;
			}
			if (current.trn.subPartsId_3.ToString() == equip.mst.index)
			{
				return true;
			}
		}
		return false;
	}
}
