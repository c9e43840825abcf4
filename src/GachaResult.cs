/*
 * Drives the lottery result screen as a step machine that updateControll advances once per frame.
 * It first waits for the detail view and all six container prefabs to be handed in through the Set
 * and Attach_GachaPrefab methods. It then builds a flat queue of won entries from the server
 * result and plays the container animation. After that it shows each entry in turn through the get
 * view and finally the detail list. The *_WAIT steps do nothing by themselves; callbacks from the
 * animation and views (GachaAnimEnd, GachaGetEnd, GachaSkipEnd, GachaGet_OutAnimEnd,
 * GachaDatailEnd) move the machine on. The server result and setting are read from the
 * LLState_Lobby_GachaResult state that was set before this screen loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/** ガチャ結果Loadイベントクラス */
public class GachaResult : UIControllBase
{
	/// <summary>
	/// Steps run in declaration order, except that GET_VIEW through GET_OUT_WAIT loop once per
	/// queued entry, and DETAIL is reached early when the queue is empty or skipped.
	/// </summary>
	public enum GachaResultStep {
		STEP_INIT_DETAIL,
		STEP_INIT_LIST,
		STEP_GACHA_ANIM,			///< 演出入り
		STEP_GACHA_ANIM_WAIT,
		STEP_GACHA_GET_VIEW,		///< 新規獲得ドラマ
		STEP_GACHA_GET_VIEW_PARTS_WAIT,
		STEP_GACHA_GET_VIEW_WAIT,
		STEP_GACHA_GET_OUT,			///< ドラマめくっていくアウト
		STEP_GACHA_GET_OUT_WAIT,
		STEP_GACHA_DETAIL,
		STEP_GACHA_DETAIL_WAIT,
		STEP_GACHA_OUT,				///< ドラマアウト
		STEP_GACHA_OUT_WAIT,
		STEP_END,
	}

	public enum RESULT_TYPE {
		TYPE_POINT,				// ptがあたりした状態
		TYPE_GOLD,				// ゴールドがあたり
		TYPE_EQUIP,				///< 装備品
		TYPE_MATERIAL,			///< 素材
		TYPE_POLOT,				///< パイロット
		TYPE_TELMERIO,				///< ゾイド
		TYPE_ITEM,				///< アイテム
	}

	// ドラマ単体のデータ
	public class ResultData
	{
		public MonsterJoin monsterJoin;	//仕様変更によりモンスター図鑑の状態により処理が変わるため追加

		public bool newFlag;		// 新規獲得時に表示するタイトルテキストをそのままの情報で表示するか
									// trueなら通常通り、falseならあるいは一部使用する処理に変更

		public RESULT_TYPE	m_type		{ get; internal set; }// データ種類
		public string		m_itemName	{ get; internal set; }// アイテム名称
		public int 			m_itemLv	{ get; internal set; }// レベル
		public string		m_name		{ get; internal set; }// 名称
		public int     		m_count		{ get; internal set; }// 所持数
		public int     		m_mstId		{ get; internal set; }// マスタID

		//↓ガチャの結果として返ってくる
		public bool		m_isSynthesis	{ get; internal set; }// 今回合成したかどうか
		public int		m_beforeExLv	{ get; internal set; }// 合成前のEXレベル
		public int		m_afterExLv		{ get; internal set; }// 合成後のEXレベル
		public bool		m_isNew			{ get; internal set; }// 新規獲得かどうか
		public bool		m_isSale		{ get; internal set; }// 売却した
		public int		m_saleRarePoint	{ get; internal set; }// 売却レアポイント
		public int		m_rera			{ get; internal set; }// 売却うんぬん
	}

	/** 結果情報 */
	protected LotteryResultDetail _GachaResultDetail;
	
