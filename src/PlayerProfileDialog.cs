/*
 * Shows a player profile dialog with name, ID, level, league points and emblem, title, favourite
 * Telmerio and large Telmerio, sub-pilot skills, and win, loss and draw counts. Each UI part
 * reports itself through Attach with a "Type[,flag]" parameter, and Attach stores its widgets and
 * click handlers. Once every required reference is set, Attach hides the dialog. Awake sets one
 * static instance, and the static SetActive drives it. With a UserProfile, SetActive first copies
 * the data into _ProfileData, then shows the screen mask and either runs UpdateUI and the IN
 * animation or plays OUT and hides. Close buttons invoke callback, which SetActive rewires so that
 * it ends with SetActive(false).
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// プレイヤープロフィールダイアログ
/// </summary>
public class PlayerProfileDialog : DialogController
{
	/// <summary>
	/// NGUIEvent用
	/// </summary>
	private enum ObjectType
	{
		/// <summary>
		/// Attach turns the first parameter token into one of these names with Enum.Parse, so the
		/// token must spell a member exactly. Members without a case in Attach only have the
		/// visibility flag applied.
		/// </summary>
		None,
		Close,
		PlayerName,
		PlayerLevel,
		Point,
		BigTelmerio,
		Telmerio,
		SubPilot,
		TelmerioNum,
		PartsNum,
		KOs,
		MaxPoint,
		Emblem,
		Battle,
		Defeat,
		Draw,
		Record,
		Score,
	}

	/// <summary>
	/// プロフィールデータ
	/// </summary>
	public class ProfileData
	{
		/// <summary>
		/// SetProfileData fills these fields and UpdateUI reads them. useInventoryId holds a
		/// monster master index, not a user inventory ID, and useLargeInventoryId is used directly
		/// as a master table key.
		/// </summary>
		public string gameuserId;
		public string nickname;
		public int level;
		public int leaguePoint;
		public int maxLeaguePoint;
		public int leagueRank;
		public int inventoryNum;
		public int equipmentNum;
		public int battleWinCnt;
		public int battleLoseCnt;
		public int battleDrawCnt;
		public int useInventoryId;
		public int useLargeInventoryId;
		public int useSubPilotId;
		public int subPilotExlv;
		public int titleId;
	}

	/// <summary>
	/// SetProfileData overwrites this object's fields in place each time a profile is set.
	/// </summary>
	[SerializeField]
	private ProfileData _ProfileData = new ProfileData();
	/// <summary>
	/// The same key turns the screen mask on in SetActive and off when the OUT animation ends.
	/// </summary>
	private const string MaskKey = "PlayerProfileMask";
	[SerializeField]
	private UILabel _PlayerLevel;	//プレイヤーシティ
	[SerializeField]
	private UILabel _PlayerPoint;	//リリブポイント
	[SerializeField]
	private UILabel _PlayerName;	//プレイヤーネーム
	[SerializeField]
	private UILabel _PlayerId;	//プレイヤーID

	[SerializeField]
	private UISprite _PlayerDegree;	//プレイヤーステータス
	//勝利数
	[SerializeField]
	private UILabel _KOs;   
	//HighScore
	[SerializeField]
	private UILabel _MaxPoint;
	//リーグエンブレム
	[SerializeField]
	private UISprite _LeagueEmblem;

	[SerializeField]
	private UILabel _TelmerioNum;	//Zoids所持数
	[SerializeField]
	private UILabel _PartsNum;	//パーツ数
	[SerializeField]
	private GameObject _TelmerioImage;	//おきにいりのゾイド
	[SerializeField]
	private GameObject _BigTelmerioImage;	//おきにいりの大型ゾイド
	[SerializeField]
	private UILabel _BigTelmerioName;	//大型ゾイドの名前
	[SerializeField]
	private UILabel _BigTelmerioEXLV;	//大型ゾイドの強化レベル
	[SerializeField]
	private UILabel _BigTelmerioEXLVNum;	//大型ゾイドの強化レベル(値)
	[SerializeField]
	private GameObject _SubPilotImage;	//おきにいりのサブパイロット
	[SerializeField]
	private UILabel _SubPilotName;	//おきにいりのサブパイロットの名前
	[SerializeField]
	private UILabel _AcitveSkillName;	//サブパイロットのアクティブスキル
	[SerializeField]
	private UILabel _PassiveSkillName;	//サブパイロットのパッシブスキル

	//クローズボタン
	[SerializeField]
	private GameObject closeButton;

	//勝利数
	[SerializeField]
	private UILabel _BattleNum;

	//敗北数
	[SerializeField]
	private UILabel _DefeatNum;

	//引き分け数
	[SerializeField]
	private UILabel _DrawNum;

	//戦歴ボタン
	[SerializeField]
	private GameObject _RecordButton;

	//戦績ボタン
	[SerializeField]
	private GameObject _ScoreButton;

	/// <summary>
	/// Awake assigns this, and the static entry points do nothing while it is null.
	/// </summary>
	private static PlayerProfileDialog instance = null;

	public static PlayerProfileDialog getInstance()
	{
		return instance;
	}

	/// <summary>
	/// Starts as a no-op, so a close press before any SetActive call does nothing. SetActive
	/// replaces it on every call.
	/// </summary>
	public System.Action callback = () => { };


	/// <summary>
	/// 画像アタッチ
	/// </summary>
	/// <param name="target">対象オブジェクト</param>
	/// <param name="mj">モンスタージョイン</param>
	void SetTelmerioImage(GameObject target, MonsterJoin mj)
	{
		// The master index must parse as an int to choose the atlas, or int.Parse throws.
		SetSprite(target, mj.mst.icon_name, UtilityGame.GetChrIconAtlas(int.Parse(mj.mst.index)));
	}

	/// <summary>
	/// Finds the UISprite on the child named targetIcon and sets its atlas and sprite. It then
	/// points the normal sprite of each UIButton on target whose tween target has that same name at
	/// the new icon, so the button state does not show the old sprite. targetAsset is handed to
	/// GetIconAtlas as is.
	/// </summary>
	void SetSprite(GameObject target, string iconName, string atlasName, string targetIcon = "chara_icon", string targetAsset = "")
	{
		var handOverButtonIcon = target.GetComponentFromTarget<UISprite>(targetIcon);
		handOverButtonIcon.atlas = IconResManager.Instance.GetIconAtlas(atlasName, targetAsset);
		handOverButtonIcon.spriteName = iconName;

		UIButton[] uiButtonComps = target.GetComponents<UIButton>();

		foreach (UIButton uiButtonComp in uiButtonComps)
		{
			if (uiButtonComp.tweenTarget.name == targetIcon)
			{
				uiButtonComp.normalSprite = iconName;
			}
		}
	}

	/// <summary>
	/// Only UIButton components on target itself are switched, not those on its children.
	/// </summary>
	void SetButtonEnabled(GameObject target, bool enabled)
	{
		UIButton[] uiButtonComps = target.GetComponents<UIButton>();

		foreach (UIButton uiButtonComp in uiButtonComps)
		{
			uiButtonComp.enabled = enabled;
		}
	}

	/// <summary>
	/// UI表示
	/// </summary>
	private void UpdateUI()
	{
		//プレイヤー名
		if (_PlayerName != null)
		{
			_PlayerName.text = _ProfileData.nickname;
		}

		//プレイヤーID
		if (_PlayerId != null)
		{
			// Only the first comma-separated piece of the message is used, as a format whose {0}
			// receives the user ID.
			string[] str = Messages.get(transform, "PlayerProfileDialog.playerId").Split(',');
			_PlayerId.text = string.Format(str[0], _ProfileData.gameuserId);
		}

		//プレイヤーレベル
		if (_PlayerLevel != null)
		{
			_PlayerLevel.text = _ProfileData.level.ToString();
		}

		//リーグポイント
		if (_PlayerPoint != null)
		{
			_PlayerPoint.text = _ProfileData.leaguePoint.ToString();
		}

		//大型ゾイド
		if (_BigTelmerioImage != null && _BigTelmerioName != null)
		{
			// The large Telmerio portrait is display-only here, so its buttons are disabled before
			// the icon is set.
			SetButtonEnabled(_BigTelmerioImage, false);
			MstMonster mst = ISettingGetter<LitJson.JsonData, MstMonster>.table(_ProfileData.useLargeInventoryId.ToString());

			if (mst != null)
			{
				SetSprite(_BigTelmerioImage, mst.icon_name, UtilityGame.GetChrIconAtlas(int.Parse(mst.index)));

				_BigTelmerioName.text = mst.disp_name;

				// Searches the user's large Telmerio records for the entry with this master index.
				// A status of 0 hides the EX level label and stops. A nonzero status shows it
				// (status 3 gives "3") and keeps looping, so a later match overwrites it. If
				// nothing matches, the labels keep their earlier values.
				var largeTelmerioUserData = ILoadJsonUserDefault<LargeTelmerioUserData>.GetInstance().GetAll();

				foreach (var i in largeTelmerioUserData)
				{
					if (i.Value.mstId != int.Parse(mst.index))
					{
						continue;
					}

					if (i.Value.status == 0)
					{
						_BigTelmerioEXLV.SetActive(false);
						_BigTelmerioEXLVNum.text = string.Empty;

						break;
					}

					_BigTelmerioEXLV.SetActive(true);
					_BigTelmerioEXLVNum.text = i.Value.status.ToString();
				}
			}
		}

		//ゾイド
		if (_TelmerioImage != null)
		{
			// useInventoryId is already a master index (0 when SetProfileData found no match), so
			// it is looked up in the monster master rather than the inventory.
			UtilityUI.RemoveButton(_TelmerioImage);
			var mst = MonsterManager.getMonster(_ProfileData.useInventoryId.ToString());

			if (mst != null)
			{
				UtilityUI.SetButtonMstMonsterIcon(_TelmerioImage, "chara_icon", mst.index);
			}
		}

		//サブパイロット
		if (_SubPilotImage != null)
		{
			// Placeholders are written first, so a failed lookup does not leave the previous
			// player's sub-pilot data on screen.
			_SubPilotName.text = string.Empty;
			_AcitveSkillName.text = "------";
			_PassiveSkillName.text = "------";
			SetButtonEnabled(_SubPilotImage, false);

			var mst = SubPilotUserDataGetter.GetJoinData(_ProfileData.useSubPilotId);

			if (mst != null && mst.Mst != null)
			{
				// SubPilotNew対応
				string chrIconAtlas = UtilityGame.GetChrIconAtlas(int.Parse(mst.Mst.index));
				string chrIconImg = mst.Mst.img;
				string chrBackIconImg = mst.Mst.img;
				// When img has an underscore after its first character, the text before the last
				// underscore plus a fixed suffix names each asset. For example, "pilot_03" gives
				// atlas "pilot_01", icon "pilot_02" and back icon "pilot_04". Otherwise all use
				// img, with the atlas taken from the master index.
				if (mst.Mst.img.LastIndexOf("_") > 0)
				{
					chrIconAtlas = mst.Mst.img.Substring(0, mst.Mst.img.LastIndexOf("_")) + "_01";
					chrIconImg = mst.Mst.img.Substring(0, mst.Mst.img.LastIndexOf("_")) + "_02";
					chrBackIconImg = mst.Mst.img.Substring(0, mst.Mst.img.LastIndexOf("_")) + "_04";
				}
				SetSprite(_SubPilotImage, chrIconImg, chrIconAtlas, "chara_icon", LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
				SetSprite(_SubPilotImage, chrBackIconImg, chrIconAtlas, "charaback_icon", LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);

				_SubPilotName.text = mst.Mst.name;

				// Skill keys join the skill ID and the user's status padded to two digits, so ID
				// 12 at status 3 gives "12_03". A missing skill keeps the dashes.
				var activeData = ActiveSkillGetter.GetActiveSkillData(string.Format("{0}_{1:00}", mst.Mst.active_skill_id, mst.User.status));

				if (activeData != null)
				{
					_AcitveSkillName.text = activeData.name;
				}

				var passiveData = PassiveSkillGetter.GetPassiveSkillData(string.Format("{0}_{1:00}", mst.Mst.passive_skill_id, mst.User.status));

				if (passiveData != null)
				{
					_PassiveSkillName.text = passiveData.name;
				}
			}
		}

		//所持ゾイドの数
		if (_TelmerioNum != null)
		{
			_TelmerioNum.text = _ProfileData.inventoryNum.ToString();
		}

		//所持パーツの数(たぶん)
		if (_PartsNum != null)
		{
			_PartsNum.text = _ProfileData.equipmentNum.ToString();
		}

		//勝利数
		if (_KOs != null)
		{
			// The 勝 suffix is appended to the raw win count.
			_KOs.text = string.Format("{0}勝", _ProfileData.battleWinCnt);
		}

		//最高リーグポイント
		if (_MaxPoint != null)
		{
			_MaxPoint.text = _ProfileData.maxLeaguePoint.ToString();
		}

		//リーグ
		if (_LeagueEmblem != null)
		{
			// The rank number is used as a string key. If no entry is found, the emblem keeps its
			// current sprite.
			var leagueRankInfoUserData = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(_ProfileData.leagueRank.ToString());
			if (leagueRankInfoUserData != null)
			{
				_LeagueEmblem.spriteName = leagueRankInfoUserData.iconImage;
			}
		}

		//称号
		if (_PlayerDegree != null && _ProfileData.titleId != 0)
		{
			// Only reached when titleId is nonzero. Otherwise the title sprite is left as it was.
			var titleUserData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(_ProfileData.titleId.ToString());
			if (titleUserData != null)
			{
				_PlayerDegree.atlas = IconResManager.Instance.GetIconAtlas(titleUserData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
				_PlayerDegree.spriteName = titleUserData.img;
			}
		}

		//全試合数
		if (null != _BattleNum)
		{
			// The total is the sum of the three counters, for example 5 wins + 3 losses + 1 draw =
			// 9.
			int totalNum = _ProfileData.battleWinCnt + _ProfileData.battleLoseCnt + _ProfileData.battleDrawCnt;
			_BattleNum.text = totalNum.ToString();
		}

		//負けた試合数
		if (null != _DefeatNum)
		{
			_DefeatNum.text = string.Format("{0}敗", _ProfileData.battleLoseCnt);
		}

		//引き分けた試合数
		if (null != _DrawNum)
		{
			_DrawNum.text = string.Format("{0}分", _ProfileData.battleDrawCnt);
		}
	}

	private void Awake()
	{
		// Each Awake overwrites the static, so the most recently awakened dialog becomes the
		// target of every static call.
		instance = this;
	}

	/// <summary>
	/// 隠す
	/// </summary>
	public void hidden()
	{
		// Tweens the static instance, not necessarily this object.
		NGUIUtil_TweenController.Begin(instance.Hidden(), string.Empty);
	}


	/// <summary>
	/// クローズ選択時
	/// </summary>
	void Event_Select_Close()
	{
		// After SetActive this runs the caller's action first and then SetActive(false), which
		// plays the OUT animation.
		callback();
	}

	/// <summary>
	/// サブパイロットリスト切り替え
	/// </summary>
	void Event_Select_SubPilot()
	{
		ListDialog<SubPilotDialog>.SetActive(true);
	}

	/// <summary>
	/// 大型リスト切り替え
	/// </summary>
	void Event_Select_BigTelmerioList()
	{
		ListDialog<BigTelmerioDialog>.SetActive(true);

	}

	/// <summary>
	/// 戦績ダイアログ表示
	/// </summary>
	void Event_Select_Record()
	{
		PlayerScoreDialog.SetActive(true);
	}

	/// <summary>
	/// 戦歴画面へ切り替え
	/// </summary>
	void Event_Select_Score()
	{
		// Passing typeof the lobby state lets the lobby switch to the battle record screen.
		APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_BattleRecord), true);
	}

	/// <summary>
	/// オブジェクトアタッチ
	/// </summary>
	/// <param name="args"></param>
	void Attach(VALVORIASendMessageTelegram args)
	{
		// A parameter such as "Close,false" splits into a type token and an optional visibility
		// flag.
		string[] prm = args.Parameter.Trim().Split(',');



		//"," で区切る０：Type、１：	show＝true or off＝false ,
		//NGUI用のフラグはここで
		ObjectType type = (ObjectType)System.Enum.Parse(typeof(ObjectType), prm[0].Trim());

		// An unknown type token makes Enum.Parse throw before this switch, so nothing else in
		// Attach runs.
		switch (type)
		{
			case ObjectType.Close:
				// Close buttons and the Record and Score buttons get click triggers by method
				// name, so those handler names must stay unchanged.
				closeButton = args.gameObject;
				LPDNGUI.AddEventTrigger(closeButton, this, "Event_Select_Close", "onClick");
				break;
			case ObjectType.PlayerName:		//プレイヤー名
				_PlayerDegree = args.gameObject.GetComponentFromTarget<UISprite>("degree");
				_PlayerName = args.gameObject.GetComponentFromTarget<UILabel>("name");
				_PlayerId = args.gameObject.GetComponentFromTarget<UILabel>("id");
				break;
			case ObjectType.PlayerLevel:		//プレイヤーシティランク
				_PlayerLevel = args.gameObject.GetComponentFromTarget<UILabel>("rank_num");
				args.gameObject.SetActive(true);
				break;
			case ObjectType.Point:		//リリブポイント
				_PlayerPoint = args.gameObject.GetComponentFromTarget<UILabel>("league_num");
				_LeagueEmblem = args.gameObject.GetComponentFromTarget<UISprite>("emblem");
				break;
			case ObjectType.BigTelmerio:		//おきにいりのゾイド大型
				_BigTelmerioImage = args.gameObject;
				_BigTelmerioName = args.gameObject.GetComponentFromTarget<UILabel>("chara_name");
				_BigTelmerioEXLV = args.gameObject.GetComponentFromTarget<UILabel>("exlv");
				_BigTelmerioEXLVNum = args.gameObject.GetComponentFromTarget<UILabel>("exlv_num");
				break;
			case ObjectType.Telmerio:		//おきにいりのゾイド
				_TelmerioImage = args.gameObject;
				break;
			case ObjectType.SubPilot:		//おきにいりのサブパイロット
				_SubPilotImage = args.gameObject;
				_SubPilotName = args.gameObject.GetComponentFromTarget<UILabel>("char_name");
				_AcitveSkillName = args.gameObject.GetComponentFromTarget<UILabel>("active_skill");
				_PassiveSkillName = args.gameObject.GetComponentFromTarget<UILabel>("passive_skill");
				break;
			case ObjectType.TelmerioNum:		//ゾイド所持数
				_TelmerioNum = args.gameObject.GetComponentFromTarget<UILabel>("possession_num");
				break;
			case ObjectType.PartsNum:		//パーツ数
				_PartsNum = args.gameObject.GetComponentFromTarget<UILabel>("parts_num");
				break;
			case ObjectType.KOs:		//勝利数
				_KOs = args.gameObject.GetComponentFromTarget<UILabel>("kos_num");
				break;
			case ObjectType.MaxPoint:		//HighScore
				_MaxPoint = args.gameObject.GetComponentFromTarget<UILabel>("maxpoint_num");
				break;
			case ObjectType.Battle:		// 全試合数
				_BattleNum = args.gameObject.GetComponentFromTarget<UILabel>("battle_num");
				break;
			case ObjectType.Defeat:		// 敗北数
				_DefeatNum = args.gameObject.GetComponentFromTarget<UILabel>("defeat_num");
				break;
			case ObjectType.Draw:		// 引き分け数
				_DrawNum = args.gameObject.GetComponentFromTarget<UILabel>("draw_num");
				break;
			case ObjectType.Record:		// 戦績ボタン
				_RecordButton = args.gameObject;
				LPDNGUI.AddEventTrigger(_RecordButton, this, "Event_Select_Record", "onClick");
				break;
			case ObjectType.Score:		// 戦歴ボタン
				_ScoreButton = args.gameObject;
				LPDNGUI.AddEventTrigger(_ScoreButton, this, "Event_Select_Score", "onClick");
				break;
		}

		//フラグ
		if (1 < prm.Length)
		{
			// Only the exact text "false" hides the object. Any other flag leaves its active state
			// as it is.
			if (prm[1] == "false")
			{
				args.gameObject.SetActive(false);
			}
		}

		// Unity's implicit bool check treats missing or destroyed references as false. The dialog
		// deactivates only after the last required part has attached. _PlayerId and _PlayerDegree
		// are not part of this check.
		if (panel && closeButton && _PlayerName && _PlayerLevel && _PlayerPoint &&
			_BigTelmerioImage && _TelmerioImage && _SubPilotImage && _TelmerioNum && _PartsNum &&
			_KOs && _MaxPoint && _LeagueEmblem && _BattleNum && _DefeatNum && _DrawNum && _RecordButton && _ScoreButton )
		{
			instance.gameObject.SetActive(false);
		}
	}

	public static void SetActive(bool active, UserProfile userProfile, System.Action act = null)
	{
		// Without an instance the profile is not stored either.
		if (instance == null)
		{
			return;
		}

		//ダイアログのデータ設定
		instance.SetProfileData(userProfile);

		SetActive(active, act);
	}

	/// <summary>
	/// 表示切り替え
	/// </summary>
	/// <param name="active"></param>
	public static void SetActive(bool active, System.Action act = null)
	{
		if (instance == null)
		{
			return;
		}

		// The mask is shown for both directions. When hiding, the OUT animation's completion turns
		// it off again.
		ScreenMaskController.setActive(true, MaskKey);

		// Any earlier callback is dropped. If act is null, += on the null delegate leaves just the
		// close action.
		instance.callback = act;
		instance.callback += () => { SetActive(false); };

		// The object is activated even when hiding, so the OUT animation can play on it.
		instance.gameObject.SetActive(true);

		if (active == true)
		{
			// The labels are filled before the IN animation starts, so the dialog never animates
			// in with stale values.
			instance.UpdateUI();
			instance.setBool(BRINENEX_Animator_Controll.types.IN);
		}
		else
		{
			instance.setBool(BRINENEX_Animator_Controll.types.OUT, () => { ScreenMaskController.setActive(false, MaskKey); instance.gameObject.SetActive(false); }, true);
		}
	}

	void SetProfileData(UserProfile userProfile)
	{
		this._ProfileData.gameuserId = userProfile.userUid.ToString();
		this._ProfileData.nickname = userProfile.nickname;
		this._ProfileData.level = userProfile.level;
		this._ProfileData.leaguePoint = userProfile.leaguePoint;
		this._ProfileData.maxLeaguePoint = userProfile.maxLeaguePoint;
		this._ProfileData.leagueRank = userProfile.leagueRank;
		this._ProfileData.inventoryNum = userProfile.InventryNum;
		// The equipment count comes from EquipManager, not from the passed profile.
		this._ProfileData.equipmentNum = EquipManager.EquipUserDataCount();
		this._ProfileData.battleWinCnt = userProfile.battleWinCnt;
		this._ProfileData.battleLoseCnt = userProfile.battleLoseCnt;
		this._ProfileData.battleDrawCnt = userProfile.battleDrawCnt;

		// The stored value is the master index, not the user inventory ID. If no owned monster
		// matches, the field is reset to 0.
		var monsterMst = MonsterManager.JoinOfHaving().FirstOrDefault(p => p.trn.userInventoryId == userProfile.useInventoryId);
		if (monsterMst != null)
		{
			this._ProfileData.useInventoryId = int.Parse(monsterMst.mst.index);
		}
		else
		{
			this._ProfileData.useInventoryId = 0;
		}
		// Copied as is. UpdateUI uses it directly as the large Telmerio master key.
		this._ProfileData.useLargeInventoryId = userProfile.useLargeInventoryId;
		this._ProfileData.useSubPilotId = userProfile.useSubPilotId;
		this._ProfileData.titleId = userProfile.titleId;

		// These may have been hidden by a "false" flag in Attach, so they are turned back on
		// whenever a profile is set.
		if (null != _RecordButton)
		{
			_RecordButton.SetActive(true);
		}
		if (null != _PlayerId) { _PlayerId.SetActive(true); }
		if (null != _ScoreButton) { _ScoreButton.SetActive(true); }
	}
}
