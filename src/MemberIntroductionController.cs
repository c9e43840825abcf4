/*
 * Runs the pre-battle member introduction screen. The static coroutine UpdateMain waits for this
 * singleton and for the title and model placement master data, then activates the panel. It
 * parents each team's robot models under numbered slots with per-model offsets, and fills one UI
 * card per member from the member database. The animator is driven with IN, and then either
 * COOP_OUT in co-op or CHANGE (to the hostile team's cards) followed by OUT, waiting the
 * configured seconds between steps. SetMemberInfo collects objects in _HideObject, and HideObjects
 * turns them off. Finally the models go back to a holding box, the model roots and this panel are
 * destroyed, progress is recorded, and the host waits for all members before advancing the battle
 * process.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class MemberIntroductionController : SingletonByMonoBehaviour<MemberIntroductionController>
{
	/// <summary>
	/// Set by UpdateMain from the "Intro" placement entry before PlacementTelmerio runs, which
	/// reads it for every model that has a slot.
	/// </summary>
	private ModelPlacement _PlacementList;

	private Animator _Animator = null;
	/// <summary>
	/// The animator state captured one frame after activation and before the IN trigger; the exit
	/// loops in UpdateMain wait until the animator is back in a state with this same fullPathHash.
	/// </summary>
	private AnimatorStateInfo _AnimatorState;

	/// <summary>
	/// SetMemberInfo overwrites this with each card's "you" lookup, so after a UpdateUI pass it
	/// holds the result for the last card processed, which may be null.
	/// </summary>
	[SerializeField]
	private GameObject _PlayerIcon = null;

	/// <summary>
	/// Replaced in Awake by the "Model" child under "Player"; UpdateMain destroys it and sets it to
	/// null once the introduction ends.
	/// </summary>
	[SerializeField]
	private GameObject _PlayerRoot = null;

	[SerializeField]
	private GameObject _EnemyRoot = null;

	/// <summary>
	/// Found in Awake; UpdateUI picks between this and _EnemyUIRoot depending on whether the
	/// requested team is the local player's.
	/// </summary>
	[SerializeField]
	private GameObject _PlayerUIRoot = null;
	[SerializeField]
	private GameObject _EnemyUIRoot = null;

	/// <summary>
	/// Filled by SetMemberInfo with "you" and "connect" objects, whether or not they were shown,
	/// and emptied by HideObjects.
	/// </summary>
	[SerializeField]
	private List<GameObject> _HideObject = new List<GameObject>();

	//==============================
	/*! @brief プレイヤーロボを配置する   */
	//==============================
	private void PlacementTelmerio()
	{
		PlayerCore[] playerModel;
		GameObject root;
		String key = null;
		ModelPlacmentData data;

		UISprite base_sprite = null;
		// 味方 
		playerModel = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetOwnPlayers();
		// The top banner is red unless the own team is Republic, in which case it is blue; it is
		// skipped when "top_base" is absent.
		base_sprite = this.gameObject.GetComponentFromTarget<UISprite>("top_base", false, true);
		if (base_sprite != null) { base_sprite.spriteName = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam != ChrDefine.UnitTeam.Republic ? "menber_bg_base_red" : "menber_bg_base_blue"; }

		for (Int32 index = 0; index < playerModel.Length; index++)
		{
			// ルートを取得
			root = _PlayerRoot.FindDeep(StringExtension.Replacement("{0:00}", index), false);
			// A model with no matching slot keeps its current parent and transform.
			if (root == null) { continue; }
			// モデルをルートの子オブジェクトに設定
			playerModel[index].SetParent(root);
			// The placement key is the first four characters of the model name; Remove(4) drops
			// everything from index 4 on.
			key = playerModel[index].Name.Remove(4);
			data = this._PlacementList.Get(key);

			// 位置、回転、拡大率を初期化
			playerModel[index].transform.ResetLocalScale();
			playerModel[index].transform.ResetLocalPosition();
			if (data == null) { continue; }

			// 調整値を適用
			playerModel[index].transform.AddLocalPosition(data.OffsetPosition);

			// Offsets are added on top of the reset values rather than assigned.
			playerModel[index].transform.AddLocalScale(data.OffsetScale);
		}


		// 敵
		playerModel = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetHostilePlayers();

		// Unlike the top banner, "bottom_base" has no null check, so it must exist under this
		// object.
		base_sprite = this.gameObject.GetComponentFromTarget<UISprite>("bottom_base", false, true);
		base_sprite.spriteName = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam != ChrDefine.UnitTeam.Republic ? "menber_bg_base_red" : "menber_bg_base_blue";

		for (Int32 index = 0; index < playerModel.Length; index++)
		{
			// ルートを取得
			root = _EnemyRoot.FindDeep(StringExtension.Replacement("{0:00}", index), false);
			if (root == null) { continue; }
			// モデルをルートの子オブジェクトに設定
			playerModel[index].SetParent(root);
			key = playerModel[index].Name.Remove(4);
			data = this._PlacementList.Get(key);

			// 位置、回転、拡大率を初期化
			playerModel[index].transform.ResetLocalScale();
			playerModel[index].transform.ResetLocalPosition();
			if (data == null) { continue; }

			// 調整値を適用
			playerModel[index].transform.AddLocalPosition(data.OffsetPosition);

			playerModel[index].transform.AddLocalScale(data.OffsetScale);
		}
	}
	//==============================
	/*! @brief 各プレイヤーのUIを更新する   */
	//==============================
	private void UpdateUI(ChrDefine.UnitTeam team)
	{
		// Returns the member entries for the given team; their order decides which numbered card
		// each member fills.
		BattleMemberData[]	battleMemberDatas = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberDatas(team);

		// IsTeam decides whether the team is the local player's side; if not, the enemy card root
		// is used.
		GameObject root = !SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(team) ? this._EnemyUIRoot : this._PlayerUIRoot;
		{
			for (Int32 index = 0; index < battleMemberDatas.Length; index++)
			{
				// Cards are numbered from 1 without padding, so index 0 fills card "1", unlike the
				// "00" model slots.
				GameObject userObj = root.FindDeep(StringExtension.Replacement("{0}", index + 1), true);
				// Stops at the first missing card, so members beyond the available cards are not
				// shown.
				if (userObj == null) { break; }

				SetMemberInfo(index, userObj, battleMemberDatas[index]);
			}
		}
	}
	private void SetMemberInfo(Int32 index, GameObject obj, BattleMemberData member)
	{
		// Cards are activated here, so any card never reached by UpdateUI keeps its prefab state.
		obj.SetActive(true);

		// The name label has no null check, so every card needs "Label_name".
		UILabel labelNickname = obj.GetComponentFromTarget<UILabel>("Label_name", true, false);
		labelNickname.text = member.nickname;

		UILabel LP = obj.FindComponent<UILabel>("detail_base/lp_base/Label_point");
		if (LP)
		{
			LP.text = member.leaguePoint.ToString();
		}

		UILabel FP = obj.FindComponent<UILabel>("detail_base/fp_base/Label_point");
		if (FP)
		{
			// Adds group separators from the current culture, e.g. 1234567 becomes "1,234,567"
			// with a comma separator.
			FP.text = string.Format("{0:#,0}", member.BattleStrength);
		}
		
		UISprite UI_emblem = obj.GetComponentFromTarget<UISprite>("emblem", true, false);

		// Ranks are looked up by their string form; if no entry is found, the emblem keeps its
		// existing sprite.
		LeagueRankInfo rankInfo = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(member.leagueRank.ToString());
		if (rankInfo != null)
		{
			UI_emblem.spriteName = rankInfo.iconImage;
		}

		UISprite UI_title = obj.GetComponentFromTarget<UISprite>("degree", true, false);

		// A titleId of 0 means no title, and the title sprite is hidden.
		if (member.titleId == 0)
		{
			UI_title.SetActive(false);
		}
		else
		{
			UI_title.SetActive(true);

			MstTitle title = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(member.titleId.ToString());
			if (title == null)
			{
				Debug.LogError("Not Find MasterData of Title. Index:{0}", member.titleId);
				// Returning here skips the large robot, sub pilot, role, VIP, "you" and "connect"
				// setup for this card.
				return;
			}
			UI_title.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(title.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
			UI_title.spriteName = title.img;
		}

		// Returns at once in co-op battles or when the card has no large robot block.
		SetLargeTelmerioInfo(obj, member);
		
		UISprite UI_sprite;

		GameObject subobj = obj.FindGameObject("character");
		if (subobj != null)
		{
			UI_sprite = subobj.GetComponentFromTarget<UISprite>("icon", true, false);
			if (UI_sprite != null)
			{
				MstSubPilot subPilot = MstSubPilotGetter.GetSubPilotInfo(member.subPilotId.ToString());
				if (subPilot != null)
				{
					// The sub pilot atlas name is the image name with "_00" appended, while the
					// sprite inside it uses the plain image name.
					UIAtlas atlas = SystemBase<IconResManager>.Instance.GetSubPilotAtlas(subPilot.img + "_00");
					if (atlas != null)
					{
						UI_sprite.atlas = atlas;
						UI_sprite.spriteName = subPilot.img;
					}
					else
					{
						Debug.LogError("Not Find Atlas Data. Name:{0}_00", subPilot.img);
					}
				}
			}
		}

		subobj = obj.FindGameObject("roll_icon");
		if (subobj != null)
		{
			UI_sprite = subobj.GetComponent<UISprite>();
			if (UI_sprite)
			{
				UI_sprite.SetActive(true);
				MstMonster monster = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(member.mstId.ToString());
				// RollIconName is indexed by the integer value of the monster's main_roll.
				UI_sprite.spriteName = SystemBase<IconResManager>.Instance.RollIconName[(Int32)monster.main_roll];
			}
		}
		
		subobj = obj.FindGameObject("vip_icon");
		if (subobj != null)
		{
			// The VIP marker mirrors isVipper directly.
			if (member.isVipper)
				subobj.SetActive(true);
			else
				subobj.SetActive(false);
		}

		_PlayerIcon = obj.FindGameObject("you");
		if (this._PlayerIcon != null)
		{
			// Marks the card that belongs to the local player by comparing the member's user id
			// with the Photon player name.
			if (member.gameuserId == PhotonController.PlayerName)
				_PlayerIcon.SetActive(true);
			else
				_PlayerIcon.SetActive(false);

			_HideObject.Add(_PlayerIcon);
		}

		subobj = obj.FindGameObject("connect");
		if (subobj != null)
		{
			// The "connect" indicator is shown only for members that PhotonController reports as
			// disconnected.
			if (PhotonController.Instance.IsDisconnectPlayer(member.gameuserId))
				subobj.SetActive(true);
			else
				subobj.SetActive(false);

			_HideObject.Add(subobj);
		}
	}

	private void SetLargeTelmerioInfo(GameObject obj, BattleMemberData member)
	{
		// Co-op cards leave the large robot block in its prefab state.
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle)
		{
			return;
		}

		var largeTelmerio= obj.FindGameObject( "detail_base/" + "big_zoid");
		if( largeTelmerio == null )
		{
			return;
		}
		
		largeTelmerio.SetActive( true );
		UISprite UI_zoid_icon = largeTelmerio.GetComponentFromTarget<UISprite>("icon", false, false);
		UILabel UI_zoid_exlv = largeTelmerio.GetComponentFromTarget<UILabel>("exlv_num", false, false);
		UILabel UI_zoid_exlv_caption = largeTelmerio.GetComponentFromTarget<UILabel>("exlv", false, false);

		// The icon is chosen from the member's largeInventoryId.
		UtilityUI.SetMstMonsterIcon(UI_zoid_icon, member.largeInventoryId.ToString());
		

		// An extra level of 0 hides both the caption and the number.
		if (member.largeInventoryExlv == 0)
		{
			UI_zoid_exlv_caption.SetActive(false);
			UI_zoid_exlv.SetActive(false);
		}
		else
		{
			UI_zoid_exlv_caption.SetActive(true);
			UI_zoid_exlv.SetActive(true);
			UI_zoid_exlv.text = member.largeInventoryExlv.ToString();
		}
	}

	/// <summary>
	/// Deactivates every collected object that still exists, then clears the list so later UpdateUI
	/// calls start a new set.
	/// </summary>
	public void HideObjects()
	{
		for( Int32 i = 0; i < _HideObject.Count; i++ )
		{
			// Entries destroyed since they were collected compare equal to null under Unity and
			// are skipped.
			if( _HideObject[i] == null )
			{
				continue;
			}
			this._HideObject[i].SetActive( false );
		}

		this._HideObject.Clear();
	}

	protected override void Awake()
	{
		base.Awake();
		// Without a BattleSystemManager the roots are not resolved and the object stays active.
		if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
		{
			return;
		}

		_Animator = this.gameObject.GetComponent<Animator>();

		// プレイヤーと敵のモデル生成位置
		GameObject obj;
		// "Player" and "Enemy" must exist with a "Model" descendant, because FindDeep is called on
		// the result without a check.
		obj = this.gameObject.FindDeepest("Player");
		_PlayerRoot = obj.FindDeep("Model", false);
		obj = this.gameObject.FindDeepest("Enemy");
		_EnemyRoot = obj.FindDeep("Model", false);

		// プレイヤーと敵のUI
		_PlayerUIRoot = this.gameObject.FindDeepest("player");
		_EnemyUIRoot = this.gameObject.FindDeepest("enemy");

		// モデルの位置データ取得用のコンポーネントを追加
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.gameObject.GetComponentSafe<LoadJsons_ModelPlacement>();

		// KOM_ZOID_URに添付されてるECC_Aninmator_Controllを削除する
		this.gameObject.RemoveComponentImmediateSafe<BRINENEX_Animator_Controll>();

		// Kept inactive until UpdateMain shows it.
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Meant to be started as a coroutine; each wait yields one frame at a time until its condition
	/// holds.
	/// </summary>
	public static IEnumerator UpdateMain()
	{
		// マスタデータのロードを待つ
		while (!SingletonByMonoBehaviour<MemberIntroductionController>.HasInstance())
		{
			yield return null;
		}

		// Title data is waited on only if its loader exists, while placement data below also waits
		// for its loader to appear.
		while (ILoadJsonUserDefault<MstTitle>.GetInstance() != null && !ILoadJsonUserDefault<MstTitle>.GetInstance().isLoaded())
		{
			yield return null;
		}
		
		while (ILoadJsonUserDefault<ModelPlacement>.GetInstance() == null ||
			   !ILoadJsonUserDefault<ModelPlacement>.GetInstance().isLoaded())
		{
			yield return null;
		}

		// Uses the value of the first BattleDefineData entry for the display timings.
		BattleDefineData battleSetting = ILoadJsonUserDefault<BattleDefineData>.GetInstance().GetAll().FirstOrDefault().Value;

		SystemBase<BattleObjectController>.Instance.OffBattlePanel(false);
		
		// Activeが無効だと、UI表示と同時にAnimatorをInするとアニメーションを再生しないので、
		// UI表示の直後にInをトリガーしなければいけない
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance.gameObject.SetActive(true);
		// The panel alpha is forced to fully visible when it is shown.
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance.gameObject.GetComponent<UIPanel> ().alpha = 1.0f;
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._PlacementList = ILoadJsonUserDefault<ModelPlacement>.GetInstance().Get("Intro");

		// プレイヤーと敵のモデルを設定
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance.PlacementTelmerio();
		// プレイヤーと敵のUIを設定
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance.UpdateUI(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam);

		// One frame passes before the state is captured and IN is triggered, as the note above
		// requires.
		yield return null;
		
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._AnimatorState = SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.GetCurrentAnimatorStateInfo(0);
		// UIパネルを出す
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.SetTrigger("IN");
		
		// ロボとプレイヤー情報を表示させる
		// 協力プレイの場合、自軍しか映らない
		// バトルの場合、自軍と相手が映る			
		yield return new WaitForSeconds(battleSetting.ActiveTimeOfPlayerInfo);

		if( SingletonByMonoBehaviour<MemberIntroductionController>.Instance._PlayerIcon != null)
		{
			SingletonByMonoBehaviour<MemberIntroductionController>.Instance._PlayerIcon.SetActive(false);
		}
		
		// Runs before the hostile cards are filled, so it hides only objects collected from the
		// own team's cards.
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance.HideObjects();

		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle)
		{
			// UIパネルを消す
			SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.SetTrigger("COOP_OUT");
			// アニメーションの再生終了まで待つ
			AnimatorStateInfo info = SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.GetCurrentAnimatorStateInfo(0);
			// Loops until the animator reports the same state hash captured before IN, which marks
			// the end of the exit animation.
			while (SingletonByMonoBehaviour<MemberIntroductionController>.Instance._AnimatorState.fullPathHash != info.fullPathHash)
			{
				yield return null;
				info = SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.GetCurrentAnimatorStateInfo(0);
			}
		}
		else
		{
			// 敵側を表示する
			SingletonByMonoBehaviour<MemberIntroductionController>.Instance.UpdateUI(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam);
			// KOM_ZOID_UIを自軍から敵側に切り替え
			SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.SetTrigger("CHANGE");
			// チーム名を表示中
			yield return new WaitForSeconds(battleSetting.ActiveTimeOfPlayerInfo);
			// UIパネルを消す
			SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.SetTrigger("OUT");
			// アニメーションの再生終了まで待つ
			AnimatorStateInfo info = SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.GetCurrentAnimatorStateInfo(0);
			// Same wait as the co-op branch, after the OUT trigger.
			while (SingletonByMonoBehaviour<MemberIntroductionController>.Instance._AnimatorState.fullPathHash != info.fullPathHash)
			{
				yield return null;
				info = SingletonByMonoBehaviour<MemberIntroductionController>.Instance._Animator.GetCurrentAnimatorStateInfo(0);
			}
		}

		// プレイヤーと敵のモデルを保持場所へ移動して紹介に使用していた削除
		yield return null;
		// Models are moved to PlayerBox before the roots are destroyed, so they are not removed
		// along with their slots.
		foreach (PlayerCore model in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList())
		{
			if( model == null )
			{
				continue;
			}
			model.SetParent( SingletonByMonoBehaviour<CharacterLoadManager>.Instance.PlayerBox );
		}
		// Destroys the model slot hierarchies, and the fields are then set to null.
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._PlayerRoot.RemoveSelfImmediate();
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._EnemyRoot.RemoveSelfImmediate();
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._PlayerRoot = null;
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._EnemyRoot = null;

		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._PlayerUIRoot = null;
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance._EnemyUIRoot = null;

		// バトル人数紹介のパネルを消す
		SingletonByMonoBehaviour<MemberIntroductionController>.Instance.gameObject.RemoveSelfImmediate();

		// Records that this member has finished the introduction.
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.FinishMemberIntroduction);

		// Only the host moves past this point; other clients wait here for as long as they are not
		// host.
		while (!PhotonController.IsHost)
		{
			yield return null;
		}

		// The host waits until every member has reported FinishMemberIntroduction.
		while (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.FinishMemberIntroduction))
		{
			yield return null;
		}
		
		// 次のプロセスへ 
		SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
	}
}
