/*
 * Runs one player combat character, either driven on this machine or mirrored from the network,
 * and ties its per-frame update, damage, death and respawn flow to a '|'-separated sync protocol.
 * Initialize creates the recovery intervals and the mover, and ParameterSetting builds weapon
 * stats, sub-pilot skills, roll and tolerances; both must run before UpdateMain ticks. The owning
 * instance reports changes through SendPhotonSyncData, and copies on other machines apply them in
 * ReceiveSyncData and the Sync methods, which read each payload from index 3 onward. Character
 * flags are the shared state that gates HP and gauge recovery, item use, full burst and death
 * handling.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

public class PlayerCore : CharacterCore
{
	/// <summary>
	/// 攻撃対象にできない状態: dead, leaving, down, inside a fortress or hidden in a bush.
	/// </summary>
	public const uint ATTACK_DISABLE = ChrDefine.CHRF.NOTDISCOVER;

	[SerializeField]
	private string _UseLargeTelmerioId;
	public string UseLargeTelmerioId
	{
		get { return _UseLargeTelmerioId; }
		set { _UseLargeTelmerioId = value; }
	}

	//回避用の力
	[SerializeField]
	private float mAvoidForce;
	/// <summary>
	/// Read-only from outside; only the two ParameterSetting overloads write the backing field,
	/// from avoid_force.
	/// </summary>
	public float AvoidForce
	{
		get { return mAvoidForce; }
	}

	[SerializeField]
	private PlayerMove mMove;
	/// <summary>
	/// Initialize fills this only while it is still null: the local player gets a PlayableCharMove,
	/// any other instance a PhotonMove. Several receive branches cast it back to PhotonMove, so a
	/// remote copy is expected to hold that type.
	/// </summary>
	public PlayerMove Mover
	{
		get { return mMove; }
		set { mMove = value; }
	}

    /// <summary>
    /// Sums EquipCost over the parts that are overwritten with online member data in
    /// ParameterSetting; that method adds to it without clearing it first.
    /// </summary>
    [SerializeField]
    private float mTotalCost;

    //拠点回復インターバル
	private IntervalController mBaseMastorRecovery;

    //フルバースト回復インターバル
    private IntervalController mFullBurstRecovery;

	//影エフェクト
    private ParticleController _ShadowEffect;
    /// <summary>
    /// Set by CreateShadowEffect and cleared by DestroyShadowEffect; null means no shadow effect is
    /// shown.
    /// </summary>
    public ParticleController ShadowEffect
    {
        get { return _ShadowEffect; }
    }

	//誘導線エフェクト
	private ParticleController _GuidelineEffect;

	//特別支援兵情報
	private SubPilotJoin _SubPilotInfo;
	/// <summary>
	/// Null when the sub-pilot lookup in ParameterSetting finds nothing, and ExecFullBurst then
	/// returns without acting.
	/// </summary>
	public SubPilotJoin SubPilotInfo
	{
		get { return _SubPilotInfo; }
	}

	//副隊長スキル情報
	private PassiveSkill _PassiveSkillInfo;

	//特別支援兵スキル情報
	private ActiveSkill _ActiveSkillInfo;
	/// <summary>
	/// When this is found, ParameterSetting installs a FullBurstCallBack that applies the skill's
	/// enchant.
	/// </summary>
	public ActiveSkill ActiveSkillInfo
	{
		get { return _ActiveSkillInfo; }
	}

	//ロールコントローラ
	private CharacterRollController _Roll;
	/// <summary>
	/// Added as a component only when main_roll_lv is above zero. UpdateMain, CheckSupportTime, the
	/// death coroutines, Dispose and the press handlers all use it, so those paths expect a roll
	/// level above zero.
	/// </summary>
	public CharacterRollController Roll
	{
		get { return _Roll; }
	}

	//武将スキル有効
	[SerializeField]
	private bool _HaveGeneralElement;
	public bool HaveGeneralElement
	{
		get { return _HaveGeneralElement; }
		set { _HaveGeneralElement = value; }
	}

	//使用可能回収アイテム
	private RepairItemData _RepairItem;
	/// <summary>
	/// Supplies value, r and type to UseRepairItem_From_UI, and r also sizes the range effect in
	/// ShowEffect_RepairItemRange.
	/// </summary>
	public RepairItemData RepairItem
	{
		get { return _RepairItem; }
		set { _RepairItem = value; }
	}

	// ネーム
	private string _NickName;
	public string NickName
	{
		set { _NickName = value; }
		get { return _NickName; }
	}

	//回復アイテムエフェクト
	private ParticleController RepairItemEffect;

	//副隊長のスキル
	private EnchantController _PassiveSkillEnchant;
	/// <summary>
	/// Executed once in ParameterSetting and run again by RespawnBasemaster after all enchants are
	/// removed.
	/// </summary>
	public EnchantController PassiveSkillEnchant
	{
		get { return _PassiveSkillEnchant; }
	}

	//スコア
	private ScoreController _ScoreController;
	/// <summary>
	/// Must be assigned before the character dies or updates: RespawnCoroutine counts deaths and
	/// kills through it and CheckSupportTime updates support times every frame.
	/// </summary>
	public ScoreController ScoreCtrl
	{
		set { _ScoreController = value; }
		get { return _ScoreController; }
	}

	//オンライン：Down移動中
	private bool _IsPull;
	/// <summary>
	/// Only a real change has effect. Starting a pull sets PULL_MOVE, plays the damage motion
	/// unless dead and terminates any current weapon; ending it clears the flag. UpdateMain calls
	/// PullMove every frame while this is true.
	/// </summary>
	public bool IsPull
	{
		get { return _IsPull; }
		set
		{
			if ( _IsPull == value )
			{
				return;
			}
			
			_IsPull = value;
			
			if ( _IsPull )
			{
				SetChrFlag(CHR_FLAG.PULL_MOVE);
				if ( !IsDeath )
				{
					Motion.PlayMotion(MotionTag.DAMAGE, true);
				}
				if ( CurrentWeapon != null )
				{
					CurrentWeapon.Terminate();
					CurrentWeapon = null;
				}
			}
			else
			{
				ClrChrFlag(CHR_FLAG.PULL_MOVE);
			}
		}
	}

	//オンライン：Down移動残り時間
	private float _PullLockTime;
	/// <summary>
	/// Seconds the character stays held after the bezier move ends; PullMove counts it down only
	/// once DownMoveTime has reached zero, and ends the pull when it reaches zero.
	/// </summary>
	public float PullLockTime
	{
		set { _PullLockTime = value; }
		get { return _PullLockTime; }
	}

    //キャラクターのタイプ
    public override CharacterType CharType
    {
        // Every instance reports Telmerio, which ShowPlayerDeathInformation, SyncDeath and
        // SyncSetTarget use to tell player characters apart from units, turrets and bases.
        get { return CharacterType.Telmerio; }
    }

	/**
	 * メイン処理.
	 */
	protected override void UpdateMain()
	{
		// Each frame runs the mover, the base update, HP recovery at a base, pull movement,
		// full-burst gauge recovery, the roll, support timing and finally the guideline effect.
		// The early return in the gauge block skips the roll, support timing and guideline
		// handling for the frame while the gauge is below max and the character is dead,
		// respawning or shadow-stopped.
		this.mMove.UpdateMain();

		//継承
		base.UpdateMain();

		//拠点でHP回復
		if(true == CheckChrFlag(CHR_FLAG.BASEMASTOR)
		   && MaxHitPoint != HitPoint)
		{
			// The interval only advances while BASEMASTOR is set and HP is below max. Each time it
			// fires a fixed share of MaxHitPoint is restored and truncated to int, e.g.
			// MaxHitPoint 1000 with a rate of 0.05 heals 50.
			if(true == this.mBaseMastorRecovery.UpdateTime())
			{
				this.OnRecovery((int)((float)this.MaxHitPoint * BattleDefine.BASEMASTOR_RECOVERY_TELMERIO), false);
			}
		}

		//オンライン：Pull移動
		if ( IsPull )
		{
			PullMove();
		}
		
		//フルバースト回復
		if(false == CheckChrFlag(CHR_FLAG.FULL_BURST) && this.FullBurstPoint < BattleDefine.FB_MAX_VALUE)
		{
			//何かのCHR_FLAGが立っている時は処理を抜ける
			if ( CheckChrFlag(CHR_FLAG.DEATH
				| CHR_FLAG.RESPAWN
			    | CHR_FLAG.SHADOW_STOP) )
			{
				// This return leaves UpdateMain entirely, not only the gauge block, so everything
				// below is skipped for this frame.
				return;
			}
			else
			{
				if(this.mFullBurstRecovery.UpdateTime())
				{
					// Adds CHARGE_FB_TIME points each time the gauge interval fires; the interval
					// does not advance while full burst is active or the gauge is full.
					this.OnRecoveryFB(BattleDefine.CHARGE_FB_TIME, false);
				}
			}
		}
		
		//ロール更新
		this._Roll.UpdateMain();

		CheckSupportTime();

		//オンライン：戦闘・一時停止中、誘導線を表示
		if ( BattleProcessController.IsBattleMain
		    || BattleSystemManager.IsPause )
		{
			// The guideline is created lazily during battle or pause. CreateGuideLine ignores
			// non-player instances, so for them this check repeats each frame without creating
			// anything.
			if ( _GuidelineEffect == null )
			{
				CreateGuideLine();
			}
		}
		else
		{
			//バトル終了時、誘導線を非表示
			if ( _GuidelineEffect != null )
			{
				// Outside battle and pause the guideline is stopped and its reference dropped, so
				// it is created again if battle or pause resumes.
				_GuidelineEffect.StopImmediate();
				_GuidelineEffect = null;
			}
		}
		
		return;
	}

    /**
     * 初期化.
     */
    public override void Initialize()
    {
        //継承
        base.Initialize();

		//拠点回復インターバル
		this.mBaseMastorRecovery = new IntervalController();
		// Both intervals are created here, so UpdateMain must not run before Initialize or these
		// fields are null.
		this.mBaseMastorRecovery.Interval = BattleDefine.HP_RECOVERY_INTERVAL;

        //フルバースト回復インターバル
        this.mFullBurstRecovery = new IntervalController();
        this.mFullBurstRecovery.Interval = BattleDefine.FB_RECOVERY_INTERVAL;

        //移動コントローラ初期化
		if(this.mMove == null)
		{
			if(this.IsPlayer)
			{
				// A mover already assigned in the inspector is kept as is; otherwise the type
				// depends on whether this instance is the player.
				this.mMove = this.gameObject.GetComponentSafe<PlayableCharMove>();
			}
			else
			{
				this.mMove = this.gameObject.GetComponentSafe<PhotonMove>();
			}
		}

		// IS_INITIALIZE is set only after the base initialization, the intervals and the mover are
		// in place.
		SetChrFlag(CHR_FLAG.IS_INITIALIZE);

		return;
    }

    /**
     * ダメージ処理.
     * @param core        誰から攻撃されたか
     * @param damage      攻撃のデータ
     * @param _vec        吹き飛ばし方向
     * @param _downpoint  0以上なら、ダウンゲージの増減を行う。
     * @param multiHit    多段ヒットか？
     * @oaran rev         視点変更の場合、コリジョンとして受け取らない
     */
    public override void OnDamage( CharacterCore core, WeaponBase damage, Vector3 _vec, int _downpoint = 0, bool multiHit = false, bool rev = false )
    {
        // ダウンするか？
        bool _down = false;
        // Down is predicted before the base call changes DownResistance: it is true when the
        // CANTAKE_DAMAGE and SUPER_ARMOR check is false and the added points reach the maximum,
        // e.g. resistance 80 plus downpoint 25 gives 105, which reaches a max of 100.
        if ( !CheckChrFlag(CHR_FLAG.CANTAKE_DAMAGE|CHR_FLAG.SUPER_ARMOR) && ( DownResistance + _downpoint >= MaxDownResistance ) )
        {
            _down = true;
        }

        // 元の処理
        base.OnDamage( core, damage, _vec, _downpoint, multiHit, rev );

        // Only the machine owning this character applies the attacker weapon's enchant, and only
        // when the hit left HP above zero. It then sends the attacker ID, the weapon index and the
        // down result so other machines rebuild the same enchant in the ExecuteEnchant receive
        // branch.
        if (IsNetCommunicateSelfPlayer() && damage.Enchant != null && this.HitPoint > 0)
        {
            damage.Enchant.SetTarget(this, _down);  // ターゲットセット
            damage.Enchant.ExecuteEnchant();        // エンチャント生成
            
            var core_id = core.UniqueID;                    // 与えた相手ID
            int weapon_index = damage.Index;              // 与えた武器ID
            // 送信処理
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.ExecuteEnchant,
                               core_id, weapon_index, _down
                              );
        }
    }

	/// <summary>
	/// パラメータ設定.
	/// </summary>
	/// <param name="_type">Type.</param>
	public override void ParameterSetting(MstMonster mstData)
	{
		// The attack setting key is the first four characters of model_id, so model_id must be at
		// least four characters long or Substring throws. The lookup happens before the base
		// parameter setup runs.
		AttackSetting = ILoadJsonUserDefault<AttackSetting>.GetInstance().Get(mstData.model_id.Substring(0, 4));
		
		base.ParameterSetting(mstData);

		mAvoidForce = mstData.avoid_force;
		
		return;
	}

    /// <summary>
    /// パラメータ設定.
    /// </summary>
    public override void ParameterSetting( CharacterSetting setting )
    {
        // Without a setting or equipment IDs nothing is configured at all, not even the base
        // parameters, the sub-pilot or the roll.
        if ( setting == null
			|| setting.equipIds == null )
        {
            return;
        }

		AttackSetting = ILoadJsonUserDefault<AttackSetting>.GetInstance().Get(setting.model_id.Substring(0, 4));

        string equip_id;
        WeaponStatus prefab_param;
        // Holds up to three prepared weapon statuses, indexed like equipIds; slots that are
        // skipped stay null. equipIds is expected to have at most three entries.
        WeaponStatus[] param_group = new WeaponStatus[3];
        for ( int i = 0; i < setting.equipIds.Length; ++i )
        {
            equip_id = setting.equipIds[i];
            // A null ID or "0" marks an empty equipment slot, and an ID unknown to the weapon
            // master is skipped too.
            if ( equip_id == null
                || equip_id == "0" )
            {
                continue;
            }

            prefab_param = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(equip_id);
            if ( prefab_param == null )
            {
                continue;
            }

            // 現状のパラメータを上書きする
            var param = new WeaponStatus(prefab_param);
            // Online, the master status is cloned and every stat is replaced with the member's
            // part data at the same index; offline the cloned master values are used unchanged.
            if( PhotonController.IsOnline && setting.MemberData.parts[i] != null )
            {
                var data = setting.MemberData.parts[i];

                param.HitPoint = data.hitPoint;
                param.Energy = data.energy;
                param.Cost = data.energyCost;
                param.BulletCount = data.bulletCnt;
                param.MagazineCount = data.magazineCnt;
                param.EnergyRecovery = data.energyRecovery;
                param.Attack = data.attack;
                param.AttackBase = data.attackB;
                param.AttackTelmerio = data.attackZ;
                param.Defence = data.defence;
                param.MovingForce = data.movingForce;
                param.SearchForce = data.searchForce;
                param.DashForce = data.dashForce;
                param.DodgeValue = data.dodgeValue;
                param.EquipCost = data.cost;
                param.DurationCost = data.durationCost;
                param.LifeTime = data.lifeTime;
                param.subA = data.subA;
                param.subB = data.subB;
                param.subC = data.subC;
                param.subD = data.subD;
                param.subE = data.subE;

                // Total cost grows only for online parts. CharaRate takes the parameters of the
                // first BattleConfig EquipSpDamage entry whose equipId matches, or the default
                // value when none match.
                this.mTotalCost += param.EquipCost;

                // チーム倍率有
                param.CharaRate = SingletonByMonoBehaviour<BattleConfig>.Instance.EquipSpDamage
                    .Where( e => e.equipId == data.equipId ).Select( e => e.parameters ).FirstOrDefault();
            }                
            param_group[i] = param;
            // Each prepared status is handed to the setting here, before base.ParameterSetting
            // runs further down.
            setting.ReflectionWeaponStatus( param );
        }

        base.ParameterSetting( setting );
        mAvoidForce = setting.avoid_force;

        // Online uses the member's sub-pilot ID, offline the debug sub-pilot ID from the setting.
        int ssp_id = PhotonController.IsOnline ? setting.MemberData.subPilotId : setting.debugsubpilotid;
        _SubPilotInfo = SubPilotUserDataGetter.GetJoinData(ssp_id);
        // When member data exists, the join data gets new user data whose status comes from
        // subPilotExlv; that status forms part of both skill keys below.
        if ( setting != null
             && setting.MemberData != null
             && _SubPilotInfo != null )
        {
                // オンライン用ユーザーデータをセット
            _SubPilotInfo.User          = new SubPilotUserData();
            _SubPilotInfo.User.mstId    = ssp_id;
            _SubPilotInfo.User.status   = setting.MemberData.subPilotExlv;
        }

        //副隊長
        if ( _SubPilotInfo == null
             || _SubPilotInfo.Mst == null )
        {
            // Without sub-pilot master data neither skill is loaded, so no passive enchant and no
            // full-burst callback are installed.
            Debug.LogError( "SubPilot Data Not Found..." );
        }
        else
        {
            //パッシブ
            _PassiveSkillInfo = ILoadJsonUserDefault<PassiveSkill>.GetInstance().Get(
                "{0}_{1:00}".Replacement(_SubPilotInfo.Mst.passive_skill_id, _SubPilotInfo.User.status) );

            // The passive key combines the passive skill ID with the sub-pilot status; an unknown
            // key leaves the passive enchant unset.
            if ( _PassiveSkillInfo != null )
            {
                // The passive enchant runs once here with SkipContinuation set and is kept so
                // RespawnBasemaster can run it again.
                _PassiveSkillEnchant = new EnchantController();
                _PassiveSkillEnchant.SkipContinuation = true;
                MstEnchant enchant = ILoadJsonUserDefault<MstEnchant>.GetInstance().Get(_PassiveSkillInfo.enchant_id);
                _PassiveSkillEnchant.Initailize( this, enchant );
                _PassiveSkillEnchant.ExecuteEnchant();
            }
            
            //アクティブ
            _ActiveSkillInfo = ILoadJsonUserDefault<ActiveSkill>.GetInstance().Get(
                "{0}_{1:00}".Replacement(_SubPilotInfo.Mst.active_skill_id, _SubPilotInfo.User.status) );
            if ( _ActiveSkillInfo != null )
            {
                // The callback is only stored here; it builds a new enchant controller each time
                // it is invoked. In a tutorial with a TutorialFullBurst ID, that tutorial enchant
                // replaces the active skill's one.
                FullBurstCallBack = () =>
                {
                    EnchantController fb_enchant = new EnchantController();
                    MstEnchant mst_fb_enchant = ILoadJsonUserDefault<MstEnchant>.GetInstance().Get(_ActiveSkillInfo.enchant_id);
                    if ( SingletonByMonoBehaviour<TutorialSystemManager>.HasInstance()
                         && SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialFullBurst != null )
                    {
                        mst_fb_enchant = ILoadJsonUserDefault<MstEnchant>.GetInstance().Get(SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialFullBurst);
                    }

                    // A missing master entry means the callback applies no enchant.
                    if ( mst_fb_enchant != null )
                    {
                        fb_enchant.Initailize( this, mst_fb_enchant );
                        fb_enchant.ExecuteEnchant();
                    }
                };
            }
        }

        // With a roll level of zero or less the method stops here, so no roll component, no
        // weapons, no roll setting and no tolerances are created.
        if ( setting.main_roll_lv <= 0 )
        {
            return;
        }

		//ロール
		this._Roll = this.gameObject.AddComponent<CharacterRollController>();
		// The roll is initialized before the weapons are created from the prepared statuses.
		this._Roll.Initailize( this, setting.main_roll, setting.main_roll_lv );
		// All three slots are passed to CreateWeapon, including ones left null for empty
		// equipment.
		for ( int i = 0; i < param_group.Length; i++ )
		{
			this.CreateWeapon( param_group[i], 0 ); 
		}

		string roll_id = null;
        // The roll setting key pairs a fixed index per roll (Fighter 0, Destroyer 1, Commander 2,
        // Supporters 3) with the roll level, e.g. a Commander at level 2 uses index 2 with level
        // 2. Any other roll loads no roll setting.
        switch ( this._Roll.Roll )
        {
            case ChrDefine.ChrRoll.Fighter:
                roll_id = "{0}_{1}".Replacement(0, setting.main_roll_lv);
                break;
            case ChrDefine.ChrRoll.Destroyer:
                roll_id = "{0}_{1}".Replacement(1, setting.main_roll_lv);
                break;
            case ChrDefine.ChrRoll.Commander:
                roll_id = "{0}_{1}".Replacement(2, setting.main_roll_lv);
                break;
            case ChrDefine.ChrRoll.Supporters:
                roll_id = "{0}_{1}".Replacement(3, setting.main_roll_lv);
                break;
            default:
                roll_id = null;
                break;
        }


        if ( roll_id != null )
        {
            CharacterRollSetting = ILoadJsonUserDefault<CharacterRollSetting>.GetInstance().Get( roll_id );
        }

		//拠点効果
		if ( !setting.tolerance.IsNullOrEmpty() )
		{
			// tolerance is a comma-separated ID list; empty items such as the middle one in "a,,b"
			// are skipped, unknown IDs are ignored and each found entry is added to Status as an
			// eternity tolerance.
			string[] tolerance_id = setting.tolerance.Split(',');
            foreach ( string id in tolerance_id )
            {
                if ( id.IsNullOrEmpty() )
                {
                    continue;
                }

                MstTolerance mstTolerance = ILoadJsonUserDefault<MstTolerance>.GetInstance().Get( id );
                if ( mstTolerance != null )
                {
                    Status.AddEternityTolerance( mstTolerance );
                }
            }
		}
    }

	private void OnRecoveryFB_Team( int _value )
	{
		// Gives the same full-burst points to every non-null member of this character's team
		// except this instance.
		PlayerCore[] cores = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList( this.OwnTeam );
		for( int i = 0; i < cores.Length; ++ i )
		{
			if( cores[i] == null )
			{
				continue;
			}
			//自分は除外
			if(cores[i].Equals(this))
			{
				continue;
			}
			cores[i].OnRecoveryFB( _value, false );
		}
	}

    public void ShowPlayerDeathInformation()
    {
        // Only online. The message key ends in Enemy or Friend depending on whether this character
        // is on the local player's team, and names fall back to "????" when member data is
        // missing.
        if (!PhotonController.IsOnline)
        {
            return;
        }
        UIViewByInformation info = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByInformation>();

        string teammssageKey = (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam != this.OwnTeam) ? "Enemy" : "Friend";
        string deathName = "????";
        string killerName = "????";

        BattleMemberData data = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberData((int)this.UniqueID);
        if (data != null)
        {
            deathName = data.nickname;
        }

        // The killer name is used only when the last attacker is a player character; deaths from
        // anything else use the plain death message with one name.
        if (this.LastAttacker != null && this.LastAttacker.CharType == CharacterType.Telmerio)
        {
            data = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberData((int)this.LastAttacker.UniqueID);
            if (data != null)
            {
                killerName = data.nickname;
            }
            info.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "TelmerioKilled." + teammssageKey, killerName, deathName);
        }
        else
        {
            info.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "TelmerioDeath." + teammssageKey, deathName);
        }
        // The panel team is set to Republic here whatever the teams involved.
        info.ShowTeam = ChrDefine.UnitTeam.Republic;
        info.SetActive(true);
    }

    /// <summary>
    /// ダウン判定を行う
    /// </summary>
    protected override void CheckDown( int damage )
    {
        // Unlike the prediction in OnDamage, the damage is added here unconditionally. On reaching
        // the maximum the character goes down, stays invincible for the down time plus the revive
        // time, and sends MoveStop; the Down message is sent only while DownMoveTime is not
        // positive.
        this.DownResistance += damage;
        if( this.DownResistance >= this.MaxDownResistance )
        {
            this.OnDown(ChrDefine.DOWN_DURATION_TIME);
            this.SetInvincibleTime( ChrDefine.DOWN_DURATION_TIME + BattleDefine.REVIVE_INVINCIBLE_TIME );
            SendPhotonSyncData( PhotonSyncObject.SyncDataType.MoveStop );
            if( DownMoveTime <= 0.0f )
            {
                SendPhotonSyncData( PhotonSyncObject.SyncDataType.Down );
            }
        }
    }

	/**
	 * HPオーバー時の死亡コルーチン.
	 */
	protected override IEnumerator DeathCoroutine(bool playAnime)
	{
		//死亡後はコルーチン処理を行わない
		if(this.CheckChrFlag(CHR_FLAG.DEATH)) yield break;

        //死亡
		SetChrFlag(CHR_FLAG.DEATH);

		// The DEATH flag set above makes any later call exit at the top. The current weapon is
		// terminated, the death motion plays only when playAnime is true, roll enchants are
		// invalidated, and the coroutine then waits on RespawnCoroutine.
		if ( null != this.CurrentWeapon )
		{
			this.CurrentWeapon.Terminate();
			this.CurrentWeapon = null;
		}

		if(true == playAnime)
		{
			Motion.StopMotionAll();
			this.Motion.PlayMotion(MotionTag.DEATH, true);
		}
		this.Roll.InvalidEnchant();

		//リスポーンコルーチンを開始
		yield return this.RespawnCoroutine();
	}

	/**
	 * HPオーバー時の死亡コルーチン(終了フロー用).
	 */
	protected override IEnumerator DeathCoroutineToRetry(bool playAnime)
	{
		//死亡後はコルーチン処理を行わない
		if(this.CheckChrFlag(CHR_FLAG.DEATH)) yield break;

        //死亡
		SetChrFlag(CHR_FLAG.DEATH);
		
		// Performs the same steps as DeathCoroutine: the DEATH guard, weapon termination, optional
		// death motion, roll enchant invalidation, then RespawnCoroutine.
		if ( null != this.CurrentWeapon)
		{
			this.CurrentWeapon.Terminate();
			this.CurrentWeapon = null;
		}
		
		if(true == playAnime)
		{
			Motion.StopMotionAll();
			this.Motion.PlayMotion(MotionTag.DEATH, true);
		}
		this.Roll.InvalidEnchant();
		
		//リスポーンコルーチンを開始
		yield return this.RespawnCoroutine();
	}

    /**
     * ダメージコルーチン.
     * @param multiHit 多段ヒットか？
     */
    protected override IEnumerator DamageCoroutine( bool multiHit )
    {
        // 途中休止コルーチン漏れ対策
        if ( !this || !this.gameObject.activeInHierarchy )
        {
            // !this is true for a destroyed Unity object, so both a destroyed and an inactive
            // character end the coroutine before touching any state.
            yield break;   // 何もせず処理抜け
        }       

        // For the local player's character, a shown navigation marker is released on every hit,
        // including multi-hits and fatal ones.
        if (this.Equals(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar))
        {
            if (SingletonByMonoBehaviour<GeneralRootController>.Instance.IsNavigationShow)
            {
                SingletonByMonoBehaviour<GeneralRootController>.Instance.ReleaseNavigationMarkerInfo();
            }
        }

        if (this.IsDeath == true || this.HitPoint <= 0)
        {
			// HP is clamped to zero. Only the owning machine starts death: the death motion is
			// skipped while invincible, then the death event is raised and a Death message sent so
			// remote copies run SyncDeath.
			this.HitPoint = 0;

			//自分だけ処理
			if(false == this.IsNetCommunicateSelfPlayer()) yield break;

			if( !CheckChrFlag(CHR_FLAG.INVINCIBLE) )
			{
				base.StartCoroutine(DeathCoroutine(true));
			}
			else
			{
				base.StartCoroutine(DeathCoroutine(false));
			}
			// 死亡イベントを発行
			Event.Raise<CharacterDeathEvent>(e => {});

			//死亡
			SendPhotonSyncData(PhotonSyncObject.SyncDataType.Death );
            yield break;
        }

        // 複数ヒットの場合は以下処理を行わない
        if ( !multiHit )
        {
            //ボルカ探索中断
            if ( !PhotonController.IsOnline
                 || IsNetCommunicateSelfPlayer() )
            {
                // Offline, or on the owning machine, any single hit calls ReturnCancel on the
                // UIViewByReturnMaster view.
                SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByReturnMaster>().ReturnCancel();
            }
            //攻撃を受けた瞬間のイベントを発行
            Event.Raise<CharacterDamageEvent>(e => {});

            //ダウン中か？
            if ( this.CheckChrFlag(CHR_FLAG.INVINCIBLE) )
            {
                // Both branches end here without further effect; multi-hits skip the ReturnCancel
                // call and the damage event entirely.
                yield break;   // 何もせず処理抜け
            }
        }
        else
        {
            // NOP : ヒットストップ、SE、VFX、モーションを行わない
            yield break;   // 何もせず処理抜け
        }
    }

	/**
	 * リスポーンコルーチン.
	 */
	protected override IEnumerator RespawnCoroutine()
	{
		// Runs on every machine that processes the death: the death is counted, and the kill is
		// credited to the last attacker when it is found as a registered player.
		this.ScoreCtrl.AddDeathCount();

		if ( null != this.LastAttacker )
		{
			PlayerCore killPlayer = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(this.LastAttacker.UniqueID);
			
			if ( null != killPlayer )
			{
				killPlayer.ScoreCtrl.AddKillZoidCount();
			}
		}
		
		if ( this.IsNetCommunicateSelfPlayer() )
		{
			SingletonByMonoBehaviour<BattleScoreManager>.Instance.CountUpDestroyedPlayer( this.HostileTeam );
		}

		// The dying character gains CHARGE_FB_TELMERIO_DEAD_MINE gauge points, and the bezier,
		// down-move time and pull are cleared so a respawned character does not continue an old
		// move.
		this.OnRecoveryFB( BattleDefine.CHARGE_FB_TELMERIO_DEAD_MINE );
		
		DownMoveBezier.ClearControl();
		DownMoveTime = 0.0f;
		IsPull = false;

		//自拠点のみフルバーストゲージ回復
		if (true == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam.Equals(this.OwnTeam))
		{
			// Teammates gain CHARGE_FB_TELMERIO_DEAD only when the dead character is on the local
			// player's team.
			this.OnRecoveryFB_Team( BattleDefine.CHARGE_FB_TELMERIO_DEAD );
		}

		// インフォーメーション（権限ユーザー以外）
		if(false == this.IsPlayer)
		{
			// Death notices are shown for every character except the local player.
			this.ShowPlayerDeathInformation();
		}

		//リスポーン待ち
		this.SetChrFlag(CHR_FLAG.RESPAWN);

		// シングルプレイ：権限ユーザー（常に１マシンが権限を持っている）
		// マルチプレイ：自分のキャラクターが権限ユーザーだった場合
		if(this.IsPlayer)
		{
			// RESPAWN, set just above, stays set until RespawnBasemaster clears it and meanwhile
			// blocks gauge recovery, item use and full burst. The local player respawns through
			// the respawn UI, so the coroutine ends here.
			UIViewByRespawnPlayer respawn = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByRespawnPlayer>();
			respawn.SetActive(true);
			yield break;
		}

		// For other characters only the destroy tutorial respawns them here: its break count
		// rises, AI attack and target search are disabled, and after five seconds
		// RespawnBasemaster(true) runs.
		if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle
		    && SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.DESTROY_TELMERIO)
		{
			//ゾイド破壊でクリアするチュートリアルの時
			SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount += 1;

			CharacterAIAttack aiFre = this.gameObject.GetComponent<CharacterAIAttack>();
			if(aiFre != null)
			{
				aiFre.enabled = false;
			}
			CharacterAISearchTarget aiSear = this.gameObject.GetComponent<CharacterAISearchTarget>();
			if(aiSear != null)
			{
				aiSear.enabled = false;
			}
			yield return new WaitForSeconds(5.0f);

			//リスポーンさせる
			this.RespawnBasemaster(true);
		}

        yield break;
	}

	/**
	 * 副隊長パッシブの効果を発動.
	 */
	private void ExecutePassiveSkill()
	{
	}
	/// <summary>
	/// チームタグセット
	/// </summary>
	public void SetTeamTag()
	{
		// The GameObject name must parse as an integer or int.Parse throws. Odd IDs join Republic
		// and even IDs Empire, e.g. "3" gives Republic and "4" Empire.
		int id = int.Parse(this.name);
		// 日本で言うと○と×
		if ((id % 2) != 0)
		{
			this.OwnTeam = ChrDefine.UnitTeam.Republic;	//共和国
		}
		else
		{
			this.OwnTeam = ChrDefine.UnitTeam.Empire;	//帝国
		}
	}

    /// <summary>
    /// 回復アイテム使用判定
    /// </summary>
    public void UseRecoveryItem( int _point = 0, float _r = 0, string _type = "", bool rev = false )
    {
        //     機体破壊中
        if ( CheckChrFlag(CHR_FLAG.DEATH
             | CHR_FLAG.RESPAWN
             | CHR_FLAG.SHADOW_STOP) )
			 {
				 return;
			 }

        //     アイテムを保持しているか？
        if ( this.RepaierItemCnt <= 0 )
        {
            // Uses are counted against RepaierItemCnt: with 2 items the first two calls proceed
            // and the third returns at the next check.
            return;
        }

        //     アイテムを使用してしまったか？
        if ( this.UseRepaierItemCnt >= this.RepaierItemCnt )
        {
            return;
        }

        //     使用回数を１カウント進める
        this.UseRepaierItemCnt++;

        // _type must name a RepairItemType member or Enum.Parse throws; by then the use counter
        // has already advanced.
        LoadJsons_StartBattle.RepairItemType type = (LoadJsons_StartBattle.RepairItemType)System.Enum.Parse(typeof(LoadJsons_StartBattle.RepairItemType), _type);

        // Sets the shared range that IsTargetInRange checks below.
        FindRangeInTargetController.Range = _r;	// 回復可能範囲

        //     範囲内の味方を回復させる
        PlayerCore[] friendly_group = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList( this.OwnTeam );
        // The user is part of its own team list and is not excluded, so it is healed too when
        // IsTargetInRange accepts it.
        foreach (PlayerCore target in friendly_group)
        {
            if ( target == null )
            {
                continue;
            }
            // 破壊中は除外
            if ( target.CheckChrFlag(CHR_FLAG.DEATH
                 | CHR_FLAG.RESPAWN
                 | CHR_FLAG.SHADOW_STOP) )
			{
                continue;
            }

            // 対象者を判別
            if ( FindRangeInTargetController.IsTargetInRange( this.gameObject.transform.position, target.gameObject ) )
            {
                int sendValue = _point;
                // パーセンテージ回復の場合
                if ( type == LoadJsons_StartBattle.RepairItemType.percent )
                {
                    // Percent type, e.g. MaxHitPoint 1200 and _point 25 give (int)(1200 × 0.25) =
                    // 300; any other type adds _point as is.
                    sendValue = (int)( (float)target.MaxHitPoint * ((float)_point * 0.01f) );
                }
                // 回復・最大HP越えない
                target.HitPoint += sendValue;
                // HP is capped at MaxHitPoint after adding. The effect name uses the first four
                // characters of this character's Name, so Remove(4) throws on a shorter name.
                if ( target.HitPoint >= target.MaxHitPoint )
                {
                    target.HitPoint = target.MaxHitPoint;
                }

                // 回復エフェクト
                ParticleManager.View( target.gameObject, "EHC_Recovery_{0}".Replacement( this.Name.Remove(4) ) );
            }
        }

        //     送信する場合
        if ( !rev )
        {
            return;
        }
        // rev marks a local use: UseRepairItem_From_UI passes true and sends the item parameters,
        // while the receive branch passes false so a remote use is applied without being sent
        // again.
        this.SendPhotonSyncData( PhotonSyncObject.SyncDataType.UseRecoveryItem
            , _point, _r, _type);
    }

    /// <summary>
    /// リペアアイテムの範囲表示
    /// </summary>
    public void ShowEffect_RepairItemRange()
    {
        // Shown only while unused items remain, and created once; later calls keep the existing
        // effect.
        if ( this.RepaierItemCnt <= 0 )
        {
            return;
        }
        if ( this.UseRepaierItemCnt >= this.RepaierItemCnt )
        {
            return;
        }

        //エフェクトを表示
        if ( RepairItemEffect == null )
        {
            RepairItemEffect = ParticleManager.View( this.gameObject, "EHC_RepairGuide" );
            RepairItemEffect.INAnimeName = "IN";
            RepairItemEffect.OUTAnimeName = null;
            RepairItemEffect.UseAnimator = true;
            // Scale uses twice the item radius on x and z, e.g. r 5 gives 10.
            float rct_r = this.RepairItem.r * 2;   // エフェクトで見やすくしたい
            RepairItemEffect.OffsetScale = new Vector3( rct_r, 0.0f, rct_r );
        }
    }

    /// <summary>
    /// リペアアイテムの範囲非表示
    /// </summary>
    public void HideEffect_RepairItemRange()
    {
        if ( RepairItemEffect != null )
        {
            RepairItemEffect.StopImmediate();
            RepairItemEffect = null;
        }
    }

    /// <summary>
    /// リペアアイテム使用
    /// </summary>
    public void UseRepairItem_From_UI()
    {
        // The item is used only while the range effect is showing, so ShowEffect_RepairItemRange
        // must run first; the effect is hidden before the item is applied.
        if ( RepairItemEffect == null )
        {
            return;
        }

        HideEffect_RepairItemRange();
        UseRecoveryItem( this.RepairItem.value, this.RepairItem.r, this.RepairItem.type, true );
    }

    private void OnPress( bool _press )
    {
        // Handled only during an unfinished battle, after the camera finishes, and for the local
        // player's character; a press shows the roll range and a release hides it and may start
        // full burst.
        if( !SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() ) return;
		if( BattleSystemManager.IsBattleFinish) return;
        // プレイヤーのみ（ロックオンカーソル処理）
        if ( !CameraController.IsFinish )
        {
            return;
        }
        
        // プレイヤーのみ
        if ( this != SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar )
        {
            return;
        }
		
        
        if ( _press )
        {
            OnPressMethod();
        }
        else
        {
            OnReleseMethod();
        }
    }

	public void OnPressMethod()
	{
		// Only Commander and Supporters rolls have a range particle to show or hide.
		if ( this.Roll.Roll == ChrDefine.ChrRoll.Commander || this.Roll.Roll == ChrDefine.ChrRoll.Supporters )
		{
			this.Roll.ShowParticle();
		}
	}

	public void OnReleseMethod(bool _showroll = false)
	{
		if ( this.Roll.Roll == ChrDefine.ChrRoll.Commander || this.Roll.Roll == ChrDefine.ChrRoll.Supporters )
		{
			this.Roll.HideParticle();
		}		

		// The particle is hidden before the camera and _showroll checks, so every release hides
		// it; with _showroll true no full burst is attempted.
		if ( !CameraController.IsFinish )
		{
			return;
		}

		if(_showroll)
		{
			return;
		}

		//MSG1-329対応 クールタイムに関する問題
		//ボタンにカーソルが当たっていればフルバーストしないようにする
		if (FieldInterface.getInstance() != null)
		{
            //クールタイムもみる
            if ( FieldInterface.getInstance().OnClick_From_PlayerCore(true) ) return;

			// A true result from OnClick_From_PlayerCore(true) ends the release above. Full burst
			// then needs a full gauge and none of the listed flags on the local player's
			// character; online, MoveStop is sent before ExecuteFullBurst.
			if ( FullBurstPoint == BattleDefine.FB_MAX_VALUE
			    && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(CHR_FLAG.MAP_PAUSE_LAYOUT
			         | CHR_FLAG.CONDITION
			         | CHR_FLAG.PLAYABLE_STOP
			         | CHR_FLAG.RESPAWN
			         | CHR_FLAG.DEATH
			         | CHR_FLAG.INVINCIBLE
			         | CHR_FLAG.PULL_MOVE
			         | CHR_FLAG.SHADOW_STOP) == false)
			{
				this.ExecFullBurst();
				if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
				{
					SendPhotonSyncData(PhotonSyncObject.SyncDataType.MoveStop);
					SendPhotonSyncData(PhotonSyncObject.SyncDataType.ExecuteFullBurst);
				}
			}
		}
	}

    [ContextMenu( "ExecFullBurst" )]
    public void ExecFullBurst()
    {
        // Returns when full burst is already active, under PARTICLE_LIMIT, or without sub-pilot
        // info. The gauge is checked by the callers, not here.
        if (CheckChrFlag(CHR_FLAG.FULL_BURST))
        {
            return;
        }

        if (this.CheckChrFlag(CHR_FLAG.PARTICLE_LIMIT))
        {
            return;
        }

        //特別支援兵情報が無ければ発動しない
        if (_SubPilotInfo == null)
        {
            return;
        }
        
        if ( this.FullBurstParticle != null )
        {
            // A running full-burst particle is stopped, and the reference is cleared in the stop
            // callback.
            this.FullBurstParticle.StopSafe( () => { this.FullBurstParticle = null; } );
        }

        // The HOWL motion plays on every machine; the sound and the cut-in run only for the local
        // player's character.
        this.Motion.PlayMotion( MotionTag.HOWL, true );

        // EXゲージ使用アクション : SoundDefine.cs
        if ( SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Equals(this) )
        {
            SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, "BTL_ACTIVE_SKILL_USE");
            //カットイン表示
            UIViewByFullBurstCutin cutin = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByFullBurstCutin>();
            cutin.Exec();
        }
    }

    /// <summary>
    /// オンライン受信専用
    /// </summary>
    public void ExecFullBurstSync()
    {
        //同期フラグを立てる
        if(!CheckChrFlag(CHR_FLAG.FULL_BURST_SYNC))
		{
			// The receive path marks FULL_BURST_SYNC before running the same execution;
			// ResetFullBurst clears the flag again.
			SetChrFlag(CHR_FLAG.FULL_BURST_SYNC);
		}

        ExecFullBurst();
    }

    /// <summary>
    /// フルバースト終了時のリセット関数
    /// </summary>
    public void ResetFullBurst()
    {
        // Stops any full-burst particle at once and clears FULL_BURST_SYNC; Dispose calls this
        // during teardown.
        if ( this.FullBurstParticle != null )
        {
            this.FullBurstParticle.StopImmediate();
            this.FullBurstParticle = null;
        }

        ClrChrFlag(CHR_FLAG.FULL_BURST_SYNC);
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Dispose()
    {
		// Tears down the current weapon, the guideline, the full-burst state and the shadow, then
		// the roll, invincibility, the repair range effect and every enchant.
		if ( null != this.CurrentWeapon )
		{
			this.CurrentWeapon.Terminate();
			this.CurrentWeapon = null;
		}

        if (_GuidelineEffect != null)
        {
            this._GuidelineEffect.StopImmediate();
            this._GuidelineEffect = null;
        }

        //フルバースト中ならフルバースト終了時の処理を呼ぶように
        this.ResetFullBurst();

        this.DestroyShadowEffect();

        //ロールが破棄される前に無敵状態を解除する
		this._Roll.OnDisable();
		this.Shader.DisableInvincible();
		this.HideEffect_RepairItemRange();
		this.Status.RemoveEnchantAll();
    }

	/// <summary>
	/// 拠点に帰還する
	/// </summary>
	/// <param name="_invincible_time">無敵時間.</param>
	/// <param name="rev">Rev.</param>
	public void ReturnBaseMaster( float _invincible_time=0.0f, bool rev = false )
	{
		// Only the owner or a received call (rev true) proceeds, and only the owner sends the
		// result, so a received call is not sent again.
		if(false == IsNetCommunicateSelfPlayer() && false == rev) return;

		if ( this.CurrentWeapon != null )
		{
			this.CurrentWeapon.Terminate();
			this.CurrentWeapon = null;
		}
		// 拠点帰還時に指定時間無敵にする
		if ( _invincible_time > 0.0f )
		{
			this.SetInvincibleTime( _invincible_time );
		}
		// The position comes from the team's respawn point; Republic faces yaw 180 and Empire yaw
		// 0.
		this.gameObject.transform.position = FieldInterface.getInstance().GetRespawnPosition(OwnTeam);
		if(OwnTeam == ChrDefine.UnitTeam.Republic)
		{
			gameObject.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		}
		else
		{
			gameObject.transform.eulerAngles = Vector3.zero;
		}

		if(IsNetCommunicateSelfPlayer())
		{
			this.SendPhotonSyncData(PhotonSyncObject.SyncDataType.ReturnBaseMaster, _invincible_time);
		}
	}

	/// <summary>
	/// リスポーンします.
	/// </summary>
	public void RespawnBasemaster(bool rev = false)
	{
		// オンライン：本体以外はリスポーンさせない
		if(!rev)
		{
			// Offline any call respawns; online only the owner or a received call (rev true) does.
			if(PhotonController.IsOnline)
			{
				if(false == IsNetCommunicateSelfPlayer()) return;
			}
		}

		// リスポーンしたでイベント発火
		Event.Raise<CharacterRespawnEvent>(e => {});

		// リスポーンフラグを戻す
		this.ClrChrFlag(CHR_FLAG.RESPAWN);

		// リスポーン
		SetInvincibleTime(BattleDefine.REVIVE_INVINCIBLE_TIME);     // リスポーン時にHPが回復しないので、ダメージを受けないように
		// Same placement as ReturnBaseMaster: team respawn point, Republic at yaw 180 and Empire
		// at yaw 0.
		this.gameObject.transform.position = FieldInterface.getInstance().GetRespawnPosition(OwnTeam);
		if(OwnTeam == ChrDefine.UnitTeam.Republic)
		{
			gameObject.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		}
		else
		{
			gameObject.transform.eulerAngles = Vector3.zero;
		}
		// HP回復処理
		this.HitPoint = this.MaxHitPoint;
		if ( this.HitPoint >= this.MaxHitPoint )
		{
			this.HitPoint = this.MaxHitPoint;
		}
        ParticleManager.View( this.gameObject, "EHC_Respawn" );

		// エンチャント処理を消しておく
		this.Status.RemoveEnchantAll();

		//モーション停止
		this.Motion.StopMotionAll();

		// デス解除
		this.ClrChrFlag(CHR_FLAG.DEATH);

        //    パッシブスキル再発動
		if ( this._PassiveSkillEnchant != null )
		{
			// The passive enchant is run again after RemoveEnchantAll above removed all enchants.
			this._PassiveSkillEnchant.ExecuteEnchant();
		}

		// A friendly respawn notice is shown for characters other than the local player that are
		// on the local player's team.
		if(false == this.IsPlayer && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == this.OwnTeam)
		{
            UIViewByInformation info = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByInformation>();
            info.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "TelmerioRespawn.Friend");
            info.SetActive(true);
        }

        // オンライン：リスポーン後、送信
		if(IsNetCommunicateSelfPlayer())
		{
			this.SendPhotonSyncData(PhotonSyncObject.SyncDataType.RespawnBaseMaster);
		}

		// In a full-burst tutorial FULL_BURST is cleared and the gauge refilled to FB_MAX_VALUE on
		// every respawn.
		if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle
		   && SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialFullBurst != null)
		{
			//フルバーストのチュートリアルの時はゲージを満タンにする
			ClrChrFlag(CHR_FLAG.FULL_BURST);
			OnRecoveryFB(BattleDefine.FB_MAX_VALUE, false);
		}
	}

	/// <summary>
	/// シャドウエフェクトを生成する。
	/// </summary>
	public void CreateShadowEffect()
	{
		// Skipped while shadow-stopped, and created at most once until DestroyShadowEffect clears
		// the reference.
		if(true == this.CheckChrFlag(CHR_FLAG.SHADOW_STOP)) return;

		if ( null != this._ShadowEffect ) return;

        this._ShadowEffect = ParticleManager.View( this.gameObject, "EHC_Shadow_{0}".Replacement( this.Name.Remove(4) ) );
	}
	
	public void CreateGuideLine()
	{
		// プレイヤーだけ表示
		if(!IsPlayer)
		{
			// Only the local player gets the guideline, and only one at a time.
			return;
		}

		if ( this._GuidelineEffect != null )
		{
			return;
		}
		
		this._GuidelineEffect = ParticleManager.View( this.gameObject, "EHC_FrontGuide" );

	}

	/// <summary>
	/// シャドウエフェクトを削除する。
	/// </summary>
	public void DestroyShadowEffect()
	{
		if ( null == this._ShadowEffect ) return;

		this._ShadowEffect.StopImmediate();
		this._ShadowEffect = null;
	}
	
	/// <summary>
    /// サポート時間の更新
	/// </summary>
	private void CheckSupportTime()
	{
		// 味方ゾイドのサポート
		if ( this.Roll.IsSupportFriendPlayers() )
		{
			// Called every frame from UpdateMain; each roll check feeds its own counter, and both
			// can count in the same frame.
			this.ScoreCtrl.UpdateSupportZoidTime(); 
		}
		
		if ( this.Roll.IsSupportFriendUnits() )
		{
			this.ScoreCtrl.UpdateSupportSoldierTime();
		}
	}

	/// <summary>
	/// オンライン：ダウン移動
	/// </summary>
	private void PullMove()
	{
		//ポーズ中は無視
		if ( BattleSystemManager.IsPause )
		{
			return;
		}

		//死亡中なら終了
		if ( IsDeath || CheckChrFlag(CHR_FLAG.INVINCIBLE) )
		{
			// Death or invincibility cancels the pull and the down move at once.
			IsPull = false;
			DownMoveTime = 0.0f;
			return;
		}
		
		//残り移動時間
		DownMoveTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

		// Once the bezier time is used up, the damage motion keeps playing while PullLockTime
		// counts down; at zero the pull ends and the final position is sent.
		if ( DownMoveTime <= 0.0f )
		{
			PullLockTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			
			Motion.PlayMotion(MotionTag.DAMAGE, true);

			if ( PullLockTime <= 0.0f )
			{
				IsPull = false;
				Motion.StopMotion(MotionTag.DAMAGE, true);

				//スタンした座標を通知
				SendPhotonSyncData(PhotonSyncObject.SyncDataType.Position);
			}
			return;
		}

        // カーブ補正
        float elapsedTime = BattleDefine.DOWN_MOVE_TIME - DownMoveTime;
        // Progress is elapsed time over DOWN_MOVE_TIME, capped at 1: with DOWN_MOVE_TIME 1.0 and
        // 0.25 left, elapsed is 0.75, so the bezier is sampled at 0.75.
        float progress = elapsedTime / BattleDefine.DOWN_MOVE_TIME;
        if( progress > 1.0f ) progress = 1.0f;

		//ベジェから位置を求める
		Vector3 desiredPos = DownMoveBezier.Get(progress);
		//壁チェック用のオフセット
		Vector3 range_offset = new Vector3(0.0f, 0.5f, 0.0f);
		//壁に当たるかどうか調べる
		Vector3 from = new Vector3( transform.position.x + range_offset.x, range_offset.y, transform.position.z + range_offset.z );
		// The wall test runs at a fixed height of 0.5 on both ends, not at the character's height,
		// and only against the field layer.
		Vector3 to = new Vector3( desiredPos.x + range_offset.x, range_offset.y, desiredPos.z + range_offset.z );
		RaycastHit rayHit;
		// Hitting a wall ends the bezier phase without moving; the lock countdown starts on the
		// next frame.
		if ( Physics.Linecast( from, to, out rayHit, ( 1 << Define._layer_Field ) ) )
		{
			DownMoveTime = 0.0f;
			return;
		}
		
		//位置を反映
		transform.position = desiredPos;
		
		//着地判定を行う
		Mover.LandingToGround( Define._layer_Field );
	}

    /// <summary>
    /// 同期用データ送信
    /// </summary>
    /// <param name="_type">Type.</param>
    /// <param name="args">Arguments.</param>
    public override void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args)
    {
        // Only the online owner sends. Each message starts with the numeric type and, in every
        // case below, the UniqueID, all '|'-separated; receivers read the first payload field at
        // index 3.
        if (!PhotonController.IsOnline)
        {
            return;
        }

        if (!IsNetCommunicateSelfPlayer())
        {
            return;
        }

        var data = new StringBuilder();
        data.Append((int)_type).Append("|");

		double x, z, y;

        // A type without a case below still sends just the type prefix.
        switch (_type)
        {
			/*
			 * 機体の座標.
			 */
			case PhotonSyncObject.SyncDataType.Position:
				// x and z go through ToRoundDown with 2 digits and yaw with 0; y is not sent, so
				// receivers keep their own height.
				data.Append(this.UniqueID).Append('|');
				x = MyUtility.ToRoundDown(this.transform.position.x, 2);
				z = MyUtility.ToRoundDown(this.transform.position.z, 2);
				data.Append(x).Append("|").Append(z).Append("|");
				y = MyUtility.ToRoundDown(this.transform.rotation.eulerAngles.y, 0);
				data.Append(y);
				break;

            /*
             * 死亡
             */
            case PhotonSyncObject.SyncDataType.Death:
                //プレイヤーIdと座標と角度を添付
                data.Append(this.UniqueID).Append("|");
                //最後に攻撃してきた相手の種類と、相手ID
                CharacterType lastCharType = CharacterType.None;
                // With no last attacker, None and 0 are sent, and SyncDeath then leaves
                // LastAttacker null.
                uint lastID = 0;
                if (this.LastAttacker != null)
                {
                    lastCharType = this.LastAttacker.CharType;
                    lastID = this.LastAttacker.UniqueID;
                }
                // Payload order is attacker type, attacker ID, x, z and yaw, which SyncDeath reads
                // from indices 3 to 7.
                data.Append(lastCharType).Append("|");
                data.Append(lastID).Append("|");
				x = MyUtility.ToRoundDown(this.transform.position.x, 2);
				z = MyUtility.ToRoundDown(this.transform.position.z, 2);
                data.Append(x).Append("|").Append(z).Append("|");
                y = MyUtility.ToRoundDown(this.transform.rotation.eulerAngles.y, 0);
                data.Append(y);
                break;

			/*
			 * 武器使用.
			 */
            case PhotonSyncObject.SyncDataType.Weapon:
                data.Append(this.UniqueID).Append("|");         //プレイヤーID

				data.Append(args[0]).Append("|");               //武装種類
                data.Append(args[1]).Append("|");               //true(発射)false(キャンセル)
				// The third field is always written, empty when missing, so x, z and yaw keep
				// fixed positions that SyncWeapon reads from index 6.
				if(args.Length > 2 && null != args[2])
				{
					data.Append(args[2]).Append("|");           //初回データ
				}
				else
				{
					data.Append(string.Empty).Append("|");      //return用ダミー
				}
				x = MyUtility.ToRoundDown(this.transform.position.x, 2);
				z = MyUtility.ToRoundDown(this.transform.position.z, 2);
				data.Append(x).Append("|").Append(z).Append("|");
				y = MyUtility.ToRoundDown(this.transform.rotation.eulerAngles.y, 0);
				data.Append(y);
                break;

			/*
			 * 武器パラメータ.
			 */
            case PhotonSyncObject.SyncDataType.WeaponParameter:
                data.Append(this.UniqueID).Append("|");         //プレイヤーID
                
                data.Append(args[0]).Append("|");               //武装種類
				data.Append(args[1]).Append("|");               //True(武器発射ON)False(撃ち止め)

				// The vector is optional; the receiving branch passes the whole array to the
				// weapon's SetSyncParameter.
				if(args.Length > 2)
				{
					Vector3 main = (Vector3)args[2];
					data.Append(MyUtility.ToRoundDown(main.x, 2)).Append("|");
					data.Append(MyUtility.ToRoundDown(main.y, 2)).Append("|");
					data.Append(MyUtility.ToRoundDown(main.z, 2));
				}
                break;

            /*
             * 誘導武器のロックオン
             */
            case PhotonSyncObject.SyncDataType.SetTarget:
                // Target type and ID let SyncSetTarget find the target in the matching registry.
                data.Append(this.UniqueID).Append("|");         //プレイヤーID

                data.Append(args[0]).Append("|");               //武装ID
                data.Append(args[1]).Append("|");               //敵タイプ
                data.Append(args[2]);                           //敵ID
                break;

            /*
             * 武器レベルアップ
             */
            case PhotonSyncObject.SyncDataType.Weapon_LvUp:
                data.Append(this.UniqueID).Append("|");         //プレイヤーID

                data.Append(args[0]).Append("|");               //武装ID
                data.Append(args[1]);                           //レベル
                break;

            /*
             * 弾補給
             */
            case PhotonSyncObject.SyncDataType.Weapon_Supply:
                data.Append(this.UniqueID).Append("|");         //プレイヤーID

                data.Append(args[0]).Append("|");               //武装ID
                break;

            // Payload order is damage, down points and multi-hit flag; SyncDamage reads the flag
            // as an integer where 1 means multi-hit.
            case PhotonSyncObject.SyncDataType.Damage:
                data.Append(this.UniqueID).Append("|");
                data.Append(args[0]).Append("|");
                data.Append(args[1]).Append("|");
                data.Append(args[2]).Append("|");
                break;

            case PhotonSyncObject.SyncDataType.Recovery:
                data.Append(this.UniqueID).Append("|");
                data.Append(args[0]).Append("|");
                break;

            case PhotonSyncObject.SyncDataType.MoveStop:
                data.Append(this.UniqueID).Append("|");

				x = MyUtility.ToRoundDown(this.transform.position.x, 2);
				z = MyUtility.ToRoundDown(this.transform.position.z, 2);
				data.Append(x).Append("|").Append(z).Append("|");
				// Yaw goes through ToRoundDown with 1 digit here, not 0 as in the other position
				// messages.
				y = MyUtility.ToRoundDown(this.transform.rotation.eulerAngles.y, 1);
				data.Append(y).Append("|");
				break;

            case PhotonSyncObject.SyncDataType.Step:
                Vector3 dir = (Vector3)args[0];
                double angle_x = dir.x;
                double angle_z = dir.z;

                data.Append(this.UniqueID).Append("|");
                data.Append("{0}|{1}".Replacement(angle_x, angle_z));
                break;

            // Pad values are floored to four decimals, e.g. 0.123456 gives 0.1234 and -0.00005
            // gives -0.0001, since Floor rounds toward negative infinity.
            case PhotonSyncObject.SyncDataType.VirtualPad:
				Vector3 pad = (Vector3)args[0];
				double px = Mathf.Floor(pad.x * 10000.0f) / 10000.0f;
				double py = Mathf.Floor(pad.y * 10000.0f) / 10000.0f;
				double pz = Mathf.Floor(pad.z * 10000.0f) / 10000.0f;
                data.Append(this.UniqueID).Append("|");
                data.Append("{0}|{1}|{2}".Replacement(px, py, pz));
                break;

            case PhotonSyncObject.SyncDataType.RecoveryFB:
                data.Append(this.UniqueID).Append("|");
                data.Append(args[0]);
                break;

		    case PhotonSyncObject.SyncDataType.ExecuteFullBurst:
                data.Append(this.UniqueID).Append("|");
                break;

            // The invincible time follows x, z and yaw, so the receiver reads it from index 6.
            case PhotonSyncObject.SyncDataType.ReturnBaseMaster:
                data.Append(this.UniqueID).Append("|");

				x = MyUtility.ToRoundDown(this.transform.position.x, 2);
				z = MyUtility.ToRoundDown(this.transform.position.z, 2);
				data.Append(x).Append("|").Append(z).Append("|");
				y = MyUtility.ToRoundDown(this.gameObject.transform.rotation.eulerAngles.y, 0);
				data.Append(y).Append("|");
				data.Append(args[0]);
                break;

            case PhotonSyncObject.SyncDataType.UseRecoveryItem:
                data.Append(this.UniqueID).Append("|");
                data.Append(args[0]).Append("|");
                data.Append(args[1]).Append("|");
                data.Append(args[2]).Append("|");
                break;

            // The down direction is sent at full precision; receivers build the down-move end
            // point from it.
            case PhotonSyncObject.SyncDataType.SetDownPos:
                Vector3 _pod = (Vector3)args[0];
                double _x = _pod.x;
                double _y = _pod.y;
                double _z = _pod.z;

                data.Append(this.UniqueID).Append("|");
                data.Append("{0}|{1}|{2}".Replacement(_x, _y, _z));
                break;

            case PhotonSyncObject.SyncDataType.RespawnBaseMaster:
                data.Append(this.UniqueID).Append("|");
                break;

            // Attacker ID, weapon index and down flag match what the ExecuteEnchant receive branch
            // reads from indices 3 to 5.
            case PhotonSyncObject.SyncDataType.ExecuteEnchant:
                data.Append(this.UniqueID).Append("|");
                data.Append(args[0]).Append("|");
                data.Append(args[1]).Append("|");
                data.Append(args[2]).Append("|");
                break;


            // args[0] is the pulled character's ID, args[1] the offset vector and args[2] the lock
            // time, read back at index 3, indices 4 to 6 and index 7.
            case PhotonSyncObject.SyncDataType.MeleePull:
                Vector3 _mpod = (Vector3)args[1];
                _x = _mpod.x;
                _y = _mpod.y;
                _z = _mpod.z;
                
                data.Append( this.UniqueID ).Append( "|" );
                data.Append( args[0] ).Append( "|" );
                data.Append( "{0}|{1}|{2}".Replacement( _x, _y, _z ) ).Append( "|" );
                data.Append( args[2] ).Append( "|" );
                break;

            case PhotonSyncObject.SyncDataType.Down:
                data.Append(this.UniqueID).Append("|");
                break;
        }
        //通信クラスに送信
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.PlayerSync, data.ToString());
	}

    /// <summary>
    /// データ受信
    /// </summary>
    public override void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, string[] parameters)
    {
        // Each branch reads its payload from index 3 in the order the matching send case writes
        // it; a field that fails to parse throws out of this method.
        switch (_type)
        {
            /*
             * 座標
             */
            case PhotonSyncObject.SyncDataType.Position:
                this.SyncPosition(parameters);
                break;

            /*
             * 死亡
             */
            case PhotonSyncObject.SyncDataType.Death:
                this.SyncDeath(parameters);
                break;

            /*
             * 武器発射
             */
            case PhotonSyncObject.SyncDataType.Weapon:
                this.SyncWeapon(parameters);
                break;

            /*
             * 武器パラメータ
             */
            case PhotonSyncObject.SyncDataType.WeaponParameter:
                {
                    // The weapon is found by the ID at index 3, and the whole array goes to its
                    // SetSyncParameter.
                    int id = int.Parse(parameters[3]);
                    bool playing = bool.Parse(parameters[4]);
                    
                    WeaponBase data = GetWeaposData( id );
                    if ( data != null )
                    {
                        data.SetSyncParameter(parameters);
                    }
                }
                break;

            /*
             * 武器レベルアップ
             */
            case PhotonSyncObject.SyncDataType.Weapon_LvUp:
                {
                    WeaponBase lvup_weapon = this.GetWeaposData(int.Parse(parameters[3]));
                    if ( lvup_weapon != null )
                    {
                        lvup_weapon.LevelUp(int.Parse(parameters[4]));
                    }
                } 
                break;

            /*
             * 誘導武器のロックオン
             */
            case PhotonSyncObject.SyncDataType.SetTarget:
                this.SyncSetTarget(parameters);
                break;

            /*
             * 弾補給
             */
            case PhotonSyncObject.SyncDataType.Weapon_Supply:
                {
                    WeaponBase supply_weapon = this.GetWeaposData(int.Parse(parameters[3]));
                    if ( supply_weapon != null )
                    {
                        // The message carries only the weapon ID; the refill always uses
                        // BULLET_SUPPLY_RATE.
                        supply_weapon.SupplyBullet(ChrDefine.BULLET_SUPPLY_RATE);
                    }
                }
                break;

            /*
             * ダメージ
             */
            case PhotonSyncObject.SyncDataType.Damage:
                this.SyncDamage(parameters);
                break;

            /*
             * 回復
             */
            case PhotonSyncObject.SyncDataType.Recovery:
                {
                    // A received recovery also clears RESPAWN before healing by the sent amount.
                    this.ClrChrFlag(CHR_FLAG.RESPAWN);
                    this.OnRecovery(int.Parse(parameters[3]), true);
                }
                break;

            /*
             * 移動停止
             */
            case PhotonSyncObject.SyncDataType.MoveStop:
                {
                    // A PhotonMove mover stops its move motion, any other only stops the run
                    // motion; the position is then snapped to x and z at the current height and
                    // the yaw set.
                    PhotonMove move = this.mMove as PhotonMove;
                    if ( move != null )
                    {
                        move.StopMoveMotion();
                    }
                    else
                    {
                        Motion.StopMotion( MotionTag.RUN );
                    }
                    Vector3 pos = Vector3.zero;
                    pos.x = float.Parse(parameters[3]);
                    pos.z = float.Parse(parameters[4]);
                    pos.y = this.transform.position.y;
                    this.transform.position = pos;

                    Vector3 angle = Vector3.zero;
                    angle.y = float.Parse(parameters[5]);

                    Vector3 en = this.transform.eulerAngles;
                    en.y = angle.y;
                    this.transform.eulerAngles = en;
                }
                break;

            /*
             * 方向
             */
            case PhotonSyncObject.SyncDataType.Step:
                {
                    Vector3 move_vec = Vector3.zero;
                    move_vec.x = float.Parse(parameters[3]);
                    move_vec.z = float.Parse(parameters[4]);

                    // Step and VirtualPad require the mover to be a PhotonMove.
                    PhotonMove move = this.mMove as PhotonMove;
                    move.StartTurn(move_vec.x, move_vec.z);
                }
                break;

            /*
             * 移動
             */
            case PhotonSyncObject.SyncDataType.VirtualPad:
                {
                    PhotonMove move = this.mMove as PhotonMove;
                    Vector3 moveVec = new Vector3(float.Parse(parameters[3]), float.Parse(parameters[4]), float.Parse(parameters[5]));
                    move.StartMove(moveVec);
                }
                break;

            /*
             *フルバースト
             */
            case PhotonSyncObject.SyncDataType.RecoveryFB:
                OnRecoveryFB(int.Parse(parameters[3]), true);
                break;

            case PhotonSyncObject.SyncDataType.ExecuteFullBurst:
                this.ExecFullBurstSync();
                break;

            case PhotonSyncObject.SyncDataType.ReturnBaseMaster:
                {
                    // Position and yaw come from indices 3 to 5; the invincible time is read from
                    // index 6, and 0 is used when it does not parse as an int.
                    this.SyncPosition(parameters, 3);

                    int _repairTime = 0;
                    if(int.TryParse(parameters[6], out _repairTime))
					{
						this.ReturnBaseMaster(_repairTime, true);
					}
					else
					{
						this.ReturnBaseMaster(0.0f, true);
					}
                }
                break;

            case PhotonSyncObject.SyncDataType.UseRecoveryItem:
                this.UseRecoveryItem(int.Parse(parameters[3]), float.Parse(parameters[4]), parameters[5], false);
                break;

            case PhotonSyncObject.SyncDataType.SetDownPos:
                {
                    // The end point lies DOWN_MOVE_FORCE units against downDir, with one control
                    // point at that end dropped to y 0, e.g. downDir (1,0,0) and a force of 3 end
                    // 3 units toward -x.
                    Vector3 downDir = new Vector3(float.Parse(parameters[3]), float.Parse(parameters[4]), float.Parse(parameters[5]));

                    DownMoveBezier.ClearControl();
                    DownMoveBezier.StartPos = transform.position;
                    DownMoveBezier.EndPos   = transform.position - downDir * BattleDefine.DOWN_MOVE_FORCE;
                    
                    //回帰地点まで元の座標に保持しようとするため
                    Vector3 mid = this.DownMoveBezier.EndPos;
                    mid.y = 0.0f;
                    DownMoveBezier.AddControlPosition ( mid );

                    // This branch leaves IsPull unchanged; only the MeleePull branch starts a
                    // pull.
                    this.DownMoveTime = BattleDefine.DOWN_MOVE_TIME;
                    this.InitTurnMoveInfo();
                }
                break;

            case PhotonSyncObject.SyncDataType.RespawnBaseMaster:
                this.RespawnBasemaster(true);
                break;

            case PhotonSyncObject.SyncDataType.ExecuteEnchant:
                {
					// オンライン受信相手　※相手の分
					PlayerCore reciveCore = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(parameters[3]);
                    // The attacker is looked up by the ID string at index 3, and the weapon index
                    // must lie within its WeaponList, or the message is dropped.
                    int reciveAttackWeaponIndex = int.Parse(parameters[4]);
                    bool isReciveHitDown = bool.Parse(parameters[5]);

                    if ( reciveCore == null
                         || reciveCore.WeaponList == null
                         || reciveAttackWeaponIndex < 0
                         || reciveAttackWeaponIndex >= reciveCore.WeaponList.Count() )
                    {
                        break;
                    }

                    var damage_weapon = reciveCore.WeaponList[reciveAttackWeaponIndex];
                    if ( damage_weapon == null || damage_weapon.Enchant == null )
                    {
                        break;
                    }
                    damage_weapon.Enchant.SetTarget(this, isReciveHitDown);  // ターゲットセット
                    damage_weapon.Enchant.ExecuteEnchant();        // エンチャント生成
                }
                break;

            //格闘武器からプルムーブ
            case PhotonSyncObject.SyncDataType.MeleePull:
                {
					// オンライン受信相手　※相手の分
					PlayerCore reciveCore = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore( uint.Parse(parameters[3]) );
                    // The pulled character, not this one, receives the move: its end point is its
                    // own position plus the offset, IsPull is set before the control point is
                    // added, and the lock time comes from index 7.
                    if ( reciveCore == null )
                    {
                        break;
                    }

                    Vector3 downDir = new Vector3( float.Parse( parameters[4] ), float.Parse( parameters[5] ), float.Parse( parameters[6] ) );

                    // プルムーブ情報
                    reciveCore.DownMoveBezier.ClearControl();
                    reciveCore.DownMoveBezier.StartPos  = reciveCore.transform.position;
                    reciveCore.DownMoveBezier.EndPos    = reciveCore.transform.position + downDir;
                    //回帰地点まで元の座標に保持しようとするため
                    Vector3 mid = reciveCore.DownMoveBezier.EndPos;
                    mid.y               = 0.0f;
                    reciveCore.IsPull      = true;
                    reciveCore.DownMoveBezier.AddControlPosition( mid );
                    reciveCore.DownMoveTime = BattleDefine.DOWN_MOVE_TIME;
                    reciveCore.InitTurnMoveInfo();
                    reciveCore.PullLockTime = float.Parse( parameters[7] );

                    // 武器オブジェクトの保存
                    foreach ( WeaponBase weapon in this.WeaponList )
                    {
                        // Only the first MeleePullWeapon in this character's list stores the
                        // pulled character.
                        MeleePullWeapon meleePull = weapon as MeleePullWeapon;
                        if ( meleePull == null )
                            continue;

                        meleePull.PullChar = reciveCore;
                        break;
                    }
                }
                break;

            case PhotonSyncObject.SyncDataType.Down:
                SyncDown(parameters);
                break;
        }
    }

    /// <summary>
    /// 受け取った死亡データを表示
    /// </summary>
    public void SyncDeath(string[] _dataArray)
    {
        // Needs eight fields. LastAttacker is reset and set again only for a player attacker; when
        // invincible, RESPAWN is set and the death motion skipped, and DeathCoroutine's DEATH
        // guard still applies.
        if (_dataArray.Length < 8) return;
        var _rollType = MyRefretion.parseEnum<CharacterType>(_dataArray[3]);
        LastAttacker = null;
        if (_rollType == CharacterType.Telmerio)
        {
            PlayerCore _core = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(_dataArray[4]);
            LastAttacker = _core;
        }
        int arraysCnt = 5;

        //座標
        Vector3 pos = Vector3.zero;
        pos.x = float.Parse(_dataArray[arraysCnt++]);
        pos.z = float.Parse(_dataArray[arraysCnt++]);
        pos.y = this.transform.position.y;
        this.transform.position = pos;

        //角度
        Vector3 rot = Vector3.zero;
        rot.y = float.Parse(_dataArray[arraysCnt++]);

        Vector3 en = this.transform.eulerAngles;
        en.y = rot.y;
        this.transform.eulerAngles = en;

        //死亡
		HitPoint = 0;
        if ( !CheckChrFlag(CHR_FLAG.INVINCIBLE) )
		{
			base.StartCoroutine(DeathCoroutine(true));
		}
		else
		{
			SetChrFlag(CHR_FLAG.RESPAWN);
			base.StartCoroutine(DeathCoroutine(false));
		}
    }

    /// <summary>
    /// 受け取った座標データで座標をも指定位置に持っていく
    /// </summary>
    public void SyncPosition(string[] _dataArray, int offset = 3)
    {
        // Reads x, z and yaw from offset onward; y keeps the current height.
        if (_dataArray.Length < 4) return;
        int num = offset;


        //座標
        Vector3 pos = Vector3.zero;
        pos.x = float.Parse(_dataArray[num++]);
        pos.z = float.Parse(_dataArray[num++]);
		pos.y = transform.position.y;
		transform.position = pos;

        //角度
        Vector3 rot = Vector3.zero;
        rot.y = float.Parse(_dataArray[num++]);

		Vector3 en = transform.eulerAngles;
		en.y = rot.y;
		transform.eulerAngles = en;
    }

    /// <summary>
    /// 受け取ったデータで武器の使用処理を行う
    /// </summary>
    public void SyncWeapon(string[] _dataArray)
    {
        // A press starts the weapon on this copy and a release terminates it; an unknown weapon ID
        // is ignored.
        int _weaponid = int.Parse(_dataArray[3]);
        bool _press = bool.Parse(_dataArray[4]);

        WeaponBase weapon = this.GetWeaposData(_weaponid);
        if ( weapon == null )
        {
            return;
        }

        if ( _press )
        {
            //非地上専用武器が止まれる武器かどうか見る
            if ( !weapon.Status.CanPress )
            {
                // When Status.CanPress is false and the weapon is not locked on, a PhotonMove
                // mover stops its move motion before firing.
                PhotonMove move = this.mMove as PhotonMove;
                if ( move != null && !weapon.IsLockon)
                {
                    move.StopMoveMotion();
                }
            }
            //リロードの必要があるかをみてリロードする
            if ( weapon.ReloadTime > 0.0f )
            {
                // Reload runs whenever ReloadTime is positive, before the shot.
                weapon.Reload();
            }

            // The sender's position at indices 6 to 8 is applied before the weapon starts.
            SyncPosition(_dataArray, 6);

            // Non-empty initial data at index 5 goes to ExecSync, otherwise Exec(null) runs; the
            // weapon then becomes CurrentWeapon.
            if ( _dataArray.Length > 5 && !_dataArray[5].IsNullOrEmpty() )
            {
                weapon.ExecSync(_dataArray[5]);
            }
            else
            {
                weapon.Exec(null);
            }

            this.CurrentWeapon = weapon;
        }
        else
        {
            weapon.Terminate();
        }
    }

    /// <summary>
    /// ダメージ処理
    /// </summary>
    public void SyncDamage(string[] _dataArray)
    {
        // Needs six fields: damage, down points and a flag where 1 means multi-hit and any other
        // number does not.
        if (_dataArray.Length < 6) return;

        //受信
        int damage      = int.Parse(_dataArray[3]);
        int downpoint   = int.Parse(_dataArray[4]);
        bool multiHit   = int.Parse(_dataArray[5]) == 1 ? true : false;

        this.OnDamage(damage, downpoint, multiHit, true);
    }

	/// <summary>
	/// ロックオン同期処理.
	/// </summary>
	public void SyncSetTarget(string[] _dataArray)
    {
		// Needs six fields: weapon ID, target type and target unique ID.
		if (_dataArray.Length < 6)
		{
			Debug.LogError("Sync Parameter Error on SetTarget");
			return;
		}

		int          id   = int.Parse(_dataArray[3]);
        CharacterType type = MyRefretion.parseEnum<CharacterType>( _dataArray[4] );	// ターゲットタイプ
        uint         uid  = uint.Parse( _dataArray[5] );	// ターゲットのユニークID
		// 相手のデータを取ってくる
        CharacterCore target = null;
		// Each type looks the ID up in its own registry; a type without a case leaves target null
		// and the method returns without logging.
		switch( type )
		{
		case CharacterType.Telmerio:       // ゾイド
			target = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore( uid );
            if ( target == null )
            {
                Debug.LogError("Sync Error. ID of Player is different.");
                return;
            }
			break;
		case CharacterType.Soldier:     // 兵士
		case CharacterType.General:     // 武将
            target = SystemBase<UnitController>.Instance.GetUnitCore(uid);
			if (target == null)
			{
				Debug.LogError("Sync Error.ID of Unit is different.");
				return;
			}
			break;

        case CharacterType.Turret:      // タレット
            target = SystemBase<TurretController>.Instance.GetTurretCore( uid );
			if ( target == null )
			{
                Debug.LogError( "Sync Error.ID of Unit is different." );
				return;
			}
            break;

        case CharacterType.Base:        // 拠点
            target = SystemBase<BaseController>.Instance.GetBase( uid );
            if ( target == null )
            {
                Debug.LogError( "Sync Error.ID of Base is different.");
                return;
            }
            break;
		}

        if ( target == null )
        {
            return;
        }

        // Only bullet weapons and multi-melee weapons accept a lock-on target; any other weapon
        // type is logged as an error.
        WeaponBase data = GetWeaposData(id);

        if ( data is WeaponBulletBase )
        {
            (data as WeaponBulletBase).LockonTarget_Set( target );
        }
        else if ( data is MultiMeleeWeapon )
        {
            ( data as MultiMeleeWeapon ).SetLockonTarget( target );
        }
        else
        {
            Debug.LogError( "Sync Error. Cannot Cast Guided Weapon. ID is different.");
            return;
        }
    }

    /// <summary>
    /// ダウンさせる。
    /// </summary>
    public void SyncDown(string[] _dataArray)
    {
        // Goes down for DOWN_DURATION_TIME and stays invincible for that plus
        // REVIVE_INVINCIBLE_TIME, e.g. 3 s plus 2 s gives 5 s.
        if (_dataArray.Length < 4) return;

        this.OnDown( ChrDefine.DOWN_DURATION_TIME );

        //　ダウン後最大値まで動くのを少し待ってから無敵時間を設定する
        this.SetInvincibleTime( ChrDefine.DOWN_DURATION_TIME + BattleDefine.REVIVE_INVINCIBLE_TIME );
    }

    /// <summary>
    /// フルバーストチェック
    /// </summary>
    private void CheckInput()
    {
        // Runs only during an unfinished battle, for the local player's character, and when a
        // PCInputManager exists.
        if ( !SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() )
        {
            return;
        }
		if( BattleSystemManager.IsBattleFinish)
		{
			return;
		}
 
        //プレイヤーのみ
        if ( this != SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar )
        {
            return;
        }              

        if ( !SingletonByMonoBehaviour<PCInputManager>.HasInstance() )
        {
            return;
        }
                
        //フルバースト発動
        if ( FullBurstPoint == BattleDefine.FB_MAX_VALUE
            && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(CHR_FLAG.MAP_PAUSE_LAYOUT
                     | CHR_FLAG.CONDITION
                     | CHR_FLAG.PLAYABLE_STOP
                     | CHR_FLAG.RESPAWN
                     | CHR_FLAG.DEATH
                     | CHR_FLAG.INVINCIBLE
                     | CHR_FLAG.PULL_MOVE
                     | CHR_FLAG.SHADOW_STOP) == false )
        {
            // The key-up is checked with false first and with true only after IsConnectPad; either
            // one starts full burst under the same gauge and flag conditions as OnReleseMethod,
            // with MoveStop sent before ExecuteFullBurst online.
            if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Burst, false))
            {
                this.ExecFullBurst();
				if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
				{
					SendPhotonSyncData(PhotonSyncObject.SyncDataType.MoveStop);
					SendPhotonSyncData(PhotonSyncObject.SyncDataType.ExecuteFullBurst);
				}
			}
			// 接続しているかチェック
            else if ( SingletonByMonoBehaviour<PCInputManager>.Instance.IsConnectPad() )
            {
                if ( SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp( KeyConfigName.Burst, true ) )
                {
                    this.ExecFullBurst();
					if(SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
					{
						SendPhotonSyncData(PhotonSyncObject.SyncDataType.MoveStop);
						SendPhotonSyncData(PhotonSyncObject.SyncDataType.ExecuteFullBurst);
					}
				}
            }
        }

        // The Build key-up is handled whatever the gauge or flags, through
        // OnClick_From_PlayerCore(false).
        if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Build, false))
        {
            FieldInterface.getInstance().OnClick_From_PlayerCore(false);
        }
        else if (SingletonByMonoBehaviour<PCInputManager>.Instance.GetKeyUp(KeyConfigName.Build, true))
        {
            FieldInterface.getInstance().OnClick_From_PlayerCore(false);
        }
    }

    /// <summary>
    /// 死亡処理（デバッグ用）
    /// </summary>
    [ContextMenu("Death")]
    public void DebugDeath()
    {
        // Deals MaxHitPoint plus Defense with MaxDownResistance down points, e.g. HP 1000 and
        // Defense 50 give 1050 damage.
        this.OnDamage(this.MaxHitPoint + this.Defense, this.MaxDownResistance);
    }
}