	/////////////////////////////////////////
	// 演出プレハブ
	/////////////////////////////////////////
	private GameObject m_prefabGacha00 = null;	///< ガチャプレハブ00
	private GameObject m_prefabGacha01 = null;	///< ガチャプレハブ01
	private GameObject m_prefabGacha02 = null;	///< ガチャプレハブ02
	private GameObject m_prefabGacha03 = null;	///< ガチャプレハブ03
	private GameObject m_prefabGacha04 = null;	///< ガチャプレハブ04
	private GameObject m_prefabGacha05 = null;	///< ガチャプレハブ05
	protected GameObject nowGachaResultObject = null;	///< 仮に持つ
	/// <summary>
	/// Queue of entries still to show in the get view; the head is removed as each is shown, while
	/// the detail view keeps its own copy made when the queue is built.
	/// </summary>
	private List<LotteryResultData> _ResultData = new List<LotteryResultData>();
	/** ガチャ結果 */
	protected GachaSettingData	m_gachaMainSetting = null;
	protected GachaMainResult	m_gachaMainResult = null;
	protected GachaResultGet	m_GachaResultGet;
	protected APEvent_Lobby_GachaResult m_APEvent_Lobby_GachaResult;
	protected GachaResultAnim m_GachaAnim = null;
	protected Animator m_GachaObjAnimator = null;
	/// <summary>
	/// Name of the open state of the chosen container's animator, built in GachaAnimStart; empty
	/// until then, and GET_VIEW reads it.
	/// </summary>
	private string m_containerOpenStateName = string.Empty;
	protected List<ResultData> resultList = new List<ResultData>();
	[SerializeField] protected GachaResultStep m_gachaResultStep = GachaResultStep.STEP_INIT_DETAIL;
	protected bool IsReadyGachaAnimPrefab
	{
		// All six must be present before the queue is built, since GachaAnimStart may pick any of
		// them by containerType.
		get{return m_prefabGacha00!=null && m_prefabGacha01 !=null && m_prefabGacha02!=null &&m_prefabGacha03!=null && m_prefabGacha04 !=null && m_prefabGacha05!=null;}
	}

	protected override void awakeControll()
	{
		SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop",true,60f,null,null);
		// Result and setting come from the added state; the setting may be null, which
		// GachaAnimStart handles with a default.
		LLState_Lobby_GachaResult thisState = LocationEntityBase<BackGroundFrame>.getInstance ().getAdditionStateInstance<LLState_Lobby_GachaResult>();
		m_gachaMainResult = thisState.GachaResult;
		m_gachaMainSetting = thisState.GachaSetting;
		m_gachaResultStep = GachaResultStep.STEP_INIT_DETAIL;
		m_APEvent_Lobby_GachaResult = gameObject.AddComponent<APEvent_Lobby_GachaResult>();
		gameObject.AddComponent<APEvent_Lobby>();
		// Parent under which the chosen container prefab is placed when the animation starts.
		nowGachaResultObject = ((Component)LocationEntityBase<Lobby_GachaResult>.getInstance()).gameObject;
	}
	protected override void startControll()
	{
		ParameterUserProfile.SetVisibilty(false);
	}
	
