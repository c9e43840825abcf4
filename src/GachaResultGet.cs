/*
 * Drives one lottery result card. awakeControll caches its labels and sprites, freezes the
 * animator and registers with the scene's GachaResult. SetData then fills one of three variants
 * from a LotteryResultData: item, pilot, or rare part with a loaded 3D model. AninStart_IN and
 * AninStart_OUT fire animator triggers, and updateControll waits for them to finish; after OUT it
 * hides the variants and notifies GachaResult. Rightward swipes on the "base" object build up
 * gageNum, which is passed to a GachaResultAnim on the gacha or container result screen. Releasing
 * the swipe with the gauge above 1.0 starts that animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaResultGet : UIControllBase 
{
	/// <summary>
	/// Layer 0 state hash read in awakeControll, before the animator is frozen.
	/// </summary>
	private int m_AnimatorFarstState
	{
		get;
		set;
	}
	[SerializeField]
	private GachaResult gachaResult;
	[SerializeField]
	private GameObject _ResultItemObj;
	[SerializeField]
	private GameObject _ResultPilotObj;
	[SerializeField]
	private GameObject _ResultPartsRareObj;
	[SerializeField]
	private GameObject _ResultPartsRareObj_model;
	[SerializeField]
	private GameObject _ResultPartsRareObj_weapon;
	[SerializeField]
	private GameObject _UIPartsItemIcon;

	private UILabel m_GetLabel_01 {
		get;
		set;
	}
	private UILabel m_GetLabel_02 {
		get;
		set;
	}
	private UISprite m_GetSprite_ItemIcon {
		get;
		set;
	}
	private UISprite m_GetSprite_PilotIcon {
		get;
		set;
	}
	private UISprite m_GetSprite_Rare {
		get;
		set;
	}
	private UISprite m_GetSprite_PartsRare {
		get;
		set;
	}
	private UISprite m_GetSprite_New {
		get;
		set;
	}
	public UILabel m_Label_ConbineInfo {
		get;
		private set;
	}
	public UILabel m_Label_ConbineCount {
		get;
		private set;
	}
	/// <summary>
	/// Set true by SetItemData or SetPilotData when the result is a sale or synthesis. While true,
	/// AninStart_IN and AninStart_OUT also drive the "auto" animator, so SetData must run before
	/// AninStart_IN.
	/// </summary>
	public bool isAutoCommb {
		get;
		private set;
	}
	[SerializeField]
	private Animator m_Animator;
	private Animator m_AutoCombine_Animator {
		get;
		set;
	}

	public const int WEAPON_MAX_LV				= 99;
	/// <summary>
	/// Only IN_WAIT and OUT_WAIT do any work in updateControll; AninStart_IN and AninStart_OUT set
	/// them, and both return to STATE_NON when their animation ends.
	/// </summary>
	private enum STATE
	{
		STATE_NON,
		STATE_IN,
		STATE_IN_WAIT,
		STATE_OUT,
		STATE_OUT_WAIT,
	}
	[SerializeField]
	private STATE m_state;
	/// <summary>
	/// posOrg is the touch position at the last gauge step, posLast is the touch position sampled
	/// this frame, and move is their difference.
	/// </summary>
	private Vector2 posOrg = Vector2.zero;
	private Vector2 posLast = Vector2.zero;
	private Vector2 move = Vector2.zero;
	/// <summary>
	/// Accumulated swipe gauge: 250 pixels of rightward movement add 1.0. Only awakeControll sets
	/// it to zero, so it keeps growing across presses.
	/// </summary>
	private float gageNum;
	/// <summary>
	/// True between OnPress and OnRelease; only while it is true does OnFlickGageUp add to the
	/// gauge.
	/// </summary>
	private bool gageFlg;
	private int gageCnt;

	/// <summary>
	/// SetData sets this true. SetItemData sets it false for an SR or UR part that has a model, and
	/// PartsLoadCoroutine sets it true again.
	/// </summary>
	public bool isLoadEnd {
		get;
		private set;
	}
	/// <summary>
	/// Every child lookup below is dereferenced without a null check, so each named path must exist
	/// in the prefab.
	/// </summary>
	protected override void awakeControll()
	{
		m_state = STATE.STATE_NON;

		m_Animator = gameObject.GetComponent<Animator>();

		m_AnimatorFarstState = m_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
		// With speed 0 and Play at time 0, the current state is held on its first frame until
		// SetView(true) or AninStart_IN sets the speed back to 1.
		m_Animator.speed = 0.0f;
		AnimatorStateInfo stateInfo = m_Animator.GetCurrentAnimatorStateInfo(0);
		m_Animator.Play(stateInfo.fullPathHash, 0, 0);

		GameObject autoObj = gameObject.FindGameObject("auto");
		m_AutoCombine_Animator = autoObj.GetComponent<Animator>();

		// Replaces the serialized reference with the first GachaResult in the scene and registers
		// this card with it.
		gachaResult = FindObjectOfType(typeof(GachaResult)) as GachaResult;
		gachaResult.SetGachaResulGet(this);



		GameObject getObj_01;

		getObj_01 = gameObject.FindGameObject("item01/Label");
		m_GetLabel_01 = getObj_01.GetComponent<UILabel>();
		// Both label texts are overwritten in SetData.
		m_GetLabel_01.text = "GetLabel_01";

		getObj_01 = gameObject.FindGameObject("next/Label_bonus");
		m_GetLabel_02 = getObj_01.GetComponent<UILabel>();
		m_GetLabel_02.text = "GetLabel_02";

		getObj_01 = gameObject.FindGameObject("item01/new");
		m_GetSprite_New = getObj_01.GetComponent<UISprite>();

		_ResultItemObj = gameObject.FindGameObject("item01/item");
		_ResultPilotObj = gameObject.FindGameObject("item01/chara");
		_ResultPartsRareObj = gameObject.FindGameObject("item01/parts_rare");
		_ResultPartsRareObj_model = gameObject.FindGameObject("item01/parts_rare/model/pivot");

		GameObject getObj_02 = _ResultItemObj.FindGameObject("UI_parts_item_icon");
		// Instantiates the shared item icon prefab under the item variant. Its UIButton and
		// UIButtonScale components are disabled so the icon shows but does not respond to taps.
		_UIPartsItemIcon = FactoryPrefab.Initialize(MonsterManager.getObject(MonsterManager.ui_parts.UI_parts_item_icon), getObj_02);
		UIButton[] UIbttons = _UIPartsItemIcon.GetComponents<UIButton>();
		foreach (UIButton uiBttn in UIbttons)
		{
			uiBttn.enabled = false;
		}

		UIButtonScale[] UIbttonScales = _UIPartsItemIcon.GetComponents<UIButtonScale>();
		foreach (UIButtonScale UIbttonScale in UIbttonScales)
		{
			UIbttonScale.enabled = false;
		}

		getObj_01 = _UIPartsItemIcon.FindGameObject("icon");
		m_GetSprite_ItemIcon = getObj_01.GetComponent<UISprite>();
		getObj_01 = _ResultPilotObj.FindGameObject("icon");
		m_GetSprite_PilotIcon = getObj_01.GetComponent<UISprite>();

		getObj_01 = _ResultItemObj.FindGameObject("rarity");
		m_GetSprite_Rare = getObj_01.GetComponent<UISprite>();

		getObj_01 = _ResultPartsRareObj.FindGameObject("rarity");
		m_GetSprite_PartsRare = getObj_01.GetComponent<UISprite>();

		getObj_01 = gameObject.FindGameObject("auto/Label_info");
		m_Label_ConbineInfo = getObj_01.GetComponent<UILabel>();

		getObj_01 = gameObject.FindGameObject("auto/Label_then");
		m_Label_ConbineCount = getObj_01.GetComponent<UILabel>();


		GameObject gageDir = gameObject.FindGameObject("base");
		UIEventTrigger gageTrigger = gageDir.GetComponent<UIEventTrigger>();
		// If "base" already has a UIEventTrigger, OnPress and OnRelease are not added to it.
		if (null == gageTrigger)
		{
			gageTrigger = gageDir.AddComponent<UIEventTrigger>();
			EventDelegate.Add(gageTrigger.onPress, OnPress);		//　押したとき起動する関数の指定(フリック)
			EventDelegate.Add(gageTrigger.onRelease, OnRelease);	//　はなしたとき起動する関数の指定(フリック)
		}
		gageNum = 0;
		gageFlg = false;
		gageCnt = 0;


        // Uses the SE volume from settings, or 1.0 when no settings are loaded. The true argument
        // makes inactive AudioSources children get the volume as well.
        float volume = 1.0f;
        if (BackGroundFrame.data_other_settings != null)
        {
            volume = BackGroundFrame.data_other_settings.se_volume;
        }

        foreach (AudioSource a in gameObject.GetComponentsInChildren<AudioSource>(true))
        {
            a.volume = volume;
        }

	}

	protected override void startControll()
	{
	}
	protected override void updateControll()
	{
		switch (m_state)
		{
		case STATE.STATE_IN:
			break;
		case STATE.STATE_IN_WAIT:
			// A normalizedTime of 1.0 or more means the IN state has played through once.
			AnimatorStateInfo stateInfo01 = m_Animator.GetCurrentAnimatorStateInfo(0);
			if (stateInfo01.normalizedTime >= 1.0f)
			{
				m_state = STATE.STATE_NON;
			}
			break;
		case STATE.STATE_OUT:
			break;
		case STATE.STATE_OUT_WAIT:
			// OUT is complete once layer 0 reaches the named disable state. Because the state then
			// returns to NON, GachaResult is notified only once per OUT.
			if (true == m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.UI_layout_login_bonus_get@disable"))
			{
				_ResultPilotObj.SetActive(false);
				_ResultPartsRareObj.SetActive(false);
				_ResultItemObj.SetActive(false);
				OnOutAnimEnd();
				m_state = STATE.STATE_NON;
			}
			break;
		}

		// Sampled every frame from the first touch, or zero when there is none; OnFlickGageUp
		// compares it with posOrg.
		posLast = (Input.touchCount > 0) ? Input.touches[0].position : Vector2.zero;
		OnFlickGageUp();
	}
	private void OnOutAnimEnd()
	{
		gachaResult.GachaGet_OutAnimEnd();
	}

	public void OnPress()
	{
		// Setting both positions to the same point makes the first frame after a press produce no
		// movement.
		posOrg = posLast = (Input.touchCount > 0) ? Input.touches[0].position : Vector2.zero;
		gageFlg = true;
	}
	public void OnRelease()
	{
		gageFlg = false;

		// The flick fires only when the gauge exceeds 1.0, meaning more than 250 pixels of net
		// rightward steps.
		if (gageNum > 1.0f)
		{
			OnFlickRight();
		}
	}
	public void OnFlickRight()
	{

		// An existing Lobby_GachaResult selects the gacha branch; otherwise the
		// Lobby_ContainerResult instance is used and is dereferenced without a check.
		Lobby_GachaResult l = LocationEntityBase<Lobby_GachaResult>.getInstance();
		if (l)//ガチャ
		{
			GachaResultAnim target = LocationEntityBase<Lobby_GachaResult>.getInstance().GetComponentInChildren<GachaResultAnim>();
			if (null != target)
			{
				target.AnimNumSet(gageNum);
				target.AnimStart();
			}

			// This looks up the first GachaResultGet under that screen, which need not be this
			// instance, and hides its "tap" child.
			GachaResultGet GachaResultGet = LocationEntityBase<Lobby_GachaResult>.getInstance().GetComponentInChildren<GachaResultGet>();
			if (null != GachaResultGet)
			{
				GameObject targetobj = GachaResultGet.FindGameObject("tap");
				if (targetobj)
				{
					targetobj.SetActive(false);
				}

			}
		}
		else//ミッション報酬
		{
			GachaResultAnim target = LocationEntityBase<Lobby_ContainerResult>.getInstance().GetComponentInChildren<GachaResultAnim>();
			if (null != target)
			{
				target.AnimNumSet(gageNum);
				target.AnimStart();
			}

			GachaResultGet GachaResultGet = LocationEntityBase<Lobby_ContainerResult>.getInstance().GetComponentInChildren<GachaResultGet>();
			if (null != GachaResultGet)
			{
				GameObject targetobj = GachaResultGet.FindGameObject("tap");
				if (targetobj)
				{
					targetobj.SetActive(false);
				}

			}
		}
	}

	/// <summary>
	/// Example: press at x=100, next frame x=150 with y unchanged. The 50-pixel horizontal move
	/// beats the vertical move and exceeds 1, so gageNum rises by 50/250 = 0.2 and posOrg moves to
	/// 150.
	/// </summary>
	public void OnFlickGageUp()
	{
		if (gageFlg)
		{
			move = posLast - posOrg;
			if (Mathf.Abs(move.x) > Mathf.Abs(move.y) && Mathf.Abs(move.x) > 1.0f)
			{
				// A leftward move adds nothing but still advances posOrg, so moving back right is
				// measured from the new point.
				if (move.x < 0)
				{
				}
				else
				{
					gageNum += move.x / 250.0f;

					Lobby_GachaResult l = LocationEntityBase<Lobby_GachaResult>.getInstance();
					if (l)
					{
						GachaResultAnim target = LocationEntityBase<Lobby_GachaResult>.getInstance().GetComponentInChildren<GachaResultAnim>();
						if (null != target)
						{
							target.AnimNumSet(gageNum);
						}
					}
					else
					{
						GachaResultAnim target = LocationEntityBase<Lobby_ContainerResult>.getInstance().GetComponentInChildren<GachaResultAnim>();
						if (null != target)
						{
							target.AnimNumSet(gageNum);
						}
					}
				}
				// Moves that are mostly vertical, or 1 pixel or less, skip this line, so posOrg
				// stays put and the drag keeps accumulating until it becomes horizontal.
				posOrg = posLast;

				// Counts each qualifying step made while the gauge is above 1.0.
				if (gageNum > 1.0f)
				{
					gageCnt++;
				}
			}
		}
	}

	/// <summary>
	/// Only root is stored; skipTouch is not kept.
	/// </summary>
	public void SetReceiver(GachaResult root, UITouchResponse skipTouch)
	{
		gachaResult = root;
	}
	public void SetView(bool flag)
	{
		Debug.Log("GachaResultGet SetView : "+flag.ToString());
		// false pauses the animator at its current frame; true resumes it at normal speed.
		m_Animator.speed = (flag == false) ? 0.0f : 1.0f;
	}


	public void AninStart_IN()
	{
		Debug.Log("AninStart_IN");
		// Speed is restored before the trigger because awakeControll leaves the animator at speed
		// 0.
		m_Animator.speed = 1.0f;
		m_Animator.SetTrigger("IN");
		if(isAutoCommb)
		{
			m_AutoCombine_Animator.SetTrigger("IN");
			m_AutoCombine_Animator.speed = 1.0f;
		}

		m_state = STATE.STATE_IN_WAIT;
	}
	internal void AninStart_OUT()
	{
		Debug.Log("AninStart_OUT");
		m_Animator.SetTrigger("OUT");

		if (isAutoCommb)
		{
			// Restarting the current state at time 0 with speed 0 rewinds the auto-combine
			// animation to its first frame and holds it there.
			var state = m_AutoCombine_Animator.GetCurrentAnimatorStateInfo(0);
			m_AutoCombine_Animator.Play(state.fullPathHash, 0, 0);
			m_AutoCombine_Animator.speed = 0;
		}

		m_state = STATE.STATE_OUT_WAIT;
	}


	/// <summary>
	/// Clears the shared texts and flags first, so values from a previous result do not carry over.
	/// Pilot results show the pilot variant; every other type goes through SetItemData, which may
	/// switch to the rare-part variant.
	/// </summary>
	internal void SetData(LotteryResultData result)
	{
		m_GetLabel_01.text = string.Empty;
		// For example, ItemName "Potion" with Count 3 gives "Potion × 3".
		m_GetLabel_02.text = result.ItemName + " × " + result.Count.ToString();
		m_GetSprite_New.enabled = result.IsNew;

		m_Label_ConbineInfo.text = string.Empty;
		m_Label_ConbineCount.text = string.Empty;
		isAutoCommb = false;
		isLoadEnd = true;

		switch (result.Type)
		{
			case LotteryResultData.ResultItemType.Pilot:
				_ResultItemObj.SetActive(false);
				_ResultPartsRareObj.SetActive(false);
				_ResultPilotObj.SetActive(true);
				SetPilotData(result);
				break;
			default:
				_ResultPilotObj.SetActive(false);
				_ResultPartsRareObj.SetActive(false);
				_ResultItemObj.SetActive(true);
				_UIPartsItemIcon.SetParent(_UIPartsItemIcon, false);
				SetItemData(result);
				break;
		}

		return;
	}

	internal bool GetLoadEnd()
	{
		return isLoadEnd;
	}

	internal void SetItemData(LotteryResultData result)
	{
		// Types without a case here, such as Pilot, leave the icon and rarity sprite unchanged.
		switch (result.Type)
		{
			case LotteryResultData.ResultItemType.Material:
				{
					// Material takes its sprite name from master data; Point, Gold and Ex below
					// use fixed sprite names. All four hide the rarity sprite.
					var data = MonsterManager.getMasterData().GetMstEvolutionMaterial(result.MstId.ToString());
					string iconAtlasName = UtilityGame.GetItemIconAtlas(result.MstId);
					UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(iconAtlasName);

					m_GetSprite_ItemIcon.atlas = iconAtlas;
					m_GetSprite_ItemIcon.spriteName = data.img;
					m_GetSprite_Rare.enabled = false;
				}
				break;
			case LotteryResultData.ResultItemType.Point:
				{
					string iconAtlasName = UtilityGame.GetItemIconAtlas(result.MstId);
					UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(iconAtlasName);

					m_GetSprite_ItemIcon.atlas = iconAtlas;
					m_GetSprite_ItemIcon.spriteName = "META0001";
					m_GetSprite_Rare.enabled = false;
				}
				break;
			case LotteryResultData.ResultItemType.Gold:
				{
					string iconAtlasName = UtilityGame.GetItemIconAtlas(result.MstId);
					UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(iconAtlasName);

					m_GetSprite_ItemIcon.atlas = iconAtlas;
					m_GetSprite_ItemIcon.spriteName = "GOLD0100";
					m_GetSprite_Rare.enabled = false;
				}
				break;
			case LotteryResultData.ResultItemType.Ex:
				{
					string iconAtlasName = UtilityGame.GetItemIconAtlas(result.MstId);
					UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(iconAtlasName);

					m_GetSprite_ItemIcon.atlas = iconAtlas;
					m_GetSprite_ItemIcon.spriteName = "META0002";
					m_GetSprite_Rare.enabled = false;
				}
				break;
			case LotteryResultData.ResultItemType.Inventory:
				// This case does not touch the rarity sprite, so it keeps its previous enabled
				// state.
				UtilityUI.SetMstMonsterIcon(m_GetSprite_ItemIcon, result.MstId.ToString());
				break;
			case LotteryResultData.ResultItemType.Equip:
				{
					var data = MonsterManager.getMasterData().GetWeaponStatus(result.MstId.ToString());
					UtilityUI.SetPartsIcon(m_GetSprite_ItemIcon, result.MstId);

					// N and R set only the item rarity sprite; SR and UR also set the rare-part
					// rarity sprite.
					switch (result.Reality)
					{
						case LotteryResultData.ResultItemRarity.N:
							m_GetSprite_Rare.spriteName = "parts_rarity_N";
							break;
						case LotteryResultData.ResultItemRarity.R:
							m_GetSprite_Rare.spriteName = "parts_rarity_R";
							break;
						case LotteryResultData.ResultItemRarity.SR:
							m_GetSprite_Rare.spriteName = "parts_rarity_SR";
							m_GetSprite_PartsRare.spriteName = "parts_rarity_SR";
							break;
						case LotteryResultData.ResultItemRarity.UR:
							m_GetSprite_Rare.spriteName = "parts_rarity_UR";
							m_GetSprite_PartsRare.spriteName = "parts_rarity_UR";
							break;
					}

					// The message must contain a comma, because element 1 is read without a length
					// check. When both flags are set, the synthesis text below overwrites the sale
					// text.
					if (result.IsSale == true)
					{
						string[] longText = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "GachaResultGet.SaleEquipLongText", result.Price).Split(',');
						m_Label_ConbineInfo.text = longText[0];
						m_Label_ConbineCount.text = longText[1];
						isAutoCommb = true;
					}
					if (result.IsSynthesis == true)
					{
						string[] longText = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "GachaResultGet.CombineEquipLongText", result.BeforeExLv, result.AfterExLv).Split(',');
						m_Label_ConbineInfo.text = longText[0];
						m_Label_ConbineCount.text = longText[1];
						isAutoCommb = true;
					}


					// Compares enum values, so this relies on UR being declared after SR. Parts
					// below SR, or without a ModelId, stay on the item variant with the rarity
					// hidden.
					if ((int)result.Reality >= (int)LotteryResultData.ResultItemRarity.SR &&
						string.IsNullOrEmpty(data.ModelId) == false)
					{
						// GetLoadEnd reports false from here on. It becomes true again when
						// PartsLoadCoroutine finishes, whether or not a model was loaded.
						isLoadEnd = false;

						_ResultPilotObj.SetActive(false);
						_ResultItemObj.SetActive(false);
						_ResultPartsRareObj.SetActive(true);
						StartCoroutine(PartsLoadCoroutine(result.MstId.ToString()));

						m_GetSprite_Rare.enabled = true;
					}
					else
					{
						m_GetSprite_Rare.enabled = false;
					}


				}
				break;
			case LotteryResultData.ResultItemType.Item:
				{
					var data = MonsterManager.getMasterData().GetMstItem(result.MstId.ToString());
					// The atlas index comes from int.Parse on the item's index, which throws if it
					// is not numeric. If no atlas is found, the previous icon stays.
					UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas(int.Parse(data.index)));
					if (iconAtlas != null)
					{
						m_GetSprite_ItemIcon.atlas = iconAtlas;
						m_GetSprite_ItemIcon.spriteName = data.img;
					}

					m_GetSprite_Rare.enabled = false;

				}
				break;
			case LotteryResultData.ResultItemType.Telmerio:
				{
					var data = MonsterManager.getMasterData().GetMstTelmerio(result.MstId.ToString());
					// Telmerio icons come from the character icon atlas, not the item atlas.
					UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas(int.Parse(data.index)));
					if (iconAtlas != null)
					{
						m_GetSprite_ItemIcon.atlas = iconAtlas;
						m_GetSprite_ItemIcon.spriteName = data.image;
					}

					if (result.IsSale == true)
					{
						string[] longText = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "GachaResultGet.SaleTelmerioLongText", result.Price).Split(',');
						m_Label_ConbineInfo.text = longText[0];
						m_Label_ConbineCount.text = longText[1];
						isAutoCommb = true;
					}
					if (result.IsSynthesis == true)
					{
						string[] longText = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "GachaResultGet.CombineTelmerioLongText", result.BeforeExLv, result.AfterExLv).Split(',');
						m_Label_ConbineInfo.text = longText[0];
						m_Label_ConbineCount.text = longText[1];
						isAutoCommb = true;
					}
					m_GetSprite_Rare.enabled = false;

				}
				break;
		}

		return;
	}

	/// <summary>
	/// Every exit path sets isLoadEnd to true, so GetLoadEnd cannot stay false after a failed
	/// lookup or load.
	/// </summary>
	private IEnumerator PartsLoadCoroutine(string index)
	{
		WeaponStatus weaponData =
		ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(index);
		if (weaponData == null)
		{
			isLoadEnd = true;
			yield break;
		}

		if (string.IsNullOrEmpty(weaponData.ModelId))
		{
			isLoadEnd = true;
			yield break;
		}


		var loadtask = new FactoryPrefabFromAssetBundle();
		// The loading coroutine runs on the BackGroundFrame instance, not on this component.
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(loadtask.loadAsync(weaponData.AsseBundle, weaponData.ModelId, true, true, null, false));

		TryLoop loop = new TryLoop().setMethod(() =>
		{
			return !loadtask.isLoaded;

		});
		// Yields one frame for each Next() that returns true; the lambda reports true while the
		// asset is still loading.
		while (loop.Next())
		{
			yield return true;
		}

		GameObject contact = loadtask.LoadAsyncResult;
		if (contact == null)
		{
			Debug.LogError(StringExtension.Replacement("Not Find Weapon Medol Name:{0}", weaponData.ModelId));
			isLoadEnd = true;
			yield break;
		}
		// Destroys the model from an earlier result so models do not pile up under the pivot.
		if (_ResultPartsRareObj_weapon != null)
		{
			Destroy(_ResultPartsRareObj_weapon);
		}
		_ResultPartsRareObj_weapon = FactoryPrefab.Initialize(contact, _ResultPartsRareObj_model);
		_ResultPartsRareObj_weapon.transform.localEulerAngles = UnityEngine.Vector3.zero;
		// Weapons whose MountPosition contains "R" are given a local X scale of -1.
		if (weaponData.MountPosition.Contains("R"))
		{
			_ResultPartsRareObj_weapon.transform.SetLocalScaleX(-1);
		}

		isLoadEnd = true;

		yield break;
	}
	internal void SetPilotData(LotteryResultData result)
	{
		// The result is dereferenced without a null check, so the MstId must exist in MstSubPilot.
		var data = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(result.MstId.ToString());

		var iconAtlas = SystemBase<IconResManager>.Instance.GetSubPilotAtlas(data.img);
		if (iconAtlas != null)
		{
			m_GetSprite_PilotIcon.atlas = iconAtlas;
			// The atlas is looked up by the original name, and every "01" in the sprite name is
			// replaced, so "p0101" becomes "p0202".
			m_GetSprite_PilotIcon.spriteName = data.img.Replace("01", "02");
		}

		// Sale and synthesis texts follow the same comma-split pattern as items, and synthesis
		// wins when both are set.
		if (result.IsSale == true)
		{
			string[] longText = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "GachaResultGet.SalePilotLongText", result.Price).Split(',');
			m_Label_ConbineInfo.text = longText[0];
			m_Label_ConbineCount.text = longText[1];
			isAutoCommb = true;
		}
		if (result.IsSynthesis == true)
		{
			string[] longText = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "GachaResultGet.CombinePilotLongText", result.BeforeExLv, result.AfterExLv).Split(',');
			m_Label_ConbineInfo.text = longText[0];
			m_Label_ConbineCount.text = longText[1];
			isAutoCommb = true;
		}

	}
}
