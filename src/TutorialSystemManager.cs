/*
 * Runs a scripted tutorial or training battle as a chain of data rows. NextTutorialStep builds the
 * key "<questID>_<step>", fetches a TutorialSetting and dispatches its order to a handler:
 * changing unit flags, opening, updating or closing guide and talk prefabs, moving the camera, or
 * arming a clear condition. Rows with a serial, and rows skipped in training mode, chain straight
 * into the next step. Other rows wait for Update to see the armed clear condition met, a prefab
 * callback sent by SendMessage, or an auto-move arriving. BattleSystemManager.IsPause is the
 * shared gate: UI loading and camera steps set it, OPERATION clears it, and Update checks nothing
 * while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// One instance per scene through SingletonByMonoBehaviour; the static FinishTutorial reaches this
/// component through that instance so it can attach loader components to its GameObject.
/// </summary>
public class TutorialSystemManager : SingletonByMonoBehaviour<TutorialSystemManager>
{
	//追加
	public List<GeneralCore> GeneralList = new List<GeneralCore>();

	#region システム
	/// <summary>
	/// Open guide prefabs, keyed by the resource name from the "resource" order parameter; the
	/// animator and state dictionaries below share the same keys and are added to and removed from
	/// together.
	/// </summary>
	private Dictionary<string, GameObject> mTutorialGuideObjects = new Dictionary<string, GameObject>();
	private Dictionary<string, Animator> mTutorialGuideAnimators = new Dictionary<string, Animator>();
	/// <summary>
	/// Animator state captured right after loading, before the IN trigger fires; the close
	/// coroutine treats a return to this state's hash as the end of the OUT animation.
	/// </summary>
	private Dictionary<string, AnimatorStateInfo> mTutorialGuideAnimatorStates = new Dictionary<string, AnimatorStateInfo>();

	/// <summary>
	/// Open talk prefabs keyed by the "position" parameter (for example "TOP") rather than by
	/// resource, so one talk per screen position can be open at a time.
	/// </summary>
	private Dictionary<string, GameObject> mTutorialTalkObjects = new Dictionary<string, GameObject>();
	private Dictionary<string, Animator> mTutorialTalkAnimators = new Dictionary<string, Animator>();
	private Dictionary<string, AnimatorStateInfo> mTutorialTalkAnimatorStates = new Dictionary<string, AnimatorStateInfo>();

	/// <summary>
	/// Step counter used in the setting key; starts at 1 and is post-incremented on every
	/// NextTutorialStep call, including skipped steps, so the script only ever moves forward.
	/// </summary>
	private int NowTutorialStep = 1;
	/// <summary>
	/// Set when the account is not in the tutorial; only then are rows with a non-empty
	/// training_skip skipped and the interruption button shown.
	/// </summary>
	private bool mIsTrainingMode = false;

	/// <summary>
	/// Parsed by exact name from the "clearCondition" parameter. NONE and ATTACK_STOP have no case
	/// in CheckTutorial, so while either is armed Update never advances the script by itself.
	/// </summary>
	public enum TutorialClearCondition
	{
		NONE,                  //なし
		MOVE,                  //目的地に移動
		DESTROY_SOLDIER,       //歩兵を倒す
		DESTROY_TELMERIO,         //ゾイドを倒す
		DESTROY_GENERAL,       //将官を倒す
		DESTROY_BASE,          //拠点を倒す
		DESTROY_BASE_MASTER,   //本拠点を破壊
		GET_GENERAL_ELEMENT,   //将官要素を取得
		BUILD_GENERAL_BASE_TAP,//将官拠点構築タップ
		BUILD_GENERAL_BASE,    //将官拠点構築
		BUILD_GENERAL,         //将官構築
		HIT_POINT_MAX,         //HPを最大まで回復
		ATTACK_STOP,
	}
	/// <summary>
	/// Reset to NONE as soon as CheckTutorial reports success, which stops the same condition from
	/// firing again on the next frame.
	/// </summary>
	private TutorialClearCondition mClearCondition;
	/// <summary>
	/// Shared by the MOVE clear condition, SET_AUTOMOVE_POS, SKIP_MOVE and the auto-move coroutine;
	/// whichever step wrote it last decides where all of them point.
	/// </summary>
	private Vector3 TutorialGoalPosition;
	/// <summary>
	/// Count target for the counting conditions, or the number of HP targets for HIT_POINT_MAX;
	/// compared against TutorialBreakCount.
	/// </summary>
	private int TutorialGoalValue;

	private string mTutorialQuestID;

	/// <summary>
	/// Progress counter compared with TutorialGoalValue; reset to 0 by StartOperation and on every
	/// clear, and increments for the counting conditions come through this public setter.
	/// </summary>
	public int TutorialBreakCount
	{
		get;
		set;
	}

	/// <summary>
	/// Filled by Initialize; the monster ID and weapon-set ID lists are paired by index.
	/// </summary>
	private List<int> mTutorialTrnMonsterIDs = new List<int>();
	private List<string> mTutorialTrnMonsterUseWeaponSetIDs = new List<string>();
	public List<int> TutorialTrnMonsterIDs
	{
		get
		{
			return mTutorialTrnMonsterIDs;
		}
	}
	public List<string> TutorialTrnMonsterUseWeaponSetIDs
	{
		get
		{
			return mTutorialTrnMonsterUseWeaponSetIDs;
		}
	}
	private string mUseRepublicGeneral = string.Empty;
	private string mUseEmpireGeneral = string.Empty;

	public string UseRepublicGeneral
	{
		get
		{
			return mUseRepublicGeneral;
		}
	}
	public string UseEmpireGeneral
	{
		get
		{
			return mUseEmpireGeneral;
		}
	}

	/// <summary>
	/// Number of repair kits read from the quest setting's repairkit_cnt.
	/// </summary>
	private int mTutorialTrnMonsterRepaierItemCnt;
	public int TutorialTrnMonsterRepaierItemCnt
	{
		get
		{
			return mTutorialTrnMonsterRepaierItemCnt;
		}
	}
	public TutorialClearCondition ClearCondition
	{
		get
		{
			return mClearCondition;
		}
	}

	/// <summary>
	/// Set only through the productOnce order parameter in SetParam or through this public setter.
	/// </summary>
	private bool mProductSoldierOnce;
	public bool ProductSoldierOnce
	{
		get
		{
			return mProductSoldierOnce;
		}
		set
		{
			mProductSoldierOnce = value;
		}
	}

	/// <summary>
	/// Atlas prefab loaded once on the first "images" parameter and kept hidden under this object;
	/// later image lookups reuse it.
	/// </summary>
	private GameObject mAtlasObject;

	/// <summary>
	/// Stays null until a CAN_FULLBURST parameter runs, which stores a fixed full-burst name here.
	/// </summary>
	private string mTutorialFullBurst;
	public string TutorialFullBurst
	{
		get
		{
			return mTutorialFullBurst;
		}
	}

	/// <summary>
	/// Number of tutorial coroutines currently running; StartAndEndCheckOfCoroutine raises it on
	/// entry and lowers it when the wrapped coroutine ends.
	/// </summary>
	public int CoroutineCheck
	{
		get;
		set;
	}
	#endregion

	#region 定数
	/// <summary>
	/// Each setting row's "order" string is parsed against these names by Enum.Parse, which is
	/// case-sensitive and throws on an unknown name.
	/// </summary>
	private enum TutorialOrder
	{
		SET_PARAM,
		CREATE_GUIDE_ARROW,
		DESTROY_GUIDE_ARROW,
		SHOW_GUIDE,
		CLOSE_GUIDE,
		UPDATE_GUIDE,
		SHOW_TALK,
		CLOSE_TALK,
		UPDATE_TALK,
		MOVE_CAMERA,
		MOVE_CAMERA_PLAYER,
		OPERATION,
		END,
		CALLAPI_END_TUTORIAL,
		SHOW_CLEARED,
		WEAPON_USE,
		SET_AUTOMOVE_POS,
		SET_HIT_POINT,
		SHOW_TARGET_COUNT,
		CLOSE_TARGET_COUNT,
	}

	/// <summary>
	/// Keys of the "key:value" pairs in order_param. Only the names that
	/// GetTutorialOrderParamString lists can be found with that lookup; the unit and base keys are
	/// matched by Enum.Parse instead.
	/// </summary>
	private enum TutorialOrderParam
	{
		position,
		scale,
		showMiniMapIcon,
		resource,
		pilotMstID,
		function,
		functionTarget,
		serial,
		clearCondition,
		clearValue,
		cameraStackIndex,
		cameraReturnPlayer,
		nextQuestID,
		setWindowTitle,
		images,
		fade,
		trainingSkip,

		/// <summary>
		/// Unit selectors: p1 to p4 pick index 0 to 3 of the Republic player list and e1 to e4 the
		/// Empire list; pbm and ebm pick base index 0, and pb1 to pb3 and eb1 to eb3 pick base
		/// indices 1 to 3.
		/// </summary>
		p1,
		p2,
		p3,
		p4,
		e1,
		e2,
		e3,
		e4,
		pb1,
		pb2,
		pb3,
		pbm,
		pGeneral,
		eb1,
		eb2,
		eb3,
		ebm,
		eGeneral,
		allPlayer,
		allEnemy,
		allBase,
		productOnce,
		buildTime,
		weapon1,
		weapon2,
		weapon3,
		value,
		percent,
		returnMaster,
		useRepairKit,
		target,
	}

	/// <summary>
	/// Values attached to unit and base keys in SET_PARAM; ChangeParam applies one of these to
	/// every resolved target.
	/// </summary>
	private enum TutorialCharacterParam
	{
		INVINCIBLE,            //無敵
		RELEASE,               //解放
		START_PRODUCT,         //生産開始
		STOP_PRODUCT,          //生産停止
		DESTRUCT,              //破壊
		ADD_AI_SEARCH,         //AIセットサーチ
		ADD_AI_ATTACK,         //AIセットアタック
		NOT_FULLBURST,         //FB不可
		CAN_FULLBURST,         //FB可能
		AUTO_MOVE,             //自動移動
		SKIP_MOVE,             //自動移動スキップ
		NOT_MOVE,              //移動不可
		CAN_MOVE,              //移動可能
		BUILD,                 //構築
		BUILD_FINISH,          //生産完了一歩前
		NOT_BUILD,             //構築不可
		CAN_BUILD,             //構築可能
	}

	/// <summary>
	/// Operations named in SET_HIT_POINT; the ADD, SUB and SET forms change HitPoint, and the MAX_
	/// forms change MaxHitPoint.
	/// </summary>
	private enum TutorialHPSetOder
	{
		NOT_ORDER,
		ADD,
		SUB,
		SET,
		MAX_ADD,
		MAX_SUB,
		MAX_SET,
	}
	#endregion

	// Use this for initialization
	public void Initialize()
	{
		// Reads the quest setting named by the battle's tutorial quest ID and copies its unit,
		// weapon-set, general and repair-kit values into this manager. The lists are only appended
		// to, so a second call adds the same IDs again.
		string trainingid = string.Format("{0}", BattleSystemManager.Instance.TutorialQuestID);

		TutorialQuestSetting data = TutorialQuestSettingGetter.GetTutorialQuestSetting(trainingid);

		// usezoidsIDs is a comma-separated list of integers; int.Parse throws on a blank or
		// non-numeric entry, such as one left by a trailing comma.
		string[] enemzois = data.usezoidsIDs.Split(',');

		int count = enemzois.Length;
		for (int i = 0; i < count; i++)
		{
			mTutorialTrnMonsterIDs.Add(int.Parse(enemzois[i]));
		}

		string[] weaponset = data.useweaponsetIDs.Split(',');

		// Weapon sets pair with telmerio by index. useweaponsetIDs needs at least as many entries as
		// usezoidsIDs, and extra entries are ignored.
		for (int i = 0; i < count; i++)
		{
			mTutorialTrnMonsterUseWeaponSetIDs.Add(weaponset[i]);
		}

		mUseRepublicGeneral = data.use_republic_general;
		mUseEmpireGeneral = data.use_empire_general;

		mTutorialTrnMonsterRepaierItemCnt = data.repairkit_cnt;

		// Training mode is simply "not the account tutorial"; it enables training_skip handling
		// and the interruption button.
		if (!Account.IsTutorial)
		{
			mIsTrainingMode = true;
		}

		// skip_mapview must be "true" or "false" in any letter case, or bool.Parse throws.
		BattleSystemManager.Instance.SkipMapView = bool.Parse(data.skip_mapview);

		// The member database is sized by the number of monster IDs read above.
		BattleSystemManager.Instance.MemberDatabase.Initialize(count);

		CoroutineCheck = 0;
	}

	public void StartTutorial(int _tutorialQuestID)
	{
		// The quest ID is kept as a string because NextTutorialStep joins it with the step number
		// to form the setting key.
		mTutorialQuestID = string.Format("{0}", _tutorialQuestID);

		// Fetched here, before the first step runs, because StartOperation and CheckTutorial
		// toggle it in training mode.
		mInterruptionButton = BattleUIManager.Instance.GetOnlyUI<UIViewByTutorialInterruption>();

		NextTutorialStep();
	}

	/// <summary>
	/// Maps the enum members used as lookup keys to their exact names, matching the keys written in
	/// order_param.
	/// </summary>
	private string GetTutorialOrderParamString(TutorialOrderParam _param)
	{
		switch (_param)
		{
			case TutorialOrderParam.position:
				return "position";
			case TutorialOrderParam.scale:
				return "scale";
			case TutorialOrderParam.showMiniMapIcon:
				return "showMiniMapIcon";
			case TutorialOrderParam.resource:
				return "resource";
			case TutorialOrderParam.pilotMstID:
				return "pilotMstID";
			case TutorialOrderParam.function:
				return "function";
			case TutorialOrderParam.functionTarget:
				return "functionTarget";
			case TutorialOrderParam.serial:
				return "serial";
			case TutorialOrderParam.clearCondition:
				return "clearCondition";
			case TutorialOrderParam.clearValue:
				return "clearValue";
			case TutorialOrderParam.cameraStackIndex:
				return "cameraStackIndex";
			case TutorialOrderParam.cameraReturnPlayer:
				return "cameraReturnPlayer";
			case TutorialOrderParam.nextQuestID:
				return "nextQuestID";
			case TutorialOrderParam.setWindowTitle:
				return "setWindowTitle";
			case TutorialOrderParam.images:
				return "images";
			case TutorialOrderParam.fade:
				return "fade";
			case TutorialOrderParam.trainingSkip:
				return "trainingSkip";
			case TutorialOrderParam.weapon1:
				return "weapon1";
			case TutorialOrderParam.weapon2:
				return "weapon2";
			case TutorialOrderParam.weapon3:
				return "weapon3";
			case TutorialOrderParam.productOnce:
				return "productOnce";
			case TutorialOrderParam.target:
				return "target";
		}

		// Members not listed above, such as p1, value or percent, map to string.Empty, so they
		// cannot be looked up through this method.
		return string.Empty;
	}

	public void NextTutorialStep()
	{
		// Builds the setting key and then advances the counter; for quest 3 at step 1 the key is
		// "3_1" and NowTutorialStep becomes 2.
		string trainingid = string.Format(
			"{0}_{1}",
			mTutorialQuestID,
			NowTutorialStep++);

		TutorialSetting data = TutorialSettingGetter.GetTutorialSetting(trainingid);

		// A missing row ends the script: nothing else runs, and no later step is fetched unless
		// something calls NextTutorialStep again.
		if(data == null)
		{
			Debug.LogError("null!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			return;
		}

		bool isSkip = false;

		// A skipped row's order is not executed, but the row still counts as a step and chains
		// into the next one below.
		if (!String.IsNullOrEmpty(data.training_skip) && mIsTrainingMode)
		{
			isSkip = true;
		}

		// The virtual pad is turned off at the start of every step; only StartOperation turns it
		// back on, so input stays blocked until an OPERATION row arms a condition.
		if (VirtualPadController.Instance != null)
		{
			VirtualPadController.Instance.IsEnable = false;
		}

		if (!isSkip)
		{
			// The order string must match a TutorialOrder name exactly, or Enum.Parse throws and
			// the step stops before the chaining check.
			TutorialOrder order = (TutorialOrder)Enum.Parse(
				typeof(TutorialOrder),
				data.order);

			switch (order)
			{
				case TutorialOrder.SET_PARAM:
					SetParam(data);
					break;
				case TutorialOrder.CREATE_GUIDE_ARROW:
					CreateGuideArrow(data.order_param);
					break;
				case TutorialOrder.DESTROY_GUIDE_ARROW:
					DestroyGuideArrow();
					break;
				case TutorialOrder.SHOW_GUIDE:
					CreateTutorialGuideObject(data);
					break;
				case TutorialOrder.CLOSE_GUIDE:
					StartCloseTutorialGuideObjectCoroutinr(data);
					break;
				case TutorialOrder.UPDATE_GUIDE:
					StartUpdateTutorialGuideObjectCoroutine(data);
					// The short wait coroutine only keeps CoroutineCheck raised for 0.1 seconds
					// after an update step.
					StartCoroutine(StartAndEndCheckOfCoroutine(WaitCoroutine()));
					break;
				case TutorialOrder.SHOW_TALK:
					CreateTutorialTalkObject(data);
					break;
				case TutorialOrder.CLOSE_TALK:
					StartCloseTutorialTalkObjectCoroutine(data);
					break;
				case TutorialOrder.UPDATE_TALK:
					UpdateTutorialTalkObject(data);
					StartCoroutine(StartAndEndCheckOfCoroutine(WaitCoroutine()));
					break;
				case TutorialOrder.MOVE_CAMERA:
					StartCameraMoveCoroutine(data);
					break;
				case TutorialOrder.MOVE_CAMERA_PLAYER:
					// Sends the camera straight back to the Republic camera on the player's camera
					// marker, with no wait for the blend to finish.
					CameraEntity_TargetTelegram entity = new CameraEntity_TargetTelegram();
					entity.Set(
						CameraEntity_Default.CameraOrder.republic_cam.ToString(),
						FieldInterface.getInstance().m_camera_marker,
						true, false);
					break;
				case TutorialOrder.OPERATION:
					StartOperation(data);
					break;
				case TutorialOrder.END:
					EndTutorial(data);
					break;
				case TutorialOrder.CALLAPI_END_TUTORIAL:
					StartCallAPIEndTutorial(data);
					break;
				case TutorialOrder.SHOW_CLEARED:
					StartShowClearedCoroutine(data);
					break;
				case TutorialOrder.WEAPON_USE:
					SetUseWeapon(data);
					break;
				case TutorialOrder.SET_AUTOMOVE_POS:
					SetAutoMovePos(data);
					break;
				case TutorialOrder.SET_HIT_POINT:
					SetHitPoint(data);
					break;
				case TutorialOrder.SHOW_TARGET_COUNT:
					ShowTargetCount(data);
					break;
				case TutorialOrder.CLOSE_TARGET_COUNT:
					CloseTargetCount();
					break;
				default:
					break;
			}
		}

		// A non-empty serial marks a step that runs immediately after this one, so a run of serial
		// rows executes in a single call; a step without one waits for Update, a prefab callback
		// or the auto-move coroutine.
		if (!String.IsNullOrEmpty(data.serial) || isSkip)
		{
			UpdateTutorial();
		}
	}
	#region パラメータ
	/// <summary>
	/// Applies one SET_PARAM row: each key picks units, bases or a setting, and for unit and base
	/// keys the value is parsed as a TutorialCharacterParam and applied by ChangeParam.
	/// </summary>
	private void SetParam(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		// Filled by a general key that finds neither a general nor a fifth base, then read by a
		// buildTime entry in the same row.
		BuildPoint genepoint = null;

		// Each entry builds its own target list, so two keys in the same row can apply different
		// parameters to different units.
		foreach (KeyValuePair<string, string> inObject in dic)
		{
			List<BaseCommon> basecommons = new List<BaseCommon>();
			List<CharacterCore> chrList = new List<CharacterCore>();

			TutorialOrderParam orderParam = (TutorialOrderParam)Enum.Parse(
				typeof(TutorialOrderParam),
				inObject.Key);

			switch (orderParam)
			{
				// Collects the non-null bases returned for UnitTeam.None, and they all receive the
				// same parameter.
				case TutorialOrderParam.allBase:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.None);

						foreach (BaseCommon bs in basecommons)
						{
							if (bs == null)
							{ continue; }

							chrList.Add(bs);
						}
					}
					break;
				// Base keys index the team's base list directly, so a team with fewer bases than
				// the index makes this throw ArgumentOutOfRangeException.
				case TutorialOrderParam.ebm:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Empire);

						chrList.Add(basecommons[0]);
					}
					break;
				case TutorialOrderParam.eb1:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Empire);

						chrList.Add(basecommons[1]);
					}
					break;
				case TutorialOrderParam.eb2:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Empire);

						chrList.Add(basecommons[2]);
					}
					break;
				case TutorialOrderParam.eb3:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Empire);

						chrList.Add(basecommons[3]);
					}
					break;
				case TutorialOrderParam.pbm:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Republic);

						chrList.Add(basecommons[0]);
					}
					break;
				case TutorialOrderParam.pb1:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Republic);

						chrList.Add(basecommons[1]);
					}
					break;
				case TutorialOrderParam.pb2:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Republic);

						chrList.Add(basecommons[2]);
					}
					break;
				case TutorialOrderParam.pb3:
					{
						//拠点
						basecommons = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Republic);

						chrList.Add(basecommons[3]);
					}
					break;
				// Player keys index the team's player list the same way: p1 is index 0, and a
				// missing unit throws instead of being skipped.
				case TutorialOrderParam.p1:
					{
						//プレイヤーズイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[0]);
					}
					break;
				case TutorialOrderParam.p2:
					{
						//プレイヤーズイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[1]);
					}
					break;
				case TutorialOrderParam.p3:
					{
						//プレイヤーズイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[2]);
					}
					break;
				case TutorialOrderParam.p4:
					{
						//プレイヤーズイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[3]);
					}
					break;
				case TutorialOrderParam.e1:
					{
						//敵ゾイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[0]);
					}
					break;
				case TutorialOrderParam.e2:
					{
						//敵ゾイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[1]);
					}
					break;
				case TutorialOrderParam.e3:
					{
						//敵ゾイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[2]);
					}
					break;
				case TutorialOrderParam.e4:
					{
						//敵ゾイド
						chrList.Add(ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[3]);
					}
					break;
				// productOnce sets a flag rather than changing a unit, so it continues past the
				// ChangeParam call, which would otherwise try to parse "true" as a character
				// parameter.
				case TutorialOrderParam.productOnce:
					{
						mProductSoldierOnce = bool.Parse(inObject.Value);
						continue;
					}
				// A general is resolved in three tiers: the first general of the team in
				// GeneralList, otherwise the team's fifth base (index 4), otherwise the team's
				// first General build point, which is only accepted when the value is BUILD.
				case TutorialOrderParam.eGeneral:
					var eGeneral = GeneralList
						.Where(c => c.OwnTeam == ChrDefine.UnitTeam.Empire)
						.FirstOrDefault();

					if (eGeneral != null)
					{
						chrList.Add(eGeneral);
					}
					else
					{
						var eBases = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Empire);

						// The check uses at least five bases because index 4 comes right after the
						// master base and the three numbered bases used by the base keys.
						if (eBases.Count() >= 5)
						{
							chrList.Add(eBases[4]);
						}
						else
						{
							// No general and no fifth base exist yet, so the build point is
							// remembered for a later buildTime entry in this row.
							genepoint = SystemBase<BuildPointController>.Instance
															.GetBuildPointList(ChrDefine.UnitTeam.Empire)
															.Where(c => c.BuildType == BaseController.eBuildType.General)
															.FirstOrDefault();

							TutorialCharacterParam order = (TutorialCharacterParam)Enum.Parse(
								typeof(TutorialCharacterParam),
								inObject.Value);
							// Any value other than BUILD needs an existing general, so the whole
							// row is abandoned here and later entries in it are not applied.
							if (order != TutorialCharacterParam.BUILD)
							{
								Debug.LogError("General telmerio is not found.");
								return;
							}
						}
					}
					break;
				case TutorialOrderParam.pGeneral:
					var pGeneral = GeneralList
						.Where(c => c.OwnTeam == ChrDefine.UnitTeam.Republic)
						.FirstOrDefault();

					if (pGeneral != null)
					{
						chrList.Add(pGeneral);
					}
					else
					{
						var pBases = SystemBase<BaseController>.Instance.GetBaseList(ChrDefine.UnitTeam.Republic);

						if (pBases.Count() >= 5)
						{
							chrList.Add(pBases[4]);
						}
						else
						{
							genepoint = SystemBase<BuildPointController>.Instance
															.GetBuildPointList(ChrDefine.UnitTeam.Republic)
															.Where(c => c.BuildType == BaseController.eBuildType.General)
															.FirstOrDefault();

							TutorialCharacterParam order = (TutorialCharacterParam)Enum.Parse(
								typeof(TutorialCharacterParam),
								inObject.Value);
							if (order != TutorialCharacterParam.BUILD)
							{
								Debug.LogError("General telmerio is not found.");
								return;
							}
						}
					}
					break;
				// Starts building at the build point found by an earlier general key in this same
				// row; with no such point it only logs.
				case TutorialOrderParam.buildTime:
					if (genepoint == null)
					{
						Debug.LogError("General build point is not found");
						break;
					}

					// The lane is set to 2 before the build starts; "default" uses a 12-second
					// build time, and any other value is parsed as seconds, so "5.5" builds in 5.5
					// seconds.
					genepoint.LaneID = 2;

					if (inObject.Value == "default")
					{
						genepoint.ExecuteBuild(0, -999, true, 12.0f);
					}
					else
					{
						float time = float.Parse(inObject.Value);
						genepoint.ExecuteBuild(0, -999, true, time);
					}
					break;
				// false cancels any return in progress before hiding the return-to-master UI; true
				// only shows it again.
				case TutorialOrderParam.returnMaster:
					{
						var returnViewUI = BattleUIManager.Instance.GetOnlyUI<UIViewByReturnMaster>();
						bool isCheck = bool.Parse(inObject.Value);

						if (!isCheck)
						{
							returnViewUI.ReturnCancel();
							returnViewUI.SetActive(false);
						}
						else
						{
							returnViewUI.SetActive(true);
						}
					}
					break;
				// Enables or disables the repair-kit button from a boolean value.
				case TutorialOrderParam.useRepairKit:
					{
						var itemUI = BattleUIManager.Instance.GetOnlyUI<UIViewByRepairItem>();
						itemUI.CanUse = bool.Parse(inObject.Value);
					}
					break;
			}

			// Only unit and base keys fill chrList, so settings keys such as buildTime or
			// returnMaster never reach ChangeParam.
			if (chrList.Any())
			{
				ChangeParam(chrList, (TutorialCharacterParam)(Enum.Parse(
					typeof(TutorialCharacterParam),
					inObject.Value)));
			}
		}
	}

	/// <summary>
	/// Applies one parameter to every target. Most cases set or clear a CharacterCore flag; the
	/// rest deal damage, attach AI components, refill full burst, move units or change production
	/// timing.
	/// </summary>
	private void ChangeParam(List<CharacterCore> _targets, TutorialCharacterParam _param)
	{
		foreach (CharacterCore chr in _targets)
		{
			switch (_param)
			{
				case TutorialCharacterParam.INVINCIBLE:
					//無敵
					chr.SetChrFlag(CharacterCore.ChrFlag.INVINCIBLE);
					break;
				case TutorialCharacterParam.RELEASE:
					//解除
					chr.ClrChrFlag(CharacterCore.ChrFlag.INVINCIBLE);
					break;
				case TutorialCharacterParam.START_PRODUCT:
					//生産再開
					chr.ClrChrFlag(CharacterCore.ChrFlag.DISABLEPRODUCTION);
					break;
				case TutorialCharacterParam.STOP_PRODUCT:
					//生産停止
					chr.SetChrFlag(CharacterCore.ChrFlag.DISABLEPRODUCTION);
					break;
				// int.MaxValue damage is enough to destroy any target, whatever its hit points.
				case TutorialCharacterParam.DESTRUCT:
					//破壊
					chr.OnDamage(int.MaxValue, 0, false, false);
					break;
				case TutorialCharacterParam.ADD_AI_SEARCH:
					//進軍AIアタッチ
					chr.gameObject.AddComponent<CharacterAISearchTarget>();
					break;
				case TutorialCharacterParam.ADD_AI_ATTACK:
					//攻撃AIアタッチ
					chr.gameObject.AddComponent<CharacterAIAttack>();
					break;
				case TutorialCharacterParam.NOT_FULLBURST:
					//フルバーストに相当する処理不可にする
					chr.SetChrFlag(CharacterCore.ChrFlag.STARTLOCKON);
					break;
				// Refills full burst to BattleDefine.FB_MAX_VALUE and records the tutorial
				// full-burst name exposed by TutorialFullBurst.
				case TutorialCharacterParam.CAN_FULLBURST:
					//フルバーストに相当する処理可能に
					chr.OnRecoveryFB(BattleDefine.FB_MAX_VALUE, false);
					mTutorialFullBurst = "FB_Pilot01_Tutorial";
					break;
				// The target is cast to PlayerCore, so AUTO_MOVE on a base throws
				// InvalidCastException; the coroutine walks to TutorialGoalPosition and advances
				// the script itself on arrival.
				case TutorialCharacterParam.AUTO_MOVE:
					StartAutoMoveCoroutine((PlayerCore)chr);
					break;
				// Teleports the target to TutorialGoalPosition, so a SET_AUTOMOVE_POS or MOVE
				// operation must have set the position first.
				case TutorialCharacterParam.SKIP_MOVE:
					chr.transform.position = TutorialGoalPosition;
					break;
				case TutorialCharacterParam.NOT_MOVE:
					chr.SetRecoilTime(0);
					if (VirtualPadController.Instance != null)
					{
						VirtualPadController.Instance.IsEnable = false;
					}
					break;
				case TutorialCharacterParam.CAN_MOVE:
					chr.ClrChrFlag(CharacterCore.ChrFlag.STOPDRIVE);
					if (VirtualPadController.Instance != null)
					{
						VirtualPadController.Instance.IsEnable = false;
					}
					break;
				// Reaching ChangeParam with BUILD means a general or fifth base was already found,
				// so there is nothing to build and it only logs.
				case TutorialCharacterParam.BUILD:
					Debug.LogError("General telmerio is already built.");
					break;
				// Puts the production timer just past its interval; with a ProductInterval of 10
				// the timer becomes 10.1. The as cast yields null for a non-base target, which
				// then throws NullReferenceException.
				case TutorialCharacterParam.BUILD_FINISH:
					(chr as BaseCommon).ProductTime = (chr as BaseCommon).ProductInterval + 0.1f;
					break;
				case TutorialCharacterParam.NOT_BUILD:
					chr.SetChrFlag(CharacterCore.ChrFlag.WAITCHANGESTATE);
					break;
				case TutorialCharacterParam.CAN_BUILD:
					chr.ClrChrFlag(CharacterCore.ChrFlag.WAITCHANGESTATE);
					break;

			}
		}

	}
	#endregion
	/// <summary>
	/// Guide arrow effects in creation order; DestroyGuideArrow always stops the oldest one first.
	/// </summary>
	private List<ParticleController> mGuideEffectList = new List<ParticleController>();
	#region 誘導矢印
	/// <summary>
	/// Parses order_param itself instead of using DataDecode. Vector values are written with '#'
	/// between components because ',' already separates the entries.
	/// </summary>
	private void CreateGuideArrow(string _data)
	{
		Vector3 pos = new Vector3();
		Vector3 scale = new Vector3();
		bool showIcon = true;

		string[] dic = _data.Split(new char[] { ',' });

		foreach (string data in dic)
		{
			string[] inObject = data.Split(new char[] { ':' });

			if (!inObject.Any()) { continue; }

			TutorialOrderParam orderParam = (TutorialOrderParam)Enum.Parse(typeof(TutorialOrderParam), inObject[0]);

			switch (orderParam)
			{
				case TutorialOrderParam.position:
					// For "position:1#0#2" the text "1#0#2" becomes "1,0,2" before
					// MyRefretion.convertVector3 reads it.
					pos = MyRefretion.convertVector3(inObject[1].Replace('#', ','));
					break;
				case TutorialOrderParam.scale:
					scale = MyRefretion.convertVector3(inObject[1].Replace('#', ','));
					break;
				case TutorialOrderParam.showMiniMapIcon:
					showIcon = bool.Parse(inObject[1]);
					break;

			}
		}

		// The effect is spawned at the parsed position on the field with unit scale, and the
		// parsed scale is then applied through OffsetScale.
		ParticleController p = ParticleManager.View(FieldInterface.getInstance().gameObject, "EHC_Tutorial_Guide", pos, UnityEngine.Vector3.one);
		p.INAnimeName = null;
		p.OUTAnimeName = "OUT";
		p.UseAnimator = true;
		p.SetLayerRecursively("Layer3D");
		p.OffsetScale = scale;

		mGuideEffectList.Add(p);

		// With showMiniMapIcon:false only the 3D arrow appears; otherwise the same position is
		// also marked on the minimap.
		if (!showIcon)
		{
			return;
		}

		var miniMapIcon = BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>();

		if (miniMapIcon != null)
		{
			miniMapIcon.ShowTutorialGuide(pos);
		}
	}

	/// <summary>
	/// Stops and forgets the oldest arrow and hides the minimap guide marker; with no arrows it
	/// does nothing.
	/// </summary>
	public void DestroyGuideArrow()
	{
		if (!mGuideEffectList.Any()) { return; }

		ParticleController p = mGuideEffectList[0];
		p.Stop();
		mGuideEffectList.RemoveAt(0);

		var miniMapIcon = BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>();

		if (miniMapIcon != null)
		{
			miniMapIcon.HideTutorialGuide();
		}
	}
	#endregion

	#region ガイド
	/// <summary>
	/// Wraps a coroutine so CoroutineCheck is positive while it runs, which lets other code tell
	/// whether tutorial UI work is still pending.
	/// </summary>
	private IEnumerator StartAndEndCheckOfCoroutine(IEnumerator coroutine)
	{
		++CoroutineCheck;
		yield return StartCoroutine(coroutine);
		--CoroutineCheck;
	}

	/// <summary>
	/// Holds the wrapper open for 0.1 seconds after update steps.
	/// </summary>
	private IEnumerator WaitCoroutine()
	{
		yield return new WaitForSeconds(0.1f);
	}

	//チュートリアルオブジェクト生成
	private void CreateTutorialGuideObject(TutorialSetting _data)
	{
		// The load runs as a wrapped coroutine so CoroutineCheck covers the asset-bundle wait.
		StartCoroutine(StartAndEndCheckOfCoroutine(LoadTutorialGuideObject(_data)));
	}

	/// <summary>
	/// Pauses the battle, loads the guide prefab from the "UI_Tutorial" bundle and fills in its
	/// callback, texts, image and fade. It leaves IsPause set; a later OPERATION or camera step
	/// clears it.
	/// </summary>
	private IEnumerator LoadTutorialGuideObject(TutorialSetting _data)
	{
		BattleSystemManager.IsPause = true;

		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string parameter = GetTutorialOrderParamString(TutorialOrderParam.resource);

		if (dic.ContainsKey(parameter))
		{
			string key = dic[parameter];

			// If the resource is already open, this step changes nothing; UPDATE_GUIDE is the path
			// for changing an open guide.
			if (!mTutorialGuideObjects.ContainsKey(key))
			{
				//実体生成
				FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();
				StartCoroutine(factory.loadAsync(
					"UI_Tutorial",
					key,
					true,
					true));

				// The factory loads asynchronously in its own coroutine; this loop polls it once a
				// frame until it reports loaded.
				while (!factory.isLoaded)
				{
					yield return 0;
				}

				if (factory.LoadAsyncResult == null)
				{
					Debug.LogError(StringExtension.Replacement(
						"Not Find Tutorial Resouce. Name:{0}",
						key));
				}
				else
				{
					mTutorialGuideObjects.Add(key, factory.LoadAsyncResult);

					Animator animator = factory.LoadAsyncResult.GetComponent<Animator>();

					if (animator != null)
					{
						mTutorialGuideAnimators.Add(key, animator);
						// The state is read before the IN trigger, so it records the animator's
						// resting state that the close coroutine waits to see again.
						mTutorialGuideAnimatorStates.Add(key, mTutorialGuideAnimators[key].GetCurrentAnimatorStateInfo(0));
						mTutorialGuideAnimators[key].SetTrigger("IN");

						// One frame lets the animator take up the IN trigger before the object is
						// positioned and filled in.
						yield return 0;
					}
				}

				// Parented to this manager at unit scale and the world origin; SetupAspect then
				// fits it to the screen aspect a frame later.
				mTutorialGuideObjects[key].transform.parent = this.transform;
				mTutorialGuideObjects[key].transform.SetLocalScale(Vector3.one);
				mTutorialGuideObjects[key].transform.SetPosition(Vector3.zero);

				StartCoroutine(SetupAspect(mTutorialGuideObjects[key]));

				parameter = GetTutorialOrderParamString(TutorialOrderParam.function);

				if (dic.ContainsKey(parameter))
				{
					string message = dic[parameter];

					// The "function" value names a method that SendMessage invokes on this
					// GameObject's components when the TutorialObject fires its action; this is
					// how a tap on the guide moves the script on.
					Action callback = new Action(() =>
													{
														this.SendMessage(message);
													});

					GameObject targetobj = mTutorialGuideObjects[key];

					string target = GetTutorialOrderParamString(TutorialOrderParam.functionTarget);

					// functionTarget names a direct child path under the prefab root; if it is not
					// found, the callback goes on the root instead.
					if (dic.ContainsKey(target))
					{
						Transform child = mTutorialGuideObjects[key].transform.Find(dic[target]);

						if (child != null)
						{
							targetobj = child.gameObject;
						}
					}

					targetobj.AddComponent<TutorialObject>().SetAction(callback);
				}

				if (!String.IsNullOrEmpty(_data.message))
				{
					GameObject labelobj = mTutorialGuideObjects[key].FindDeepest("Label_explanation");

					if (labelobj != null)
					{
						UILabel label = labelobj.GetComponent<UILabel>();

						if (label != null)
						{
							label.text = _data.message;
						}
					}
				}

				// The setWindowTitle value is written into the deepest object named Label_title.
				string setWindowTitle = GetTutorialOrderParamString(TutorialOrderParam.setWindowTitle);

				if (dic.ContainsKey(setWindowTitle))
				{
					setWindowTitle = dic[setWindowTitle];
					GameObject labelobj = mTutorialGuideObjects[key].FindDeepest("Label_title");

					if (labelobj != null)
					{
						UILabel label = labelobj.GetComponent<UILabel>();

						if (label != null)
						{
							label.text = setWindowTitle;
						}
					}
				}

				//images=◯◯◯◯◯#△△△△△のフォーマット
				//◯◯◯◯◯を見つけて#で区切いた後ろを使用

				string images = GetTutorialOrderParamString(TutorialOrderParam.images);

				// The "images" value has the form "A#B": A names a sprite inside the atlas prefab,
				// whose atlas is reused, and B is the sprite name to show.
				if (dic.ContainsKey(images))
				{
					//使用アトラスがなければ、取得して生成する
					if (mAtlasObject == null)
					{
						// The atlas prefab is loaded once, parented here on the NGUI layer and
						// hidden, because it is only a source for atlas references.
						factory = new FactoryPrefabFromAssetBundle();
						StartCoroutine(factory.loadAsync(
							"UI_Tutorial",
							"UI_layout_training_atlas",
							true,
							true));

						while (!factory.isLoaded)
						{
							yield return 0;
						}

						if (factory.LoadAsyncResult == null)
						{
							Debug.LogError(StringExtension.Replacement(
								"Not Find Tutorial Resouce. Name:{0}",
								"UI_layout_training_atlas"));
						}
						else
						{
							mAtlasObject = factory.LoadAsyncResult;
							mAtlasObject.SetParent(this, false);
							mAtlasObject.SetLayerRecursively(Define._layer_UINGUI);
							mAtlasObject.SetActive(false);
						}
					}


					images = dic[images];
					string[] imageinfo = images.Split('#');
					UIAtlas atlas = null;
					// Atlases are cached by the lookup sprite name, so each lookup searches the
					// atlas prefab only once.
					if (!mAtlasCache.ContainsKey(imageinfo[0]))
					{
						UISprite sprite = mAtlasObject.FindComponent<UISprite>(imageinfo[0]);

						if ((sprite) && (sprite.atlas != null))
						{
							mAtlasCache.Add(imageinfo[0], sprite.atlas);
						}
						else
						{
							Debug.LogError("Not Find Atlas. Name:{0}", imageinfo[0]);
						}
					}

					atlas = mAtlasCache[imageinfo[0]];

					if (atlas != null)
					{
						string findObj;
						string notUseObj;

						// Sprite names ending in "_r" go into the "image_rotate" slot, and others
						// into "image"; the unused slot is cleared so only one picture shows. For
						// "A#B_r", sprite B_r lands in image_rotate.
						if (imageinfo[1].EndsWith("_r"))
						{
							findObj = "image_rotate";
							notUseObj = "image";
						}
						else
						{
							findObj = "image";
							notUseObj = "image_rotate";
						}

						GameObject imageobj = mTutorialGuideObjects[key].FindDeepest(findObj);

						if (imageobj != null)
						{
							UISprite sprite = imageobj.GetComponent<UISprite>();

							if (sprite != null)
							{
								sprite.atlas = atlas;
								sprite.spriteName = imageinfo[1];
							}
						}

						imageobj = mTutorialGuideObjects[key].FindDeepest(notUseObj);

						if (imageobj != null)
						{
							UISprite sprite = imageobj.GetComponent<UISprite>();

							if (sprite != null)
							{
								sprite.atlas = null;
								sprite.spriteName = String.Empty;
							}
						}
					}
				}

				string fade = GetTutorialOrderParamString(TutorialOrderParam.fade);

				// fade:true or fade:false switches the child named "fade" on or off.
				if (dic.ContainsKey(fade))
				{
					GameObject obj = mTutorialGuideObjects[key].FindDeepest("fade");
					obj.SetActive(bool.Parse(dic[fade]));
				}

				// The first UIAnchor in the prefab is switched on so it positions the guide
				// against the screen.
				UIAnchor anchor = mTutorialGuideObjects[key].GetComponentInChildren<UIAnchor>();

				if (anchor != null)
				{
					anchor.enabled = true;
				}
			}
		}
	}

	//チュートリアルオブジェクト切り替え
	private void StartCloseTutorialGuideObjectCoroutinr(TutorialSetting _data)
	{
		// Runs the close as a wrapped coroutine so CoroutineCheck covers the OUT animation.
		StartCoroutine(StartAndEndCheckOfCoroutine(CloseTutorialGuideObjectCoroutine(_data)));
	}

	/// <summary>
	/// Plays OUT on an open guide and waits until its animator is back in the state recorded at
	/// load, then sends the optional function, destroys the object and removes its three dictionary
	/// entries. A resource that is not open is ignored.
	/// </summary>
	private IEnumerator CloseTutorialGuideObjectCoroutine(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		//チュートリアルオブジェクト終了(アニメーション再生まで)
		string parameter = GetTutorialOrderParamString(TutorialOrderParam.resource);

		if (dic.ContainsKey(parameter))
		{
			string key = dic[parameter];

			if (mTutorialGuideObjects.ContainsKey(key))
			{
				// This depends on the prefab's controller returning to its starting state after
				// OUT; if it never does, the loop waits forever.
				mTutorialGuideAnimators[key].SetTrigger("OUT");

				WaitForEndOfFrame wait = new WaitForEndOfFrame();
				while (true)
				{
					AnimatorStateInfo stateinfo = mTutorialGuideAnimators[key].GetCurrentAnimatorStateInfo(0);

					// States are compared by full path hash, which is the same for the same state
					// each time it is entered.
					if (stateinfo.fullPathHash == mTutorialGuideAnimatorStates[key].fullPathHash)
					{
						string function = GetTutorialOrderParamString(TutorialOrderParam.function);

						if (dic.ContainsKey(function))
						{
							this.SendMessage(dic[function]);
						}

						// The function message is sent before the object is destroyed, so a
						// handler can still find it in the dictionaries during that call.
						Destroy(mTutorialGuideObjects[key]);

						mTutorialGuideObjects.Remove(key);
						mTutorialGuideAnimators.Remove(key);
						mTutorialGuideAnimatorStates.Remove(key);

						break;
					}
					else
					{
						yield return wait;
					}
				}
			}
		}
	}

	//チュートリアルオブジェクト切り替え
	private void StartUpdateTutorialGuideObjectCoroutine(TutorialSetting _data)
	{
		StartCoroutine(StartAndEndCheckOfCoroutine(UpdateTutorialGuideObjectCoroutine(_data)));
	}

	/// <summary>
	/// Reapplies the callback, message, image and fade parameters to a guide that is already open,
	/// without reloading it or replaying IN; a resource that is not open is ignored.
	/// </summary>
	private IEnumerator UpdateTutorialGuideObjectCoroutine(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string parameter = GetTutorialOrderParamString(TutorialOrderParam.resource);

		if (dic.ContainsKey(parameter))
		{
			parameter = dic[parameter];

			if (mTutorialGuideObjects.ContainsKey(parameter))
			{
				string function = GetTutorialOrderParamString(TutorialOrderParam.function);

				if (dic.ContainsKey(function))
				{
					string message = dic[function];

					Action callback = new Action(() =>
													{
														this.SendMessage(message);
													});

					GameObject targetobj = mTutorialGuideObjects[parameter];

					string target = GetTutorialOrderParamString(TutorialOrderParam.functionTarget);

					if (dic.ContainsKey(target))
					{
						Transform child = mTutorialGuideObjects[parameter].transform.Find(dic[target]);

						if (child != null)
						{
							targetobj = child.gameObject;
						}
					}

					targetobj.AddComponent<TutorialObject>().SetAction(callback);
				}

				if (!String.IsNullOrEmpty(_data.message))
				{
					GameObject labelobj = mTutorialGuideObjects[parameter].FindDeepest("Label_explanation");

					if (labelobj != null)
					{
						UILabel label = labelobj.GetComponent<UILabel>();

						if (label != null)
						{
							label.text = _data.message;
						}
					}
				}

				//images=◯◯◯◯◯#△△△△△のフォーマット
				//◯◯◯◯◯を見つけて#で区切いた後ろを使用

				string images = GetTutorialOrderParamString(TutorialOrderParam.images);

				if (dic.ContainsKey(images))
				{
					//使用アトラスがなければ、取得して生成する
					if (mAtlasObject == null)
					{
						FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();
						StartCoroutine(factory.loadAsync(
							"UI_Tutorial",
							"UI_layout_training_atlas",
							true,
							true));

						while (!factory.isLoaded)
						{
							yield return 0;
						}

						if (factory.LoadAsyncResult == null)
						{
							Debug.LogError(StringExtension.Replacement(
								"Not Find Tutorial Resouce. Name:{0}",
								"UI_layout_training_atlas"));
						}
						else
						{
							mAtlasObject = factory.LoadAsyncResult;
							mAtlasObject.SetParent( this, false);
						}
					}

					images = dic[images];
					string[] imageinfo = images.Split('#');
					UIAtlas atlas = null;
					if (!mAtlasCache.ContainsKey(imageinfo[0]))
					{
						UISprite sprite = mAtlasObject.FindComponent<UISprite>(imageinfo[0]);

						if ((sprite) && (sprite.atlas != null))
						{
							mAtlasCache.Add(imageinfo[0], sprite.atlas);
						}
						else
						{
							Debug.LogError("Not Find Atlas. Name:{0}", imageinfo[0]);
						}
					}

					atlas = mAtlasCache[imageinfo[0]];

					if (atlas != null)
					{
						string findObj;
						string notUseObj;

						if (imageinfo[1].EndsWith("_r"))
						{
							findObj = "image_rotate";
							notUseObj = "image";
						}
						else
						{
							findObj = "image";
							notUseObj = "image_rotate";
						}

						GameObject imageobj = mTutorialGuideObjects[parameter].FindDeepest(findObj);

						if (imageobj != null)
						{
							UISprite sprite = imageobj.GetComponent<UISprite>();

							if (sprite != null)
							{
								sprite.atlas = atlas;
								sprite.spriteName = imageinfo[1];
							}
						}

						imageobj = mTutorialGuideObjects[parameter].FindDeepest(notUseObj);

						if (imageobj != null)
						{
							UISprite sprite = imageobj.GetComponent<UISprite>();

							if (sprite != null)
							{
								sprite.atlas = null;
								sprite.spriteName = String.Empty;
							}
						}
					}
				}

				string fade = GetTutorialOrderParamString(TutorialOrderParam.fade);

				if (dic.ContainsKey(fade))
				{
					GameObject obj = mTutorialGuideObjects[parameter].FindDeepest("fade");
					obj.SetActive(bool.Parse(dic[fade]));
				}
			}
		}
	}

	//チュートリアルオブジェクト生成
	private void CreateTutorialTalkObject(TutorialSetting _data)
	{
		StartCoroutine(
			StartAndEndCheckOfCoroutine(
				LoadTutorialTalkObject(_data)));
	}

	/// <summary>
	/// Waits out any warning UI, pauses the battle, then loads a talk prefab for the given position
	/// and sets its callback, anchor, message and pilot icon.
	/// </summary>
	private IEnumerator LoadTutorialTalkObject(TutorialSetting _data)
	{
		var wraningUI = BattleUIManager.Instance.GetOnlyUI<UIViewByWarning>();

		// Talk is not shown over the warning UI; this loop polls every frame until the warning
		// closes.
		while(wraningUI.ActiveUI)
		{
			// If the warning is still up while the game is unpaused and the battle main phase is
			// not running, the talk is dropped and this step shows nothing.
			if (!BattleSystemManager.IsPause&&!BattleProcessController.IsBattleMain)
			{
				yield break;
			}

			yield return 0;
		}

		BattleSystemManager.IsPause = true;

		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string parameter = GetTutorialOrderParamString(TutorialOrderParam.resource);

		if (dic.ContainsKey(parameter))
		{
			string position = GetTutorialOrderParamString(TutorialOrderParam.position);

			// Loading needs both resource and position; when a talk is already open at that
			// position, this step leaves it unchanged.
			if (!dic.ContainsKey(position) || !mTutorialTalkObjects.ContainsKey(dic[position]))
			{
				if (dic.ContainsKey(position))
				{
					position = dic[position];

					//実体生成
					FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();
					StartCoroutine(factory.loadAsync(
						"UI_Tutorial",
						dic[GetTutorialOrderParamString(TutorialOrderParam.resource)],
						true,
						true));


					while (!factory.isLoaded)
					{
						yield return 0;
					}

					if (factory.LoadAsyncResult == null)
					{
						Debug.LogError(StringExtension.Replacement(
							"Not Find Tutorial Resouce. Name:{0}",
							dic[GetTutorialOrderParamString(TutorialOrderParam.resource)]));
					}
					else
					{
						mTutorialTalkObjects.Add(position, factory.LoadAsyncResult);

						Animator animator = factory.LoadAsyncResult.GetComponent<Animator>();

						if (animator != null)
						{
							mTutorialTalkAnimators.Add(position, animator);
							mTutorialTalkAnimatorStates.Add(position, mTutorialTalkAnimators[position].GetCurrentAnimatorStateInfo(0));
							// Only the "TOP" position also sets an animator bool of that name
							// before IN.
							if (position == "TOP")
							{
								mTutorialTalkAnimators[position].SetBool(position, true);
							}
							mTutorialTalkAnimators[position].SetTrigger("IN");
							yield return 0;
						}
					}

					mTutorialTalkObjects[position].transform.parent = this.transform;
					mTutorialTalkObjects[position].transform.SetLocalScale(Vector3.one);
					mTutorialTalkObjects[position].transform.SetPosition(Vector3.zero);

					parameter = GetTutorialOrderParamString(TutorialOrderParam.function);

					if (dic.ContainsKey(parameter))
					{
						string message = dic[parameter];

						Action callback = new Action(() => { this.SendMessage(message); });

						GameObject targetobj = mTutorialTalkObjects[position];

						string target = GetTutorialOrderParamString(TutorialOrderParam.functionTarget);

						if (dic.ContainsKey(target))
						{
							Transform child = mTutorialTalkObjects[position].transform.Find(dic[target]);

							if (child != null)
							{
								targetobj = child.gameObject;
							}
						}

						targetobj.AddComponent<TutorialObject>().SetAction(callback);
					}

					// The text anchor is found by name, "Anchor_" followed by the position, so a
					// "TOP" talk needs a child named Anchor_TOP.
					GameObject obj = mTutorialTalkObjects[position].FindDeepest(string.Format("Anchor_{0}", position), 10, true);

					if (obj != null)
					{
						UIAnchor anchor = obj.GetComponent<UIAnchor>();

						if (anchor != null)
						{
							anchor.enabled = true;
						}

						if (!String.IsNullOrEmpty(_data.message))
						{
							UILabel label = obj.GetComponentInChildren<UILabel>();

							if (label != null)
							{
								label.text = _data.message;
							}
						}
					}

					// The pilot ID is handed to UtilityUI.SetMstPilotIcon to fill the "icon"
					// sprite under the anchor.
					parameter = GetTutorialOrderParamString(TutorialOrderParam.pilotMstID);

					if (dic.ContainsKey(parameter))
					{
						obj = obj.FindDeepest("icon");

						if (obj != null)
						{
							UISprite sprite = obj.GetComponent<UISprite>();

							if (sprite != null)
							{
								UtilityUI.SetMstPilotIcon(sprite, dic[parameter], 4);
							}
						}
					}
				}
			}
		}
	}


	//チュートリアルオブジェクト切り替え
	private void StartCloseTutorialTalkObjectCoroutine(TutorialSetting _data)
	{
		// Runs the close as a wrapped coroutine so CoroutineCheck covers the OUT animation.
		StartCoroutine(
			StartAndEndCheckOfCoroutine(
				CloseTutorialTalkObjectCoroutine(_data)));
	}

	/// <summary>
	/// Closes the talk at a position in the same way guides close: OUT, wait for the recorded
	/// resting state, then function, destroy and remove from all three talk dictionaries.
	/// </summary>
	private IEnumerator CloseTutorialTalkObjectCoroutine(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string parameter = GetTutorialOrderParamString(TutorialOrderParam.position);

		if (dic.ContainsKey(parameter))
		{
			//チュートリアルオブジェクト終了(アニメーション再生まで)
			parameter = dic[parameter];

			if (mTutorialTalkObjects.ContainsKey(parameter))
			{
				mTutorialTalkAnimators[parameter].SetTrigger("OUT");

				WaitForEndOfFrame wait = new WaitForEndOfFrame();
				while (true)
				{
					AnimatorStateInfo stateinfo = mTutorialTalkAnimators[parameter].GetCurrentAnimatorStateInfo(0);

					if (stateinfo.fullPathHash == mTutorialTalkAnimatorStates[parameter].fullPathHash)
					{
						string function = GetTutorialOrderParamString(TutorialOrderParam.function);

						if (dic.ContainsKey(function))
						{
							this.SendMessage(dic[function]);
						}

						Destroy(mTutorialTalkObjects[parameter]);

						mTutorialTalkObjects.Remove(parameter);
						mTutorialTalkAnimators.Remove(parameter);
						mTutorialTalkAnimatorStates.Remove(parameter);

						break;
					}
					else
					{
						yield return wait;
					}
				}
			}
		}
	}

	//チュートリアル会話切り替え
	private void UpdateTutorialTalkObject(TutorialSetting _data)
	{
		// Refreshes an open talk in place without replaying its animation; a position with no open
		// talk is ignored.
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string serial = GetTutorialOrderParamString(TutorialOrderParam.position);

		if (dic.ContainsKey(serial))
		{
			serial = dic[serial];

			if (mTutorialTalkObjects.ContainsKey(serial))
			{
				string function = GetTutorialOrderParamString(TutorialOrderParam.function);

				if (dic.ContainsKey(function))
				{
					string message = dic[function];

					Action callback = new Action(() => { this.SendMessage(message); });

					GameObject targetobj = mTutorialTalkObjects[serial];

					string target = GetTutorialOrderParamString(TutorialOrderParam.functionTarget);

					if (dic.ContainsKey(target))
					{
						Transform child = mTutorialTalkObjects[serial].transform.Find(dic[target]);

						if (child != null)
						{
							targetobj = child.gameObject;
						}
					}

					targetobj.AddComponent<TutorialObject>().SetAction(callback);
				}

				string parameter = string.Format("Anchor_{0}", serial);
				GameObject obj = mTutorialTalkObjects[serial].FindDeepest(parameter, 10, true);

				if (!String.IsNullOrEmpty(_data.message))
				{
					UILabel label = obj.GetComponentInChildren<UILabel>();

					if (label != null)
					{
						// Only updated talk text substitutes the player's name; for "Hi [name]"
						// the label shows "Hi " followed by the owner's nickname.
						label.text = _data.message.Replace("[name]", ParameterUserProfile.OwnerProfile.nickname);
					}
				}

				serial = GetTutorialOrderParamString(TutorialOrderParam.pilotMstID);

				if (dic.ContainsKey(serial))
				{
					obj = obj.FindDeepest("icon");

					if (obj != null)
					{
						UISprite sprite = obj.GetComponent<UISprite>();

						if (sprite != null)
						{
							UtilityUI.SetMstPilotIcon(sprite, dic[serial], 4);
						}
					}
				}
			}
		}
	}

	//指定個所へカメラ移動
	private void StartCameraMoveCoroutine(TutorialSetting _data)
	{
		// Runs the camera move as a wrapped coroutine so CoroutineCheck covers the camera blend.
		StartCoroutine(StartAndEndCheckOfCoroutine(CameraMoveCoroutine(_data)));
	}

	/// <summary>
	/// Pauses the battle while the camera moves to a stacked camera from the data. It then returns
	/// to the player camera unless told not to, sends the optional function and unpauses.
	/// </summary>
	private IEnumerator CameraMoveCoroutine(TutorialSetting _data)
	{
		BattleSystemManager.IsPause = true;
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string tag = GetTutorialOrderParamString(TutorialOrderParam.cameraStackIndex);

		// Without cameraStackIndex nothing moves; the step only sets IsPause and clears it again.
		if (dic.ContainsKey(tag))
		{
			// The battle panel is hidden for the move and only shown again when the camera returns
			// to the player.
			BattleObjectController.Instance.OffBattlePanel(true);
			CameraEntity_TargetTelegram entity = new CameraEntity_TargetTelegram();
			entity.Set(
				dic[tag],
				new GameObject[] { this.gameObject, FieldInterface.getInstance().m_camera_marker },
				true, false);

			// Waits for CameraController to report the move finished before switching again, since
			// the return cannot be issued mid-blend.
			while (!CameraController.IsFinish)
			{
				yield return 0;
			}

			//ブレンド中処理投げるとおかしくなるので修正
			//ステートでカメラ戻して設定し直す

			bool camerareturn = true;

			tag = GetTutorialOrderParamString(TutorialOrderParam.cameraReturnPlayer);

			if (dic.ContainsKey(tag))
			{
				camerareturn = bool.Parse(dic[tag]);
			}

			// cameraReturnPlayer:false leaves the camera on the stacked view and the battle panel
			// hidden for a later step to restore.
			if (camerareturn)
			{
				CameraEntity_TargetTelegram entity2 = new CameraEntity_TargetTelegram();
				entity2.Set(
					CameraEntity_Default.CameraOrder.republic_cam.ToString(),
					FieldInterface.getInstance().m_camera_marker,
					true, false);
				BattleObjectController.Instance.OnBattlePanel();
			}

			tag = GetTutorialOrderParamString(TutorialOrderParam.function);

			if (dic.ContainsKey(tag))
			{
				this.SendMessage(dic[tag]);
			}
		}

		BattleSystemManager.IsPause = false;
	}

	/// <summary>
	/// Greatest common divisor by repeated remainders, with the larger argument first. For (12, 18)
	/// the arguments swap to (18, 12), then the remainders run 6 and 0, so it returns 6; when b is
	/// 0 it returns a.
	/// </summary>
	private int EuclideanAlgorithm(int a, int b)
	{
		if (a < b) return EuclideanAlgorithm(b, a);
		int c = a;

		for (int d = b; d != 0; )
		{
			int e = c % d;
			c = d;
			d = e;
		}

		return c;
	}

	/// <summary>
	/// Applies per-aspect layout to a new guide's Anchor_fade from TutorialUISetting, keyed by the
	/// prefab name and the current aspect index.
	/// </summary>
	private IEnumerator SetupAspect(GameObject _target)
	{
		//１フレーム以上を確保しないと、子オブジェクトの生成が読み込まれない
		yield return 0;

		// A prefab instance named "UI_Guide(Clone)" with aspect index 2 becomes the key
		// "UI_Guide_2" after the clone suffix is removed.
		string index = _target.name + StringExtension.Replacement("_{0}", CameraAspect.AspectIndex);
		//不要な文字列を削除する為に加える

		index = index.Replace("(Clone)", string.Empty);

		TutorialUISetting data = TutorialUISettingGetter.GetTutorialUISetting(index);

		// Layout is applied only when the row has a scale; position must then also hold three
		// comma-separated floats, or float.Parse or the indexing throws.
		if (data != null && !String.IsNullOrEmpty(data.scale))
		{
			string[] sp = data.scale.Split(',');
			Vector3 scale = new Vector3(float.Parse(sp[0]), float.Parse(sp[1]), float.Parse(sp[2]));

			string[] pp = data.position.Split(',');
			float x = float.Parse(pp[0]);
			float y = float.Parse(pp[1]);
			float z = float.Parse(pp[2]);

			GameObject target = _target.FindDeepest("Anchor_fade");
			if (target != null)
			{
				target.transform.SetLocalScale(scale);
				target.transform.SetLocalPosition(x, y, z);
			}
		}
	}

	#endregion

	#region 操作系
	/// <summary>
	/// Shown while an operation runs in training mode and hidden when it clears.
	/// </summary>
	private UIViewByTutorialInterruption mInterruptionButton;

	/// <summary>
	/// Arms the clear condition that Update polls, resets the progress counter, unpauses the battle
	/// and re-enables the virtual pad; this is the step where the player gets control back.
	/// </summary>
	private void StartOperation(TutorialSetting _data)
	{
		if (!Account.IsTutorial)
		{
			mInterruptionButton.SetActive(true);
		}

		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string parameter = GetTutorialOrderParamString(TutorialOrderParam.clearCondition);

		if (dic.ContainsKey(parameter))

		{
			// A row without clearCondition keeps the previous condition, which is normally NONE
			// after the last clear.
			mClearCondition = (TutorialClearCondition)Enum.Parse(typeof(TutorialClearCondition), dic[parameter]);

			parameter = GetTutorialOrderParamString(TutorialOrderParam.clearValue);

			if (dic.ContainsKey(parameter))
			{
				// clearValue means a goal position for MOVE and a count for the counting
				// conditions; other conditions ignore it.
				switch (mClearCondition)
				{
					case TutorialClearCondition.MOVE:
						TutorialGoalPosition = MyRefretion.convertVector3(dic[parameter].Replace('#', ','));
						break;
					case TutorialClearCondition.DESTROY_SOLDIER:
					case TutorialClearCondition.DESTROY_TELMERIO:
					case TutorialClearCondition.DESTROY_GENERAL:
					case TutorialClearCondition.DESTROY_BASE:
					case TutorialClearCondition.BUILD_GENERAL_BASE_TAP:
					case TutorialClearCondition.BUILD_GENERAL_BASE:
					case TutorialClearCondition.BUILD_GENERAL:
						TutorialGoalValue = int.Parse(dic[parameter]);
						break;
				}
			}

			parameter = GetTutorialOrderParamString(TutorialOrderParam.target);
			if (dic.ContainsKey(parameter))
			{
				switch (mClearCondition)
				{
					case TutorialClearCondition.HIT_POINT_MAX:

						parameter = GetTutorialOrderParamString(TutorialOrderParam.target);

						if (dic.ContainsKey(parameter))
						{
							// For HIT_POINT_MAX, "target:p1#e2" registers two units, and the goal
							// becomes 2.
							var targetdata = dic[parameter].Split(new char[] { '#' });

							SetClearTargets(targetdata);

							TutorialGoalValue = targetdata.Count();

						}
						break;
				}
			}
		}

		// The counter restarts for every operation, so progress from an earlier one never counts
		// toward this goal.
		TutorialBreakCount = 0;

		// An open target counter shows the new goal with the progress reset to 0.
		if (mIsShowTargetCount)
		{
			mTargetCountUI.TargetValue = TutorialGoalValue;
			mTargetCountUI.CurrentValue = TutorialBreakCount;
		}

		//ポーズ解除
		BattleSystemManager.IsPause = false;

		if (VirtualPadController.Instance != null)
		{
			VirtualPadController.Instance.IsEnable = true;
		}
	}

	/// <summary>
	/// Turns order_param "k1:v1,k2:v2" into dictionary entries. Empty input leaves the dictionary
	/// empty.
	/// </summary>
	private void DataDecode(TutorialSetting _data, ref Dictionary<string, string> _dic)
	{
		//データがない場合は、とりあえず抜けておく
		if (string.IsNullOrEmpty(_data.order_param))
		{
			return;
		}

		string[] param = _data.order_param.Split(new char[] { ',' });

		if (param.Length <= 0)
		{
			return;
		}

		foreach (string orderparam in param)
		{
			string[] index = orderparam.Split(new char[] { ':' });
			// Only the first two ':' parts are used; an entry without ':' throws
			// IndexOutOfRangeException, and a repeated key throws ArgumentException from
			// Dictionary.Add.
			_dic.Add(index[0], index[1]); //[ : ]の後ろに入る文字列を、格納
		}
	}

	/// <summary>
	/// Resolves p1 to e4 names to units for the HIT_POINT_MAX condition; other names are parsed but
	/// add nothing, and an unknown name makes Enum.Parse throw.
	/// </summary>
	private void SetClearTargets(string[] targets)
	{
		foreach (string target in targets)
		{
			TutorialOrderParam orderparam = (TutorialOrderParam)Enum.Parse(
				typeof(TutorialOrderParam),
				target);
			CharacterCore character = null;
			switch (orderparam)
			{
				case TutorialOrderParam.p1:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[0];
					break;
				case TutorialOrderParam.p2:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[1];
					break;
				case TutorialOrderParam.p3:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[2];
					break;
				case TutorialOrderParam.p4:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[3];
					break;
				case TutorialOrderParam.e1:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[0];
					break;
				case TutorialOrderParam.e2:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[1];
					break;
				case TutorialOrderParam.e3:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[2];
					break;
				case TutorialOrderParam.e4:
					character = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[3];
					break;
			}

			if (character != null)
			{
				mClearTargetList.Add(character);
			}
		}
	}

	/// <summary>
	/// Tests the armed condition once; on success it resets the counter and condition, resets the
	/// pad and hides the interruption button, so each condition fires only once.
	/// </summary>
	private bool CheckTutorial()
	{
		bool result = false;

		switch (mClearCondition)
		{
			case TutorialClearCondition.MOVE:
				{
					float ps = 0;
					// Squared distance below 5 means the player is within about 2.24 units (the
					// square root of 5) of the goal.
					ps = (ObjectPlayer.Instance.PlayableChar.transform.position -
												TutorialGoalPosition).sqrMagnitude;

					if (ps < 5.0f)
					{
						result = true;
					}
				}
				break;
			case TutorialClearCondition.DESTROY_SOLDIER:
			case TutorialClearCondition.DESTROY_TELMERIO:
			case TutorialClearCondition.DESTROY_GENERAL:
			case TutorialClearCondition.DESTROY_BASE:
			case TutorialClearCondition.BUILD_GENERAL_BASE_TAP:
			case TutorialClearCondition.BUILD_GENERAL_BASE:
			case TutorialClearCondition.BUILD_GENERAL:
				// The counting conditions clear when the counter, fed through TutorialBreakCount,
				// reaches the goal value.
				if (TutorialBreakCount >= TutorialGoalValue)
				{
					result = true;
				}
				break;
			case TutorialClearCondition.GET_GENERAL_ELEMENT:

				if (ObjectPlayer.Instance.PlayableChar.HaveGeneralElement)
				{
					result = true;
				}

				break;
			case TutorialClearCondition.DESTROY_BASE_MASTER:

				// After the master base falls, clearing waits until the camera has finished and
				// the oppression UI is no longer active, so the script does not move on over that
				// scene.
				if (BattleSystemManager.IsMasterBaseDestroyed)
				{
					if (!CameraController.IsFinish)
					{
						break;
					}

					//見かけ上は、１フレーム遅れて表示される。
					//判定を行った際にフラグが立つ為
					var oppresion = BattleUIManager.Instance.GetOnlyUI<UIViewByOppression>();

					if (oppresion != null && oppresion.ActiveUI)
					{
						break;
					}

					result = true;
				}

				break;
			case TutorialClearCondition.HIT_POINT_MAX:
				result = CheckClearTargets();
				break;
		}

		if (result)
		{
			TutorialBreakCount = 0;
			mClearCondition = TutorialClearCondition.NONE;
			// Deactivating and reactivating the pad controller resets it after the clear.
			SystemBase<VirtualPadController>.Instance.SetActive(false);
			SystemBase<VirtualPadController>.Instance.SetActive(true);
			if (!Account.IsTutorial)
			{
				mInterruptionButton.SetActive(false);
			}
		}
		return result;

	}

	/// <summary>
	/// Counts and drops each target that has reached full HP and reports true once none remain.
	/// With two targets and one at full HP, the counter becomes 1 and it returns false.
	/// </summary>
	private bool CheckClearTargets()
	{
		// The loop runs backward so removing an entry does not shift the ones still to be checked.
		for (int i = mClearTargetList.Count() - 1; i >= 0; --i)
		{
			var target = mClearTargetList[i];

			if (target.HitPoint >= target.MaxHitPoint)
			{
				TutorialBreakCount++;
				mClearTargetList.Remove(target);
			}
		}

		return (mClearTargetList.Count() == 0 ? true : false);
	}

	/// <summary>
	/// Units still below full HP for the current HIT_POINT_MAX condition; entries leave only when
	/// they reach full HP.
	/// </summary>
	List<CharacterCore> mClearTargetList = new List<CharacterCore>();

	/// <summary>
	/// Advancing after a clear goes through the same entry as a serial chain.
	/// </summary>
	private void UpdateTutorial()
	{
		NextTutorialStep();
	}

	/// <summary>
	/// Refreshes the target counter every frame, then, unless the battle is paused, checks the
	/// armed condition and advances on success.
	/// </summary>
	void Update()
	{
		//ターゲット数更新
		if (mIsShowTargetCount && mTargetCountUI != null)
		{
			mTargetCountUI.CurrentValue = TutorialBreakCount;
		}

		// While paused no condition is checked, so a met condition waits until the pause ends.
		if (BattleSystemManager.IsPause)
		{
			return;
		}

		if (CheckTutorial())
		{
			UpdateTutorial();
		}
	}

	#region API終了
	private void StartCallAPIEndTutorial(TutorialSetting _data)
	{
		// Runs the end calls as a wrapped coroutine so CoroutineCheck covers the server round
		// trips.
		StartCoroutine(StartAndEndCheckOfCoroutine(CallAPIEndTutorial(_data)));
	}

	/// <summary>
	/// Waits for FinishTutorial to complete all its calls before sending the row's optional
	/// function message.
	/// </summary>
	private IEnumerator CallAPIEndTutorial(TutorialSetting _data)
	{
		yield return FinishTutorial();

		Dictionary<string, string> dic = new Dictionary<string, string>();
		DataDecode(_data, ref dic);

		string function = GetTutorialOrderParamString(TutorialOrderParam.function);

		if (dic.ContainsKey(function))
		{
			this.SendMessage(dic[function]);
		}
	}
	#endregion

	#region ひとまず終了
	/// <summary>
	/// Either moves on to another tutorial quest, when nextQuestID is present, or settles the
	/// battle as a Republic win.
	/// </summary>
	private void EndTutorial(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		DataDecode(_data, ref dic);

		// When the first battle tutorial is not ended but the second is, quest 100 is used as the
		// next quest.
		if (!Account.IsEndBattleTutorial_1&&Account.IsEndBattleTutorial_2)
		{
			dic.Add(GetTutorialOrderParamString(TutorialOrderParam.nextQuestID), "100");
		}

		string nextQuestID = GetTutorialOrderParamString(TutorialOrderParam.nextQuestID);

		if (dic.ContainsKey(nextQuestID))
		{
			// The next quest ID must parse as an integer; it becomes the tutorial state that
			// BackGroundFrame moves to next.
			BackGroundFrame.next_state = new LLState_TutorialDummyLocation(
													int.Parse(dic[nextQuestID]));
		}
		else
		{
			BattleScoreManager.Instance.WinnerTeam = ChrDefine.UnitTeam.Republic;
			BattleSystemManager.Instance.BattleSettled();
		}
	}

	/// <summary>
	/// Reports the end of a tutorial or training battle: account tutorial progress first, when it
	/// applies, then the training end call whose result feeds the result screen.
	/// </summary>
	public static IEnumerator FinishTutorial()
	{
		// The first battle tutorial and the second are handled by separate branches; each runs its
		// end call with its own Init_Game value and waits until it has loaded before recording the
		// account step.
		if (Account.IsEndBattleTutorial_1)
		{
			LoadJsons_EndTutorial loadJsonET = SingletonByMonoBehaviour<TutorialSystemManager>.Instance.gameObject.ReAddingComponent<LoadJsons_EndTutorial>();
			loadJsonET.Init_Game = 0;

			while (!loadJsonET.isLoaded())
			{
				yield return 0;
			}
			BackGroundFrame.IsTutorialBattle = true;

			Account.AddTutorialStep(Account.TutorialStep.EndBattleTutorial_1);
		}
		else if(Account.IsEndBattleTutorial_2)
		{
			// Ending the second battle tutorial also marks the whole tutorial finished and sends
			// the EndTutorial tracker event.
			LoadJsons_EndTutorial loadJsonET = SingletonByMonoBehaviour<TutorialSystemManager>.Instance.gameObject.ReAddingComponent<LoadJsons_EndTutorial>();
			loadJsonET.Init_Game = 1;

			while(!loadJsonET.isLoaded())
			{
				yield return 0;
			}
			BackGroundFrame.IsTutorialBattle = true;

			Account.FinishTutorial(true);
			Account.AddTutorialStep(Account.TutorialStep.FinishTutorial);
			SingletonByMonoBehaviour<AndAppManager>.Instance.SendTrackerEvent(AndAppManager.TrackId.EndTutorial, null);
		}

		// When BackGroundFrame.IsTutorialBattle is still false here, the next screen is the
		// training menu.
		if (!BackGroundFrame.IsTutorialBattle)
		{
			BackGroundFrame.GoToTrainingMenu = true;
		}

		// End_Status 1 is sent with the current quest ID; the loader is re-added to the manager's
		// GameObject each time.
		LoadJsons_EndTraining ljEndTraining = SingletonByMonoBehaviour<TutorialSystemManager>.Instance.gameObject.ReAddingComponent<LoadJsons_EndTraining>();
		ljEndTraining.Training_Id = SingletonByMonoBehaviour<BattleSystemManager>.Instance.TutorialQuestID;
		ljEndTraining.End_Status = 1;

		while (!ljEndTraining.isLoaded())
		{
			yield return 0;
		}

		var trainingdic = ljEndTraining.GetAll();
		// Only the first returned entry feeds the tutorial result; an empty reply leaves the
		// result unset.
		if (trainingdic.Any())
		{
			SingletonByMonoBehaviour<ResultController>.Instance.SetUpTutorialResultParam(trainingdic.First().Value);
		}

		// In a tutorial battle the process stays where it is; otherwise the battle process moves
		// to Dispose.
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
		{
			yield break;
		}

		SingletonByMonoBehaviour 
		<BattleProcessController>.Instance.SetProcessNotSync(
		BattleProcessStep.Dispose);
	}

	#endregion

	private void StartShowClearedCoroutine(TutorialSetting _data)
	{
		// Pauses before the coroutine starts so Update cannot clear a condition while the banner
		// loads; this step never unpauses.
		BattleSystemManager.IsPause = true;

		StartCoroutine(StartAndEndCheckOfCoroutine(ShowClearedCoroutine(_data)));
	}

	/// <summary>
	/// Loads the banner resource, plays IN and waits for the animator to return to its resting
	/// state, then sends the optional function and destroys the banner.
	/// </summary>
	private IEnumerator ShowClearedCoroutine(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		//実体生成
		string parameter = GetTutorialOrderParamString(TutorialOrderParam.resource);

		if (dic.ContainsKey(parameter))
		{
			FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();
			StartCoroutine(factory.loadAsync(
				"UI_Tutorial",
				dic[parameter],
				true,
				true));

			while (!factory.isLoaded)
			{
				yield return 0;
			}

			if (factory.LoadAsyncResult == null)
			{
				Debug.LogError(StringExtension.Replacement(
					"Not Find Tutorial Resouce. Name:{0}",
					dic[parameter]));
			}
			else
			{
				GameObject go = factory.LoadAsyncResult;
				Animator animator = go.GetComponent<Animator>();
				// Resting state captured before the IN trigger; the animation is finished when the
				// animator comes back to it.
				AnimatorStateInfo animstate = animator.GetCurrentAnimatorStateInfo(0);

				go.transform.parent = this.transform;
				go.transform.SetLocalScale(Vector3.one);
				go.transform.SetPosition(Vector3.zero);

				UIAnchor anchor = go.GetComponentInChildren<UIAnchor>();

				if (anchor != null)
				{
					anchor.enabled = true;
				}

				animator.SetTrigger("IN");
				// One frame after the trigger lets the animator leave the resting state, so the
				// loop below does not end immediately.
				yield return 0;

				WaitForEndOfFrame wait = new WaitForEndOfFrame();
				while (true)
				{
					AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(0);

					if (stateinfo.fullPathHash == animstate.fullPathHash)
					{
						parameter = GetTutorialOrderParamString(TutorialOrderParam.function);

						if (dic.ContainsKey(parameter))
						{
							this.SendMessage(dic[parameter]);
						}

						Destroy(go);

						break;
					}
					else
					{
						yield return wait;
					}
				}
			}
		}
	}

	#endregion
	/// <summary>
	/// Maps the first part of an "images" value to the atlas found on that sprite in the atlas
	/// prefab.
	/// </summary>
	private Dictionary<string, UIAtlas> mAtlasCache = new Dictionary<string,UIAtlas>();

	/// <summary>
	/// Each weapon button's base color saved when it is dimmed, so enabling it again restores that
	/// color.
	/// </summary>
	Color[] mWeaponButtonColors = new Color[3];

	/// <summary>
	/// Enables or disables the three weapon buttons under Anchor_RB from weapon1 to weapon3 flags,
	/// dims the ones turned off and sets ForceDisabledButton to match.
	/// </summary>
	private void SetUseWeapon(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		GameObject weaponAnchor = GameObject.Find("Anchor_RB");

		if (weaponAnchor == null)
		{

			Debug.LogError("not found");
			return;
		}

		string index = string.Empty;
		// Loop index i maps to weaponN and to the button named "skill" plus i+1, so index 0 goes
		// with weapon1 and skill1.
		for (int i = 0; i < 3; ++i )
		{
			switch (i)
			{
				case 0:
					index = GetTutorialOrderParamString(TutorialOrderParam.weapon1);
					break;
				case 1:
					index = GetTutorialOrderParamString(TutorialOrderParam.weapon2);
					break;
				case 2:
					index = GetTutorialOrderParamString(TutorialOrderParam.weapon3);
					break;
			}

			if (dic.ContainsKey(index))
			{
				var isValid = bool.Parse(dic[index]);
				GameObject useWeaponObj = weaponAnchor.FindDeepest(
					string.Format("skill{0}", i + 1), 10, true);


				if (useWeaponObj != null)
				{
					var vpadController = useWeaponObj.GetComponent<WeaponPadController>();

					if (vpadController != null)
					{
						//ボタンの前面部を色替え
						GameObject baseColor = useWeaponObj.FindDeepest("base_color");

						if (baseColor != null)
						{
							UISprite sprite = baseColor.GetComponent<UISprite>();
							if (sprite != null)
							{
								// Dimming halves the RGB channels and keeps full alpha; (0.8, 0.6,
								// 0.4, 1) becomes (0.4, 0.3, 0.2, 1).
								if (!isValid)
								{
									mWeaponButtonColors[i] = sprite.color;
									var color = sprite.color;
									color *= 0.5f;
									color.a = 1.0f;
									sprite.color = color;
								}
								else
								{
									sprite.color = mWeaponButtonColors[i];
								}
							}
						}

						GameObject lvObj = useWeaponObj.FindDeepest("lv_base");

						//LVを使った武器の場合は、色を替える
						if (lvObj != null)
						{
							var labels = lvObj.GetComponentsInChildren<UILabel>();

							if (labels.Any())
							{
								if (!isValid)
								{
									for (int j = 0; j < labels.Length; ++j)
									{
										var color = labels[j].color;
										color *= 0.5f;
										color.a = 1.0f;
										labels[j].color = color;
									}
								}
								else
								{
									// Enabled level labels and their base sprite return to white
									// rather than to a saved color.
									for (int j = 0; j < labels.Length; ++j)
									{
										labels[j].color = Color.white;
									}
								}
							}


							var baseSprite = lvObj.GetComponent<UISprite>();


							if (baseSprite != null)
							{
								if (!isValid)
								{
									var color = baseSprite.color;
									color *= 0.5f;
									color.a = 1.0f;
									baseSprite.color = color;
								}
								else
								{
									baseSprite.color = Color.white;
								}
							}
						}

						// The button is blocked only while its flag is false; buttons whose flag
						// is absent from the row are left as they are.
						vpadController.ForceDisabledButton = !isValid;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the shared goal position used by AUTO_MOVE and SKIP_MOVE; a row without position leaves
	/// the previous goal.
	/// </summary>
	private void SetAutoMovePos(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string parameter = GetTutorialOrderParamString(TutorialOrderParam.position);

		if (dic.ContainsKey(parameter))
		{
			TutorialGoalPosition = MyRefretion.convertVector3(dic[parameter].Replace('#', ','));
		}
	}

	private void StartAutoMoveCoroutine(PlayerCore _core)
	{
		// Runs the walk as a wrapped coroutine so CoroutineCheck covers it.
		StartCoroutine(StartAndEndCheckOfCoroutine(AutoMoveCoroutine(_core)));
	}

	/// <summary>
	/// Walks a unit to TutorialGoalPosition with player movement blocked, then unblocks it and
	/// advances the script itself.
	/// </summary>
	private IEnumerator AutoMoveCoroutine(PlayerCore _core)
	{
		//移動はできないように
		_core.SetChrFlag(CharacterCore.ChrFlag.STOPDRIVE);

		Vector3 vec = TutorialGoalPosition - _core.transform.position;
		vec = vec.normalized;

		_core.Motion.PlayMotion(MotionTag.RUN, true);

		float distance = 0;

		while (true)
		{
			Vector3 newPos = _core.transform.position + vec;
			_core.transform.LookAt(newPos);
			// Each frame moves Speed times deltaTime toward a point one unit ahead; at Speed 10
			// and 0.02 seconds that is 0.2 units, and MoveTowards never goes past that point, so a
			// frame moves at most one unit.
			float moveDistancePerSecond = _core.Speed * Time.deltaTime;
			_core.transform.position = Vector3.MoveTowards(_core.transform.position, newPos, moveDistancePerSecond);

			distance = (_core.transform.position - TutorialGoalPosition).sqrMagnitude;

			// Arrival is a squared distance below 1, so the unit stops within one unit of the
			// goal.
			if (distance < 1.0f)
			{
				_core.Motion.StopMotion(MotionTag.RUN, false);
				break;
			}

			vec = TutorialGoalPosition - _core.transform.position;
			vec = vec.normalized;
			yield return 0;
		}

		_core.ClrChrFlag(CharacterCore.ChrFlag.STOPDRIVE);

		// The step after AUTO_MOVE runs on arrival, without waiting for Update or a clear
		// condition.
		NextTutorialStep();
		yield break;
	}

	/// <summary>
	/// Changes HP for units named in a SET_HIT_POINT row: a unit key picks the target and the
	/// operation, and a value or percent entry applies it to the most recently picked target.
	/// </summary>
	private void SetHitPoint(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		CharacterCore core = null;
		TutorialHPSetOder order = TutorialHPSetOder.NOT_ORDER;

		// The pairing depends on the order the dictionary yields entries; an amount seen before
		// any unit key ends the method without changing anything.
		foreach (KeyValuePair<string, string> inObject in dic)
		{
			CharacterCore tgetcore = null;
			int value = 0;

			TutorialOrderParam orderParam = (TutorialOrderParam)Enum.Parse(
				typeof(TutorialOrderParam),
				inObject.Key);

			switch (orderParam)
			{
				case TutorialOrderParam.p1:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[0];
					break;
				case TutorialOrderParam.p2:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[1];
					break;
				case TutorialOrderParam.p3:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[2];
					break;
				case TutorialOrderParam.p4:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic)[3];
					break;
				case TutorialOrderParam.e1:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[0];
					break;
				case TutorialOrderParam.e2:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[1];
					break;
				case TutorialOrderParam.e3:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[2];
					break;
				case TutorialOrderParam.e4:
					tgetcore = ObjectPlayer.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire)[3];
					break;
				case TutorialOrderParam.eGeneral:
					tgetcore = GeneralList.Where(c => c.OwnTeam == ChrDefine.UnitTeam.Empire).FirstOrDefault();
					
					break;
				case TutorialOrderParam.pGeneral:
					tgetcore = GeneralList.Where(c => c.OwnTeam == ChrDefine.UnitTeam.Republic).FirstOrDefault();
					break;
				case TutorialOrderParam.value:
					if (core == null){break;}
					value = int.Parse(inObject.Value);
					break;
				case TutorialOrderParam.percent:
					if (core == null) { break; }
					// Percent is taken of the target's maximum HP and truncated; with MaxHitPoint
					// 300 and "50" the amount is 150.
					value = (int)(core.MaxHitPoint * (int.Parse(inObject.Value) * 0.01f));
					break;
			}

			// A unit key's value must be a TutorialHPSetOder name, or Enum.Parse throws.
			if (tgetcore != null)
			{
				core = tgetcore;
				order = (TutorialHPSetOder)Enum.Parse(
				typeof(TutorialHPSetOder),
				inObject.Value);
			}
			else
			{
				// A key that selects nothing, such as a general missing from GeneralList before
				// any unit is picked, ends the whole row here.
				if (core == null)
				{
					return;
				}

				switch (order)
				{
					case TutorialHPSetOder.ADD:
						core.HitPoint += value;
						break;
					case TutorialHPSetOder.SUB:
						core.HitPoint -= value;
						break;
					case TutorialHPSetOder.SET:
						core.HitPoint = value;
						break;
					case TutorialHPSetOder.MAX_ADD:
						core.MaxHitPoint += value;
						break;
					case TutorialHPSetOder.MAX_SUB:
						core.MaxHitPoint -= value;
						break;
					case TutorialHPSetOder.MAX_SET:
						core.MaxHitPoint = value;
						break;
					default:
						break;
				}
			}
		}
	}

	/// <summary>
	/// When set, Update copies TutorialBreakCount into the counter UI every frame and
	/// StartOperation writes the new goal into it.
	/// </summary>
	private bool mIsShowTargetCount = false;

	private UIViewByTargetCount mTargetCountUI;

	/// <summary>
	/// Opens the target counter only when an "images" value supplies its icon; a row without it
	/// changes nothing.
	/// </summary>
	private void ShowTargetCount(TutorialSetting _data)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();

		DataDecode(_data, ref dic);

		string index = GetTutorialOrderParamString(TutorialOrderParam.images);

		if (dic.ContainsKey(index))
		{
			mTargetCountUI = BattleUIManager.Instance.GetOnlyUI<UIViewByTargetCount>();

			mTargetCountUI.SetTargetIcon(dic[index]);

			mTargetCountUI.SetActive(true);

			mIsShowTargetCount = true;
		}
	}

	/// <summary>
	/// Hides the counter, sets both of its values to -1 and forgets it, so Update and
	/// StartOperation stop writing to it.
	/// </summary>
	private void CloseTargetCount()
	{
		if (mTargetCountUI == null)
		{
			return;
		}

		mTargetCountUI.SetActive(false);

		mTargetCountUI.TargetValue = -1;

		mTargetCountUI.CurrentValue = -1;

		mIsShowTargetCount = false;

		mTargetCountUI = null;
	}
}