	protected override void updateControll()
	{
		switch (m_gachaResultStep)
		{
		case GachaResultStep.STEP_INIT_DETAIL:
			// Waits for SetGachaResultDetail; the test uses Unity's object-to-bool check, so a
			// destroyed detail also counts as not ready.
			if(_GachaResultDetail)
			{
				m_gachaResultStep = GachaResultStep.STEP_INIT_LIST;
			}
			break;
		case GachaResultStep.STEP_INIT_LIST:
			if(IsReadyGachaAnimPrefab)
			{
				// The 3D lobby background is hidden here and shown again only at the
				// STEP_GACHA_OUT_WAIT exit.
				InitResultList();
				CreateResultListData();
				m_gachaResultStep = GachaResultStep.STEP_GACHA_ANIM;
			}
			break;
		case GachaResultStep.STEP_GACHA_ANIM:
			// Lifts the mask raised by GachaExecutor when it left the lottery screen, just before
			// the container animation begins.
			OneTimeMaskManager.OutMask(typeof(LLState_Lobby_GachaResult), 0f, null);
			GachaAnimStart();
			// Stays in ANIM_WAIT until GachaResultAnim calls GachaAnimEnd.
			m_gachaResultStep = GachaResultStep.STEP_GACHA_ANIM_WAIT;
			break;
		case GachaResultStep.STEP_GACHA_ANIM_WAIT:
			break;
		case GachaResultStep.STEP_GACHA_GET_VIEW:
			// With nothing won, the get view is skipped and the detail shows directly.
			if(_ResultData.Count <= 0)
			{
				m_gachaResultStep = GachaResultStep.STEP_GACHA_DETAIL;
				break;
			}
			
			AnimatorStateInfo current = m_GachaObjAnimator.GetCurrentAnimatorStateInfo(0);
			// While the animator is not yet in the open state, the open flag is set once the
			// animation component has begun its open. Once in that state, the next entry shows
			// only after it has played to 1.2 of its length, which is 20% past one pass of the
			// clip.
			if(m_containerOpenStateName !=string.Empty && !current.IsName(m_containerOpenStateName))
			{
				if(!m_GachaObjAnimator.GetBool("open") && m_GachaAnim.m_AnimOpen == true )
				{
					m_GachaObjAnimator.SetBool("open",true);
				}
			}
			else
			{
				if(m_GachaObjAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.2f)
				{				
					// Taking the head keeps entries in the order CreateResultListData added them.
					LotteryResultData resultData = _ResultData[0];
					m_GachaResultGet.SetData(resultData);
					_ResultData.Remove(resultData);
					m_gachaResultStep = GachaResultStep.STEP_GACHA_GET_VIEW_PARTS_WAIT;
				}
			}
			
			break;
		case GachaResultStep.STEP_GACHA_GET_VIEW_PARTS_WAIT:
			// The get view loads its parts first; its in animation starts only once loading has
			// ended.
			if(m_GachaResultGet.GetLoadEnd())
			{
				m_GachaResultGet.AninStart_IN();
				m_gachaResultStep = GachaResultStep.STEP_GACHA_GET_VIEW_WAIT;
			}
			break;
		case GachaResultStep.STEP_GACHA_GET_VIEW_WAIT:
			// Left when the get view reports through GachaGetEnd or GachaSkipEnd.
			break;
		case GachaResultStep.STEP_GACHA_GET_OUT:
			m_GachaResultGet.AninStart_OUT();
			m_gachaResultStep = GachaResultStep.STEP_GACHA_GET_OUT_WAIT;
			break;
		case GachaResultStep.STEP_GACHA_GET_OUT_WAIT:
			// Left when GachaGet_OutAnimEnd is called, which returns to GET_VIEW for the next
			// entry.
			break;
		case GachaResultStep.STEP_GACHA_DETAIL:
			// The single-entry view is removed as the detail list comes in.
			m_GachaResultGet.gameObject.RemoveSelf();
			_GachaResultDetail.AninStart_IN();
			m_gachaResultStep = GachaResultStep.STEP_GACHA_DETAIL_WAIT;
			break;
		case GachaResultStep.STEP_GACHA_DETAIL_WAIT:
			// Left when GachaDatailEnd is called.
			break;
		case GachaResultStep.STEP_GACHA_OUT:
			_GachaResultDetail.AninStart_OUT();
			m_gachaResultStep = GachaResultStep.STEP_GACHA_OUT_WAIT;
			break;
		case GachaResultStep.STEP_GACHA_OUT_WAIT:

			// Holds the exit until the monster manager reports its load finished, re-checking each
			// frame.
			if(!LocationEntityBase<MonsterManager>.getInstance().isEnd_Loaded)
			{
				break;
			}
			// Removes the container object, shows the 3D lobby again and leaves through the result
			// event component; STEP_END then idles.
			m_GachaAnim.Destroy();
			m_gachaResultStep = GachaResultStep.STEP_END;
			SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ObjectView(true);
			m_APEvent_Lobby_GachaResult.Event_Result_Back();
			break;
		case GachaResultStep.STEP_END:
			break;
		}
	}

	protected override void destroyControll()
	{
		if (LocationEntityBase<BackGroundFrame>.getInstance ()==null) {
			return;	
		}
		// Fades the BGM back in to the saved bgm volume, or to 1 when no settings are loaded.
		AudioManager2.SetAudioListener(true);
		float gameBGMVolume = 1f; 
		if (BackGroundFrame.data_other_settings != null)
		{
			gameBGMVolume = BackGroundFrame.data_other_settings.bgm_volume;
		}
		SystemBase<AudioManager2>.Instance.FadeIn(AudioManager2.eOptionKind.BGM,1f,gameBGMVolume);
	}

	// 子に機能を追加(ガチャ結果)
	public void	SetGachaResultDetail(LotteryResultDetail grd)
	{
		_GachaResultDetail = grd;
	}
	public void	SetGachaResultDetail(GachaResultDetail grd)
	{
	}
	public void	SetGachaResulGet(GachaResultGet grd)
	{
		m_GachaResultGet = grd;
		// Kept hidden until the first entry is set in GET_VIEW.
		m_GachaResultGet.SetView(false);
	}
	
	// 演出プレハブコールバック
	protected void	Attach_GachaPrefab_00( VALVORIASendMessageTelegram arg ) 
	{ 
		// Each container prefab is kept inactive until GachaAnimStart picks one of them by
		// containerType.
		arg.gameObject.SetActive(false); 
		m_prefabGacha00 = arg.gameObject; 
	}

	protected void	Attach_GachaPrefab_01( VALVORIASendMessageTelegram arg ) 
	{ 
		arg.gameObject.SetActive(false); 
		m_prefabGacha01 = arg.gameObject; 
	}
	protected void	Attach_GachaPrefab_02( VALVORIASendMessageTelegram arg ) 
	{ 
		arg.gameObject.SetActive(false); 
		m_prefabGacha02 = arg.gameObject; 
	}
	protected void	Attach_GachaPrefab_03( VALVORIASendMessageTelegram arg ) 
	{ 
		arg.gameObject.SetActive(false); 
		m_prefabGacha03 = arg.gameObject; 
	}
	protected void	Attach_GachaPrefab_04( VALVORIASendMessageTelegram arg ) 
	{ 
		arg.gameObject.SetActive(false); 
		m_prefabGacha04 = arg.gameObject; 
	}
	protected void	Attach_GachaPrefab_05( VALVORIASendMessageTelegram arg ) 
	{ 
		arg.gameObject.SetActive(false); 
		m_prefabGacha05 = arg.gameObject; 
	}
	private void InitResultList()
	{
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ObjectView(false);
	}
	GachaResultStep GachaAnimStart()
	{
		_GachaResultDetail.SetView(false);
		if (m_gachaMainSetting == null) {
			//通常ガチャテスト用仮設定(updateResult0.json利用時のみ)
			m_gachaMainSetting = new GachaSettingData();
			m_gachaMainSetting.containerType = 1;
		}
		
		GameObject gachaAnimObj = null;
		
		// Types 1 to 6 map to prefabs 00 to 05, and any other value falls to prefab 00; for
		// example, type 4 picks m_prefabGacha03.
		switch(m_gachaMainSetting.containerType){
		case 1:
		default:	gachaAnimObj = m_prefabGacha00;	break;
		case 2:	gachaAnimObj = m_prefabGacha01;	break;
		case 3:	gachaAnimObj = m_prefabGacha02;	break;
		case 4:	gachaAnimObj = m_prefabGacha03;	break;
		case 5:	gachaAnimObj = m_prefabGacha04;	break;
		case 6:	gachaAnimObj = m_prefabGacha05;	break;
		}
		gachaAnimObj.SetActive(true);

		// Moves the chosen container under the result screen object before the animation component
		// is added.
		UIControllBase.SetParent(gachaAnimObj, nowGachaResultObject);
		m_GachaAnim = gachaAnimObj.AddComponent<GachaResultAnim>();
		// The same setting is passed on, so the sound table uses the same containerType as the
		// prefab choice.
		m_GachaAnim.SetReceiver(this,m_gachaMainSetting);	// アニメ終了時のコールバックをこちらに流す

		m_GachaObjAnimator = gachaAnimObj.GetComponent<Animator>();
		// Takes the prefab name up to its first underscore and adds "_open"; a prefab named "A_B"
		// gives "A_open".
		string[] splitname = gachaAnimObj.name.Split("_"[0]);
		m_containerOpenStateName = splitname[0]+"_open";
		return GachaResultStep.STEP_GACHA_ANIM_WAIT;
	}
	private void CreateResultListData()
	{
		// Entries are added in a fixed order: rare, paid and ex points, then the inventory,
		// equipment, material, large inventory, item and pilot lists. This order is also the order
		// in which the get view shows them.
		_ResultData.Clear();
		MonsterManager.JoinOfLibrary();
		if(m_gachaMainResult.pointResult != null) {
			// Each point kind becomes its own entry only when above zero, and all are built from
			// the same pointResult.
			if(m_gachaMainResult.pointResult.rarePoint > 0) {
				LotteryResultData pnt_data = new LotteryResultData(LotteryResultData.ResultItemType.Point,m_gachaMainResult.pointResult);
				_ResultData.Add(pnt_data);
			}
			if(m_gachaMainResult.pointResult.paidPoint > 0) {
				LotteryResultData gold_data = new LotteryResultData(LotteryResultData.ResultItemType.Gold,m_gachaMainResult.pointResult);
				_ResultData.Add(gold_data);
			}
			if(m_gachaMainResult.pointResult.exPoint > 0) {
				LotteryResultData ex_data = new LotteryResultData(LotteryResultData.ResultItemType.Ex,m_gachaMainResult.pointResult);
				_ResultData.Add(ex_data);
			}
		}
		//inventoryResultはJSONに値がなくてもnew List<~>にとくにはならない(キャストされているだけ)ので、nullじゃなくても0の可能性を含む
		if(m_gachaMainResult.inventoryResult!=null){
			foreach(GachaMainResult.InventoryResult mst in m_gachaMainResult.inventoryResult) {
				LotteryResultData mst_data = new LotteryResultData(mst);
				_ResultData.Add(mst_data);
			}		
		}
		
		if(m_gachaMainResult.equipResult!=null){
			foreach(GachaMainResult.EquipResult equip in m_gachaMainResult.equipResult) {
				LotteryResultData equip_data = new LotteryResultData(equip);
				_ResultData.Add(equip_data);
			}		
		}
		
		if(m_gachaMainResult.materialResult!=null){
			foreach(GachaMainResult.MaterialResult material in m_gachaMainResult.materialResult) {
				LotteryResultData material_data = new LotteryResultData(material);
				_ResultData.Add(material_data);
			}		
		}
		
		//ゾイドとしてアイテム追加されているが、中身はインベントリデータ
		if(m_gachaMainResult.largeInventoryResult!=null){
			foreach(GachaMainResult.TelmerioResult telmerio in m_gachaMainResult.largeInventoryResult) {
				LotteryResultData telmerio_data = new LotteryResultData(telmerio);
				_ResultData.Add(telmerio_data);
			}		
		}
		
		if(m_gachaMainResult.itemResult!=null){
			foreach(GachaMainResult.ItemResult item in m_gachaMainResult.itemResult) {
				LotteryResultData item_data = new LotteryResultData(item);
				_ResultData.Add(item_data);
			}		
		}
		
		if(m_gachaMainResult.pilotResult!=null){
			foreach(GachaMainResult.PilotResult pilot in m_gachaMainResult.pilotResult) {
				LotteryResultData pilot_data = new LotteryResultData(pilot);
				_ResultData.Add(pilot_data);
			}		
		}
		
		// ToList hands the detail a copy, so removing shown entries from _ResultData leaves the
		// detail's list intact.
		_GachaResultDetail.SetResultData(_ResultData.ToList());
	}

	public static IEnumerator coroutine_FooterChange()
	{
		// Yields one frame at a time until the footer toggle change to the monster state succeeds.
		while (!UIToggleChanger.ChangeLobbyFooterToggleResponse("LLState_Lobby_Monster")) 
		{
			yield return true;	
		}
	}
	public void GachaAnimEnd()
	{
		// Honoured only while waiting for the animation, so a repeated or late call doesn't rewind
		// the machine.
		if(m_gachaResultStep == GachaResultStep.STEP_GACHA_ANIM_WAIT)
		{
			m_gachaResultStep = GachaResultStep.STEP_GACHA_GET_VIEW;
		}
	}
	
	public void GachaGetEnd()
	{
		m_GachaResultGet.AninStart_OUT();
		//全て表示したら抜ける
		if(_ResultData.Count <= 0)
		{
			m_gachaResultStep = GachaResultStep.STEP_GACHA_DETAIL;
		}
		else
		{
			m_gachaResultStep = GachaResultStep.STEP_GACHA_GET_OUT;			//再度表示って感じで登録.
		}
	}
	
	public void GachaSkipEnd()
	{
		m_GachaResultGet.AninStart_OUT();
		// Drops all entries not yet shown; the detail still lists them from its own copy.
		_ResultData.Clear();
		m_gachaResultStep = GachaResultStep.STEP_GACHA_DETAIL;
	}
	
	internal void GachaGet_OutAnimEnd ()
	{
		// Honoured only in GET_OUT_WAIT, so an out animation ending in any other step is ignored.
		if(m_gachaResultStep == GachaResultStep.STEP_GACHA_GET_OUT_WAIT)
		{
			m_gachaResultStep = GachaResultStep.STEP_GACHA_GET_VIEW;
		}
	}
	public void GachaDatailEnd()
	{
		// Leads to the detail's out animation and, once monsters are loaded, to the exit.
		m_gachaResultStep = GachaResultStep.STEP_GACHA_OUT;
	}
}
