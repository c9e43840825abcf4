/*
 * Base MonoBehaviour for battle characters. It holds loaded and current stats, a bit-flag state
 * word and a weapon list, and it runs damage, recovery, knockdown, invincibility, death and the
 * full-burst gauge. It also decides which network client may change a character, and finds hostile
 * targets in range. Awake builds the helper objects, ParameterSetting loads stats and registers
 * motion callbacks, and Initialize clears the flags and sets the bit that lets Update run
 * UpdateMain each battle frame. Damage flows through the weapon OnDamage, then the point OnDamage,
 * CheckDown, HitPoint and DamageCoroutine, and ends in DeathCoroutine when HitPoint reaches zero.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subclasses must supply CharType and the two Photon sync methods. CharType steers knockback,
/// roll-setting keys, the invincible shader and network ownership. The sync methods carry damage,
/// recovery, down position and death to the other clients.
/// </summary>
[Serializable]
public abstract class CharacterCore : MonoBehaviour
{
    /// <summary>
    /// Extra bit in the guard mask of both OnDamage overloads: while it is set in mCharacterFlag,
    /// incoming damage returns early, just as for a dead character.
    /// </summary>
    private const uint CHR_FLAG_DAMAGE_GUARD = 0x10000000;

    #region 状態フラグの別名
    // The weapons, the tutorial and the battle UI name the ChrDefine.CHRF bits by their own words.
    // Each name is one of the CHRF values, so all of them read and write mCharacterFlag alike.
    public class CHRFLAG
    {
        public const uint DEAD                      = ChrDefine.CHRF.DEAD;
        public const uint DAMAGED                   = ChrDefine.CHRF.DYING;             //撃墜中
        public const uint DISCONNECT                = ChrDefine.CHRF.DISCONNECTION;
        public const uint ISRETRY                   = ChrDefine.CHRF.WEAPON_LEVEL_UP;   //再接続で戻った(記録のみ)
    }

    /// <summary>
    /// DEAD and DESTROYED name one bit, as do ENTERING and WARP, and STEALTH and STEALTH_HACKING.
    /// Setting or clearing either name of a pair changes what the other tests.
    /// </summary>
    public class CharacterFlag
    {
        public const uint DEAD                      = ChrDefine.CHRF.DEAD;
        public const uint DESTROYED                 = ChrDefine.CHRF.DEAD;
        public const uint INVINCIBLE                = ChrDefine.CHRF.INVINCIBLE;
        public const uint ENTERING                  = ChrDefine.CHRF.INSIDE;            //要塞に入っている
        public const uint WARP                      = ChrDefine.CHRF.INSIDE;
        public const uint STEALTH                   = ChrDefine.CHRF.STEALTH;
        public const uint STEALTH_HACKING           = ChrDefine.CHRF.STEALTH;
        public const uint WARP_DISABLE              = ChrDefine.CHRF.BUSH;              //草むらに隠れている
    }

    /// <summary>
    /// Respawn and Escape share the WITHDRAWAL bit, so code cannot tell them apart by flag alone.
    /// </summary>
    public class CharacterFlags
    {
        public const uint Death                     = ChrDefine.CHRF.DEAD;
        public const uint Invincible                = ChrDefine.CHRF.INVINCIBLE;
        public const uint NoDamage                  = ChrDefine.CHRF.DEBUG_NOTDAMEGE;
        public const uint Respawn                   = ChrDefine.CHRF.WITHDRAWAL;
        public const uint Escape                    = ChrDefine.CHRF.WITHDRAWAL;
        public const uint OutBattleZone             = ChrDefine.CHRF.INSIDE;
        public const uint FromWeaponAction          = ChrDefine.CHRF.ATTACKING;
        public const uint CloseShield               = ChrDefine.CHRF.SUPER_ARMOR;
        /// <summary>
        /// Set while no duration weapon runs: energy recovers then.
        /// </summary>
        public const uint WeaponStop                = ChrDefine.CHRF.ENRECOVERY;
    }

    /// <summary>
    /// DISABLEPRODUCTION and STOPDRIVE are the same ACTIONLOCK bit, so locking one locks the other.
    /// </summary>
    public class ChrFlag
    {
        public const uint INVINCIBLE                = ChrDefine.CHRF.INVINCIBLE;
        public const uint DISABLEPRODUCTION         = ChrDefine.CHRF.ACTIONLOCK;        //生産停止
        public const uint STOPDRIVE                 = ChrDefine.CHRF.ACTIONLOCK;        //移動不可
        public const uint STARTLOCKON               = ChrDefine.CHRF.FULLBURST_NOT_USE; //フルバースト不可
        public const uint WAITCHANGESTATE           = ChrDefine.CHRF.STEP;              //建築不可
    }

    /// <summary>
    /// Several names here share a bit: Chr_DashRam and Chr_DashStart, Chr_HyperSpeedDash and
    /// Chr_Dodge, Chr_NoneInput and MELEE_ENABLE, and Chr_NoSharedAttackMotion and MELEE_DISABLE.
    /// ON_ENCHANT_MELEE_SHIELD and BOSS_RANK_X also share one, so setting any name in a group sets
    /// all of them.
    /// </summary>
    public class Flag
    {
        public const uint Chr_NoneInput             = ChrDefine.CHRF.ATTACKING;
        public const uint Chr_DashRam               = ChrDefine.CHRF.DASH;
        public const uint Chr_DashStart             = ChrDefine.CHRF.DASH;
        public const uint Chr_HyperSpeedDash        = ChrDefine.CHRF.STEP;
        public const uint Chr_NewFrozen             = ChrDefine.CHRF.EFFECTLOCK;
        public const uint Chr_Dodge                 = ChrDefine.CHRF.STEP;
        public const uint Chr_AttackPause           = ChrDefine.CHRF.DAMEGE;
        public const uint Chr_SheakPause            = ChrDefine.CHRF.DOWN;
        /// <summary>
        /// Set while the dash or fixed weapon is not running: energy recovers then.
        /// </summary>
        public const uint Chr_NoSharedAttackMotion  = ChrDefine.CHRF.ENRECOVERY;
        public const uint MELEE_ENABLE              = ChrDefine.CHRF.ATTACKING;
        public const uint MELEE_DISABLE             = ChrDefine.CHRF.ENRECOVERY;
        public const uint ON_ENCHANT_MELEE_SHIELD   = ChrDefine.CHRF.SUPER_ARMOR;
        public const uint BOSS_RANK_X               = ChrDefine.CHRF.SUPER_ARMOR;      //大型は引き寄せられない
    }
    #endregion

    /// <summary>
    /// Awake replaces this with a new StatusController, so a value set in the inspector does not
    /// survive into play.
    /// </summary>
    [SerializeField]
    private StatusController mStatus;
	private ShaderController mShader;
	private List<Renderer> mMeshRenderer;
    /// <summary>
    /// Read only by GetUnitState in this class, and a null owner reads as eUNITSTATE.NONE there.
    /// </summary>
    protected CharacterUnit mUnitOwner;
	private int mCharaId;
    [SerializeField]
    private string mModelName;
    [SerializeField]
    private float _SearchTelmerioDisturbance;
    [SerializeField]
    private float mAttackRad;


    [SerializeField]
    private MyUtility.CryptInt mBasicHitPoint = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mMaxHitPoint = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mBasicEnergy = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mMaxEnergy = new MyUtility.CryptInt(0);
    /// <summary>
    /// HitPoint and Energy start equal to their maximums after ParameterSetting. OnDamage,
    /// OnRecovery and RecoveryEN then move them.
    /// </summary>
    [SerializeField]
    private MyUtility.CryptInt mHitPoint = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mEnergy = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mBasicAttack = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mBasicDefense = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptFloat mBasicSpeed = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mBasicSearchRad = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mBasicSearchRadTelmerio = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptInt mBasicRecovery = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptFloat mBasicTelmerioDamageRate = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mBasicBaseDamageRate = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mBasicSoldierDamageRate = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptInt mAttack = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptInt mDefense = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptFloat mSpeed = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mSearchRad = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mSearchRadTelmerio = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptInt mRecovery = new MyUtility.CryptInt(0);
    [SerializeField]
    private MyUtility.CryptFloat mTelmerioDamageRate = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mBaseDamageRate = new MyUtility.CryptFloat(0);
    [SerializeField]
    private MyUtility.CryptFloat mSoldierDamageRate = new MyUtility.CryptFloat(0);
    /// <summary>
    /// Neither ParameterSetting overload touches these two, so they keep 1.0 or their serialized
    /// value unless other code sets them.
    /// </summary>
    [SerializeField]
    private float _BulletSpeed = 1.0f;
    [SerializeField]
    private float _CoolTimeRate = 1.0f;


    /// <summary>
    /// Set by SetRecoilTime and counted down by UpdateMain, which clears the RECOIL flag when it
    /// reaches zero.
    /// </summary>
    [SerializeField]
	private float mRecoilTime;

	[SerializeField]
	private float mAvoidanceRigor;

	[SerializeField]
	private float mMeleeAttackRange;


	private CharacterMotionController mMotion;

    /// <summary>
    /// State bit word for this character. Initialize zeroes it, and every other change goes through
    /// SetChrFlag and ClrChrFlag.
    /// </summary>
    protected uint mCharacterFlag;

	private ChrDefine.UnitTeam mTeamType;

	/// <summary>
	/// Slot index equals WeaponBase.Index, because CreateWeapon adds a null slot when creation
	/// fails so later weapons keep their positions.
	/// </summary>
	private List<WeaponBase> mWeaponList;

	/// <summary>
	/// Awake replaces all three interval controllers with new ones and sets their intervals, so
	/// serialized values here are not kept.
	/// </summary>
	[SerializeField]
	private IntervalController mENRecovery;

	/// <summary>
	/// Countdown for temporary invincibility. SetInvincibleTime and the HOWL start callback reset
	/// it, and UpdateMain clears the INVINCIBLE flag when it runs out.
	/// </summary>
	[SerializeField]
	private IntervalController mInvincible;

	/// <summary>
	/// Countdown for how long the DOWN motion lasts. SetDownTime starts it, and UpdateMain stops
	/// the motion when it ends.
	/// </summary>
	[SerializeField]
	private IntervalController mDownInterval;

	[SerializeField]
	private CharacterCore mAttackTarget;

	/// <summary>
	/// Result list shared by both range checks: each call clears it first, so a later check
	/// overwrites an earlier one's targets.
	/// </summary>
	private List<CharacterCore> mTargetObjList = new List<CharacterCore>();


	private bool mIsPlayer;

	private AttackSetting mAttackSetting;

	/// <summary>
	/// Down damage accumulates in mDownResistance until it reaches mMaxDownResistance, which starts
	/// OnDown. UpdateMain lets it decay back toward zero.
	/// </summary>
	[SerializeField]
	private int mMaxDownResistance;

	[SerializeField]
	private float mDownResistance;

	[SerializeField]
	protected float mLockonDistance;

	[SerializeField]
	private bool mIsShow = true;


	/// <summary>
	/// Gauge filled by OnRecoveryFB up to BattleDefine.FB_MAX_VALUE and set back to 0 when a full
	/// burst fires at the end of HOWL.
	/// </summary>
	[SerializeField]
	private int mFullBurstPoint;
	/// <summary>
	/// Created once by OnRecoveryFB when the gauge fills. OnDisable stops it without dropping the
	/// reference, so a non-null value blocks a second creation.
	/// </summary>
	private ParticleController mFullBurstParticle;

	private CharacterEventController _EventController;

	private Action mFullBurstCallBack;

	[SerializeField]
	private int mRepaierItemCnt;

	[SerializeField]
	private int mUseRepaierItemCnt;


	/// <summary>
	/// Knockback path and duration prepared by OnDamage when a Telmerio hit is heavy enough to
	/// knock it down.
	/// </summary>
	private float mDownMoveTime = 0f;

	private BeziersCurve mDownMoveBezier = new BeziersCurve();

	/// <summary>
	/// Cleared by InitTurnMoveInfo, which the knockback setup calls so a pending turn does not mix
	/// with the down move.
	/// </summary>
	private float mTurnMoveTime = 0f;

	private BeziersCurve mTurnMoveBezier = new BeziersCurve();


	/// <summary>
	/// Set by the weapon OnDamage overload and read by the point overload to credit dealt damage to
	/// that attacker's score.
	/// </summary>
	private CharacterCore _LastAttacker;

	private bool mIsMasterBase;


    /// <summary>
    /// Loaded from collision_size by both ParameterSetting overloads.
    /// </summary>
    private float mColliderHeight;

    private CharacterRollSetting mCharacterRollSetting;


	/// <summary>
	/// Telmerio is the case that gets knockback, the invincible shader and ownership by its own
	/// UniqueID. Base gets no motion controller, and Soldier, General and Base get a roll setting.
	/// </summary>
	public enum CharacterType
	{
		Telmerio,
		Soldier,
		General,
		Base,
        Turret,
        None,

	} ;
	/// <summary>
	/// Each subclass reports its fixed type here; Awake reads it, so it must not depend on state
	/// set later.
	/// </summary>
	public abstract CharacterType CharType { get; }

	public StatusController Status
	{
		get { return mStatus; }
	}

    public ShaderController Shader
    {
        get { return mShader; }
	}

	public int CharaId
	{
		get { return mCharaId; }
	}

    public string Name
    {
        get { return mModelName; }
    }

    public int BasicHitPoint { get { return mBasicHitPoint.Param; } }
    public int MaxHitPoint { get { return mMaxHitPoint.Param; } set { mMaxHitPoint.Param = value; } }

    public int BasicEnergy { get { return mBasicEnergy.Param; } }
    public int MaxEnergy { get { return mMaxEnergy.Param; } set { mMaxEnergy.Param = value; } }

    public int HitPoint { get { return mHitPoint.Param; } set { mHitPoint.Param = value; } }
    public int Energy { get { return mEnergy.Param; } set { mEnergy.Param = value; } }

    public int BasicAttack { get { return mBasicAttack.Param; } }
    public int BasicDefense { get { return mBasicDefense.Param; } }

    public float BasicSpeed { get { return mBasicSpeed.Param; } }
    public float BasicSearchRad { get { return mBasicSearchRad.Param; } }
    public float BasicSearchRadTelmerio { get { return mBasicSearchRadTelmerio.Param; } }
    public int BasicRecovery { get { return mBasicRecovery.Param; } }

    public float BasicTelmerioDamage { get { return mBasicTelmerioDamageRate.Param; } }
    public float BasicBaseDamage { get { return mBasicBaseDamageRate.Param; } }
    public float BasicSoldierDamage { get { return mBasicSoldierDamageRate.Param; } }

    public int Attack { get { return mAttack.Param; } set { mAttack.Param = value; } }
    public int Defense { get { return mDefense.Param; } set { mDefense.Param = value; } }

    public float Speed { get { return mSpeed.Param; } set { mSpeed.Param = value; } }
    public float SearchRad { get { return mSearchRad.Param; } set { mSearchRad.Param = value; } }
    public float SearchRadTelmerio { get { return mSearchRadTelmerio.Param; } set { mSearchRadTelmerio.Param = value; } }
    public int Recovery { get { return mRecovery.Param; } set { mRecovery.Param = value; } }

    public float TelmerioDamage { get { return mTelmerioDamageRate.Param; } set { mTelmerioDamageRate.Param = value; } }
    public float BaseDamage { get { return mBaseDamageRate.Param; } set { mBaseDamageRate.Param = value; } }
    public float SoldierDamage { get { return mSoldierDamageRate.Param; } set { mSoldierDamageRate.Param = value; } }

    public float SearchTelmerioDisturbance { get { return _SearchTelmerioDisturbance; } set { _SearchTelmerioDisturbance = value; } }

    public float BulletSpeed { get { return _BulletSpeed; } set { _BulletSpeed = value; } }

    public float CoolTimeRate { get { return _CoolTimeRate; } set { _CoolTimeRate = value; } }

    public float AttackRad
	{
		get { return mAttackRad; }
	}

	public float RecoilTime
	{
		get { return mRecoilTime; }
	}

	public float AvoidanceRigor
	{
		get { return mAvoidanceRigor; }
	}

	public float MeleeAttackRange
	{
		get { return mMeleeAttackRange; }
	}

	public UInt32 PlayerID { get; set; }
	public UInt32 UniqueID { get; set; }

    public CharacterMotionController Motion
	{
		get { return mMotion; }
	}

	public ChrDefine.UnitTeam OwnTeam
	{
		get { return mTeamType; }
		set { mTeamType = value; }
	}

	/// <summary>
	/// Any team other than Empire maps to Empire: Empire gives Republic, Republic gives Empire, and
	/// any further team value gives Empire too.
	/// </summary>
	public ChrDefine.UnitTeam HostileTeam
	{
		get { return (mTeamType == ChrDefine.UnitTeam.Empire ? ChrDefine.UnitTeam.Republic : ChrDefine.UnitTeam.Empire); }
	}

	/// <summary>
	/// RESERVED03 is set by DeathCoroutine while RespawnCoroutine runs, so this mask counts that
	/// phase as dead as well.
	/// </summary>
	public bool IsDeath
    {
        get { return CheckChrFlag(BattleDefine.CHR_FLAG_DEATH | BattleDefine.CHR_FLAG_RESERVED03 | BattleDefine.CHR_FLAG_UNDEATHABLE); }
    }

	public bool IsInit
	{
		// RESERVED01 is set only by Initialize, and Update does nothing until it is there.
		get { return MyUtility.tstFLAG(mCharacterFlag, BattleDefine.CHR_FLAG_RESERVED01); }
	}

	public virtual CharacterCore AttackTarget
    {
        set
        {
            mAttackTarget = value;
        }
        get
        {
            return mAttackTarget;
        }
    }

    public bool IsPlayer
    {
        set
        {
            mIsPlayer = value;
        }
        get
        {
            return mIsPlayer;
        }
    }

	public int MaxDownResistance
	{
		get { return mMaxDownResistance; }
		protected set { mMaxDownResistance = value; }
	}

	public AttackSetting AttackSetting
	{
		set { mAttackSetting = value; }
		get { return mAttackSetting; }
	}

	public float DownResistance
	{
		get { return mDownResistance; }
		protected set { mDownResistance = value; }
	}

	public List<CharacterCore> TargetObjList
	{
		get { return mTargetObjList; }
	}

	public WeaponBase CurrentWeapon
	{ get; set; }

	public bool IsShow
	{
		get { return mIsShow; }
	}

	public int FullBurstPoint
	{
		set { mFullBurstPoint = value; }
		get { return mFullBurstPoint; }
	}

	public ParticleController FullBurstParticle
	{
		set { mFullBurstParticle = value; }
		get { return mFullBurstParticle; }
	}

	public CharacterEventController Event
	{
		get { return _EventController; }
	}

	public Action FullBurstCallBack
	{
		set { mFullBurstCallBack = value; }
		get { return mFullBurstCallBack; }
	}

	public int RepaierItemCnt
	{
		set { mRepaierItemCnt = value; }
		get { return mRepaierItemCnt; }
	}

	public int UseRepaierItemCnt
	{
		set { mUseRepaierItemCnt = value; }
		get { return mUseRepaierItemCnt; }
	}


	public Vector3 LookPosition
	{ get; set; }


	public float DownMoveTime
	{
		set { mDownMoveTime = value; }
		get { return mDownMoveTime; }
	}

	public BeziersCurve DownMoveBezier
	{
		get { return mDownMoveBezier; }
	}


	public float TurnMoveTime
	{
		set { mTurnMoveTime = value; }
		get { return mTurnMoveTime; }
	}

	public BeziersCurve TurnMoveBezier
	{
		get { return mTurnMoveBezier; }
	}


	public CharacterCore LastAttacker
	{
		get { return _LastAttacker; }
		set { _LastAttacker = value; }
	}

	public bool IsMasterBase
	{
		set { mIsMasterBase = value; }
		get { return mIsMasterBase; }
	}


	public float ColliderHeight
	{
		get { return mColliderHeight; }
		set { mColliderHeight = value; }
	}


	public List<WeaponBase> WeaponList
	{
		get { return mWeaponList; }
	}

    public CharacterRollSetting CharacterRollSetting
    {
        get
        {
            return mCharacterRollSetting;
        }
        set
        {
            mCharacterRollSetting = value;
        }
    }


	/// <summary>
	/// Virtual so subclasses can react to bits being set. Initialize writes mCharacterFlag directly
	/// when it zeroes it, so that reset does not pass through here.
	/// </summary>
	public virtual void SetChrFlag(UInt32 flg)
	{
		MyUtility.orFLAG(ref mCharacterFlag, flg);
	}
	public void ClrChrFlag(UInt32 flg)
	{
		MyUtility.clrFLAG(ref mCharacterFlag, flg);
	}
	public bool CheckChrFlag(UInt32 flg)
	{
		return MyUtility.tstFLAG(mCharacterFlag, flg);
	}

	public abstract void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args);
	public abstract void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, string[] parametar);


	/// <summary>
	/// Sets the parameter.
	/// </summary>
	/// <param name="setting">Character setting.</param>
    public virtual void ParameterSetting(CharacterSetting setting)
	{
        // Loads from CharacterSetting. The Basic and maximum values are stored first, then each
        // current value is copied from its Basic value, so a new character starts unbuffed.
        mCharaId = setting.chara_id;
        mModelName = setting.model_id;

        mBasicHitPoint.Param = setting.hp_max;
        MaxHitPoint = setting.hp_max;

        mBasicEnergy.Param = setting.en_max;
        MaxEnergy = setting.en_max;

        // HP and EN start full: with hp_max 500 and en_max 100, both HitPoint and MaxHitPoint read
        // 500, and Energy and MaxEnergy read 100.
        HitPoint = MaxHitPoint;
        Energy = MaxEnergy;

        mBasicAttack.Param = setting.attack;
        mBasicDefense.Param = setting.defence;
        mBasicSpeed.Param = setting.move_speed;
        mBasicRecovery.Param = setting.en_recovery_rate;

        mBasicSearchRad.Param = setting.search_range;
        mBasicSearchRadTelmerio.Param = setting.search_range_z;

        mBasicTelmerioDamageRate.Param = setting.telmerio_rate;
        mBasicSoldierDamageRate.Param = setting.soldier_rate;
        mBasicBaseDamageRate.Param = setting.base_rate;

        Attack = BasicAttack;
        Defense = BasicDefense;
        Speed = BasicSpeed;
        Recovery = BasicRecovery;

        SearchRad = BasicSearchRad;
        SearchRadTelmerio = BasicSearchRadTelmerio;

        TelmerioDamage = BasicTelmerioDamage;
        SoldierDamage = BasicSoldierDamage;
        BaseDamage = BasicBaseDamage;

        // Accumulated down damage goes back to zero, so a reload starts with no knockdown
        // progress.
        mMaxDownResistance = setting.down_resistance;
        mDownResistance = 0f;

        mAvoidanceRigor = setting.avoidance;
        mMeleeAttackRange = setting.close_attack_range;

        mColliderHeight = setting.collision_size;

        // Only this overload sets UniqueID, which IsNetCommunicateSelfPlayer and the score lookup
        // in OnDamage rely on.
        UniqueID = setting.unique_id;
        // Motion is null for Base because Awake does not look one up for that type, so bases skip
        // motion setup.
        if (Motion != null)
        {
            Motion.SetMotionSetting(ILoadJsonUserDefault<MotionSetting>.GetInstance().Get(mModelName), false);
            InitializeMotion();
        }
	}

    public virtual void ParameterSetting(MstMonster mstData)
    {
        // Same loading steps as the CharacterSetting overload, with field names from MstMonster.
        // It leaves UniqueID alone and also picks a CharacterRollSetting by type.
        mCharaId = mstData.chara_id;
        mModelName = mstData.model_id;

        mBasicHitPoint.Param = mstData.hit_point;
        mBasicEnergy.Param = mstData.energy;

        MaxHitPoint = mstData.hit_point;
        MaxEnergy = mstData.energy;

        HitPoint = MaxHitPoint;
        Energy = MaxEnergy;

        mBasicAttack.Param = mstData.attack;
        mBasicDefense.Param = mstData.defence;
        mBasicSpeed.Param = mstData.move_speed;
        mBasicRecovery.Param = mstData.en_recovery_rate;

        mBasicSearchRad.Param = mstData.search_range;
        mBasicSearchRadTelmerio.Param = mstData.search_range_z;

        mBasicTelmerioDamageRate.Param = mstData.telmerio_rate;
        mBasicSoldierDamageRate.Param = mstData.soldier_rate;
        mBasicBaseDamageRate.Param = mstData.base_rate;

        Attack = BasicAttack;
        Defense = BasicDefense;
        Speed = BasicSpeed;
        Recovery = BasicRecovery;

        SearchRad = BasicSearchRad;
        SearchRadTelmerio = BasicSearchRadTelmerio;

        TelmerioDamage = BasicTelmerioDamage;
        SoldierDamage = BasicSoldierDamage;
        BaseDamage = BasicBaseDamage;

        mMaxDownResistance = mstData.down_resistance;

        mAvoidanceRigor = mstData.avoidance;
        mDownResistance = 0f;

        mMeleeAttackRange = mstData.close_attack_range;

        mColliderHeight = mstData.collision_size;

        string rollSearchKey;

        // Only Soldier, General and Base get a roll-setting key. For Telmerio, Turret and None the
        // key is null and mCharacterRollSetting keeps whatever it held before.
        switch (this.CharType)
        {
            case CharacterType.Soldier:
                rollSearchKey = StringExtension.Replacement("{0}_{1}", (int)ConditionCharaClass.SOLDIER, (int)ConditionCharaType.CHARA1);
                break;

            case CharacterType.General:
                // General looks up its roll setting with the TELMERIO class value, not a class of
                // its own.
                rollSearchKey = StringExtension.Replacement("{0}_{1}", (int)ConditionCharaClass.TELMERIO, (int)ConditionCharaType.CHARA1);
                break;

            case CharacterType.Base:
                rollSearchKey = StringExtension.Replacement("{0}_{1}", (int)ConditionCharaClass.BASE, (int)ConditionCharaType.CHARA1);
                break;

            default:
                rollSearchKey = null;
                break;
        }
        if (rollSearchKey != null)
        {
            // The key is built from the class enum value and CHARA1, and the loaded roll setting
            // is later passed to UtilityGame.GetRollDamageRate in the damage log.
            mCharacterRollSetting = ILoadJsonUserDefault<CharacterRollSetting>.GetInstance().Get(rollSearchKey);
        }

        if (Motion != null)
        {
            // Motion settings are looked up by model name, so mModelName must already be set above
            // before this call.
            Motion.SetMotionSetting(ILoadJsonUserDefault<MotionSetting>.GetInstance().Get(mModelName), false);
            InitializeMotion();
        }
    }



    /// <summary>
    /// Registers start and end callbacks per motion tag. Start callbacks set the flags that mark a
    /// busy character, and end callbacks clear them again. Attack, skill and shot tags share the
    /// same ATTACK and DISABLE pair. DAMAGE and DOWN each have their own flag, and HOWL also drives
    /// invincibility and the full burst.
    /// </summary>
    public virtual void InitializeMotion()
	{
		// Zoidsのモーションタグ登録
		Motion.AddStartActionCallback(MotionTag.ATK_01, delegate(CharacterCore chr)
		{
			// ATTACK and DISABLE are set together when an attack motion starts, and the matching
			// end callback clears both.
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.ATK_02, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.ATK_03, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.ATK_04, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.ATK_05, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.ATK_06, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SKILL, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SKILL_02, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SHOT_01, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SHOT_02, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SHOT_03, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SHOT_04, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SHOT_05, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.SHOT_07, delegate(CharacterCore chr)
		{
			chr.SetChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddStartActionCallback(MotionTag.DAMAGE, delegate(CharacterCore chr)
		{
			// ゾイド移動不可
			chr.SetChrFlag(BattleDefine.CHR_FLAG_DAMAGE);
		});
		Motion.AddStartActionCallback(MotionTag.DOWN, delegate(CharacterCore chr)
		{
			// ゾイド移動不可
			chr.SetChrFlag(BattleDefine.CHR_FLAG_DOWN);
		});
		// The flags go to chr, but mInvincible and the full-burst state below belong to this
		// instance, the one whose Motion holds the callback.
		Motion.AddStartActionCallback(MotionTag.HOWL, delegate(CharacterCore chr)
				{
					// ゾイド移動不可
					chr.SetChrFlag(BattleDefine.CHR_FLAG_HOWL);
                    if (!chr.CheckChrFlag(BattleDefine.CHR_FLAG_CONTINUE_HOWL))
                    {
                        chr.SetChrFlag(BattleDefine.CHR_FLAG_INVINCIBLE);

                        // With a zero interval and UpdateReset, the howl's invincibility is meant
                        // to last until the HOWL end callback clears the flag, not a timed
                        // countdown.
                        mInvincible.Interval = 0.0f;
                        mInvincible.UpdateReset();
                    }

				});
		// End callbacks undo the start ones, so an attack that is cut off without its end event
		// leaves ATTACK and DISABLE set.
		Motion.AddEndActionCallback(MotionTag.ATK_01, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.ATK_02, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.ATK_03, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.ATK_04, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.ATK_05, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.ATK_06, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SKILL, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SKILL_02, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SHOT_01, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SHOT_02, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SHOT_03, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
			
		});
		Motion.AddEndActionCallback(MotionTag.SHOT_04, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SHOT_05, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.SHOT_07, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_ATTACK | BattleDefine.CHR_FLAG_DISABLE);
		});
		Motion.AddEndActionCallback(MotionTag.DAMAGE, delegate(CharacterCore chr)
		{
			// ゾイド移動可
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_DAMAGE);
		});
		Motion.AddEndActionCallback(MotionTag.DOWN, delegate(CharacterCore chr)
		{
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_DOWN);
		});
		// The full-burst check runs before CONTINUE_HOWL is cleared below. A howl that ends with
		// CONTINUE_HOWL set only consumes that bit, and the burst can fire at the next howl end.
		Motion.AddEndActionCallback(MotionTag.HOWL, delegate(CharacterCore chr)
		{
			// ゾイド移動可
			chr.ClrChrFlag(BattleDefine.CHR_FLAG_HOWL);

            //duration中では、無敵だけ解除でき、モーションを解除しない
            if (chr.CheckChrFlag(BattleDefine.CHR_FLAG_FB_STANDBY) 
                && !chr.CheckChrFlag(BattleDefine.CHR_FLAG_FB_FINISH)
                && !chr.CheckChrFlag(BattleDefine.CHR_FLAG_FB_MOVE_SKILL)
                && !chr.CheckChrFlag(BattleDefine.CHR_FLAG_CONTINUE_HOWL))
            {
                //フルバーストフラグ及びパーティクル表示
                if (this.FullBurstCallBack != null)
                {
                    // The callback runs first, then the gauge is emptied and FB_FINISH set.
                    // OnRecoveryFB adds no more points while FB_FINISH stays set.
                    this.FullBurstCallBack();
                }
                FullBurstPoint = 0;
                SetChrFlag(BattleDefine.CHR_FLAG_FB_FINISH);

                chr.ClrChrFlag(BattleDefine.CHR_FLAG_FB_STANDBY);
            }

            // Without CONTINUE_HOWL the howl's invincibility ends here along with the shader
            // effect. With it, only that bit is consumed and INVINCIBLE stays set.
            if (!chr.CheckChrFlag(BattleDefine.CHR_FLAG_CONTINUE_HOWL))
            {
                chr.ClrChrFlag(BattleDefine.CHR_FLAG_INVINCIBLE);

                Shader.DisableInvincible();
            }
            else
            {
                chr.ClrChrFlag(BattleDefine.CHR_FLAG_CONTINUE_HOWL);
            }

            // The move-skill bit lasts for one howl: it blocks the burst above, then is cleared
            // here.
            if (chr.CheckChrFlag(BattleDefine.CHR_FLAG_FB_MOVE_SKILL))
            {
                chr.ClrChrFlag(BattleDefine.CHR_FLAG_FB_MOVE_SKILL);

            }
		});
	}

	/// <summary>
	/// Returns null when index is at or past the end, or when the slot holds the null left by a
	/// failed CreateWeapon. A negative index throws ArgumentOutOfRangeException from List.
	/// </summary>
	public WeaponBase GetWeaposData( int index )
	{
		if (mWeaponList.Count <= index)
		{
			return null;
		}

		return mWeaponList[index];
	}

	// 初期化
	public virtual void Initialize()
	{
		// Clears the weapons, so CreateWeapon calls must come after Initialize. Zeroing the flags
		// drops every state bit before RESERVED01 marks the character ready.
		mWeaponList.Clear();
		mCharacterFlag = 0x00000000;
		SetChrFlag(BattleDefine.CHR_FLAG_RESERVED01);
		// Collects every child Renderer, including inactive children is not requested, so only
		// active ones are found; Show and Hide switch these.
		Renderer []temp_render = gameObject.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < temp_render.Length; i++)
		{
			mMeshRenderer.Add(temp_render[i]);
		}

		// The shader controller gets this character, and later code calls Shader for invincibility
		// effects.
		mShader = gameObject.GetComponentSafe<ShaderController>();
		Shader.Initialize(this);
    }
	/// <summary>
	/// Entry for weapon hits. It records the attacker and may start a Telmerio knockback, then
	/// turns attacker, target and weapon into a point value with UtilityGame.GetDamageAddRate and
	/// passes it to the point overload.
	/// </summary>
	public virtual void OnDamage(CharacterCore core,WeaponBase damage, Vector3 _vec, int _downpoint  = 0, bool multiHit = false, bool rev = false)
	{
		if (CheckChrFlag(BattleDefine.CHR_FLAG_DEATH | BattleDefine.CHR_FLAG_RESERVED03 | BattleDefine.CHR_FLAG_UNDEATHABLE | CHR_FLAG_DAMAGE_GUARD))
		{
			return;
		}

		// During a full-burst duration hits carry no down damage, so they cannot build toward a
		// knockdown.
		if (CheckChrFlag(BattleDefine.CHR_FLAG_FB_DURATION))
		{
			_downpoint = 0;
		}

        // Recorded before the point overload, which reads LastAttacker to credit score.
        LastAttacker = core;

        if (CharType == CharacterType.Telmerio)
        {
            // Integer half of the maximum. With MaxDownResistance 100, a hit with down points 70
            // while 30 is stored passes both tests (70 >= 50, 100 >= 100) and gets knockback. A
            // hit of 40 on top of 90 reaches 130 and still knocks down in CheckDown, but gets no
            // knockback because 40 < 50.
            if (_downpoint >= (MaxDownResistance / 2))
            {
                if (DownResistance + _downpoint >= MaxDownResistance)
                {
                    if (this.IsNetCommunicateSelfPlayer())
                    {
                        //ダウンのノックバック処理
                        this.mDownMoveBezier.ClearControl();
                        // The path runs from the current position backwards along the hit
                        // direction, scaled by DOWN_MOVE_FORCE. Its control point is the end point
                        // with y set to 0.
                        this.mDownMoveBezier.StartPos = this.transform.position;
                        this.mDownMoveBezier.EndPos = this.transform.position - (_vec * BattleDefine.DOWN_MOVE_FORCE);
                        Vector3 nowPos = this.mDownMoveBezier.EndPos;
                        nowPos.y = 0;
                        this.mDownMoveBezier.AddControlPosition(nowPos);
                        this.mDownMoveTime = BattleDefine.DOWN_MOVE_TIME;

                        this.InitTurnMoveInfo();

                        // Only the owning client builds the path and sends the hit direction, so
                        // other clients get the same knockback through SetDownPos.
                        this.SendPhotonSyncData(PhotonSyncObject.SyncDataType.SetDownPos, _vec);
                    }
                }
            }
        }

		// The point overload repeats the guard and adds the online ownership check, so knockback
		// can be prepared here even when HP damage is then skipped.
		OnDamage(UtilityGame.GetDamageAddRate(core, this, damage), _downpoint, multiHit, rev);
		
		return;
	}

    /// <summary>
    /// Applies point damage. rev true means the call comes from received sync data, so the
    /// ownership check is skipped and a remote client can apply damage it does not own.
    /// </summary>
    public virtual void OnDamage(int _point, int _downpoint = 0, bool multiHit = false, bool rev = false)
    {
        if (CheckChrFlag(BattleDefine.CHR_FLAG_DEATH | BattleDefine.CHR_FLAG_RESERVED03 | BattleDefine.CHR_FLAG_UNDEATHABLE | CHR_FLAG_DAMAGE_GUARD))
        {
            return;
        }

        // Online with no network, damage is dropped rather than applied locally.
        if ((PhotonController.IsOnline) && (Application.internetReachability == NetworkReachability.NotReachable))
        {
            return;
        }

        //送信側にするか、受信側にするかを選択する
        if (!rev)
        {
            // Locally caused damage is applied only on the client that owns the character; the
            // others wait for its Damage sync.
            if (PhotonController.IsOnline)
            {
                if (!this.IsNetCommunicateSelfPlayer())
                {
                    return;
                }
            }
        }

        // Down damage is counted before HP changes, so a hit can start OnDown even when it also
        // kills.
        CheckDown(_downpoint);

        int damageRate = _point;
        // Every accepted hit costs at least 1 HP: a computed 0 or a negative value becomes 1.
        if (1 > damageRate)
        {
            damageRate = 1;
        }
        
        int damage = damageRate;

        //HPが負値にならないように調整する
        if (damage >= HitPoint)
        {
            // Only the score credit is capped to the HP left; HitPoint itself is reduced by the
            // uncapped amount below.
            damage = HitPoint;
        }

        // The attacker is found by UniqueID among players, so damage from a non-player attacker,
        // or a direct call with no LastAttacker, credits nobody.
        if (LastAttacker != null)
        {
            PlayerCore core = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(LastAttacker.UniqueID);
            if (core != null)
            {
                core.ScoreCtrl.AddGiveDamage(damage);
            }
        }

        // With HitPoint 30 and a hit of 50, the attacker is credited 30, HitPoint becomes -20 and
        // DEATH is set. DamageCoroutine then sets HitPoint to 0.
        this.HitPoint -= damageRate;
        if (HitPoint <= 0)
        {
            // A killing hit sends no Damage sync; DamageCoroutine sends Death instead.
            SetChrFlag(BattleDefine.CHR_FLAG_DEATH);
        }
        else
        {
            //送信関数を呼び出し、他プレイヤーのIDキャラクターのダメージ受信関数を呼び出すようにする
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.Damage, _point, _downpoint, multiHit ? 1 : 0);
        }

        // The coroutine picks the death or damage motion from the HP just set.
        StartCoroutine(DamageCoroutine(multiHit));

    }

    /// <summary>
    /// Heals HitPoint, capped at MaxHitPoint. It follows the same rule as OnDamage: locally started
    /// calls run only on the owning client, and rev true marks received data.
    /// </summary>
    public virtual void OnRecovery(int _point, bool rev = false)
	{
		//If you're dead you don't heal
		if (CheckChrFlag(BattleDefine.CHR_FLAG_DEATH | BattleDefine.CHR_FLAG_UNDEATHABLE))
		{
			return;
		}

        //送信側にするか、受信側にするかを選択する
        if (!rev)
        {
            if (PhotonController.IsOnline)
            {
                if (!this.IsNetCommunicateSelfPlayer())
                {
                    return;
                }
            }
        }

        // The sync goes out before the heal is applied locally, and it also goes out for received
        // calls.
        SendPhotonSyncData(PhotonSyncObject.SyncDataType.Recovery, _point);

		// With HitPoint 90, MaxHitPoint 100 and a heal of 25, the sum 115 is capped to 100.
		HitPoint += _point;
		if (HitPoint >= MaxHitPoint)
		{
			HitPoint = MaxHitPoint;
		}
        
	}

    /// <summary>
    /// Adds full-burst gauge points with the same ownership rule as OnRecovery. The sync is sent
    /// before the FB_FINISH check, so other clients receive it even when no points are added.
    /// </summary>
    public void OnRecoveryFB(int _point, bool rev = false)
    {
        //送信側にするか、受信側にするかを選択する
        if (!rev)
        {
            if (PhotonController.IsOnline)
            {
                if (!this.IsNetCommunicateSelfPlayer())
                {
                    return;
                }
            }
        }

        SendPhotonSyncData(PhotonSyncObject.SyncDataType.RecoveryFB, _point);

        //アクティブスキルの発動のためのポイントを足す
        if (this.CheckChrFlag(BattleDefine.CHR_FLAG_FB_FINISH))
        {
            return;
        }

        // With FB_MAX_VALUE 100 and a gauge at 90, adding 25 gives 115, which is capped to 100 and
        // moves the character into standby.
        this.FullBurstPoint += _point;
        if (this.FullBurstPoint >= BattleDefine.FB_MAX_VALUE)
        {
            this.FullBurstPoint = BattleDefine.FB_MAX_VALUE;

            //一回のみ行きたいので、最大値の時にも止まる
            if (!this.CheckChrFlag(BattleDefine.CHR_FLAG_FB_STANDBY))
            {
                // FB_STANDBY stays set after this, so further gains at the maximum do not create
                // the effect or play the sound again.
                this.SetChrFlag(BattleDefine.CHR_FLAG_FB_STANDBY);

                //ゲージ表示
                if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == this.OwnTeam)
                {
                    // The effect and sound are only shown for characters on the same team as the
                    // local playable character, and only once while the particle reference is
                    // kept.
                    if (this.mFullBurstParticle != null) { return; }
                    // The effect name uses the first four characters of Name, which comes from
                    // model_id.
                    this.mFullBurstParticle = ParticleManager.View(this.gameObject, StringExtension.Replacement("EHC_FullBurst_{0}", this.Name.Remove(4)));
                    if (this.mFullBurstParticle == null) { return; }
                    this.mFullBurstParticle.UseAnimator = true;
                    this.mFullBurstParticle.INAnimeName = "IN";

                    // Reached only when a new particle was created, so a failed lookup also skips
                    // the sound.
                    SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(this.gameObject, "BTL_ACTIVE_SKILL_MAX");
                }
            }
        }
    }

    /// <summary>
    /// Knockdown: empties the down gauge, starts the down timer and restarts the motion as DOWN.
    /// The DOWN start callback then sets CHR_FLAG_DOWN.
    /// </summary>
    public void OnDown(float time)
    {
		mDownResistance = 0f; // ダウン耐久値リセット
        SetDownTime(time);
		Motion.StopMotionAll();
		Motion.PlayMotion(MotionTag.DOWN, true);
	}

	/// <summary>
	/// Returns without adding a slot when the limit is reached or no WeaponManager exists. A failed
	/// creation still uses a slot.
	/// </summary>
	public void CreateWeapon(WeaponStatus _data,int _type=0)
	{
		if (mWeaponList.Count >= ChrDefine.WEAPON_POSSES_LIMIT)
		{
			return;
		}

        if (!SingletonByMonoBehaviour<WeaponManager>.HasInstance())
        {
            return;
        }

		WeaponBase wep = SingletonByMonoBehaviour<WeaponManager>.Instance.CreateWeapon(this, _data);
		if (wep == null)
		{
			mWeaponList.Add(null);
			return;
		}

		// Index is set before Add, so it equals the slot the weapon lands in.
		wep.Index = mWeaponList.Count;
		mWeaponList.Add(wep);

		// 索敵範囲を反映
		if (AttackRad < wep.Status.FiringRange)
		{
			// mAttackRad only grows here: with weapons of range 20 then 35 it ends at 35, and a
			// later 10-range weapon leaves it there.
			mAttackRad = wep.Status.FiringRange;
		}
	}

    /// <summary>
    /// Fills mTargetObjList with hostile players, units and bases closer than _hitrange to a point
    /// just in front of the character, plus turrets from GetTurretList. The result is true when
    /// anything was found.
    /// </summary>
    public bool CheckCharacterOnJudgeRange(float _hitrange)
	{
		mTargetObjList.Clear();
		// Distances are measured from a point 1.5 units ahead along the facing, not from the
		// character's own position.
		Vector3 pos =  transform.position + transform.forward * 1.5f;
        
		// プレイヤーのisActive状態を先に見る
		foreach (PlayerCore core in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(HostileTeam)) 
		{
			if (core == null) 
			{
				continue;
			}
			if (core.gameObject.activeSelf == false)
			{
				continue;
			}

			if (core.IsDeath)
			{
				continue;
			}

			// The test is strict: a target exactly at _hitrange is left out.
			float range = Vector3.Distance(pos, core.transform.position);
			if (range < _hitrange) 
			{
				AddTargetObjList(core);
			}
		}
		// 敵陣リストを総当りで検査する
        foreach (CharacterUnit unit in SystemBase<UnitController>.Instance.GetUnitList(HostileTeam))
		{
			// Unlike players, units are not filtered for active state or death.
			foreach (UnitCore core in unit.GetUnitArray()) 
			{
				if (core == null) 
				{
					continue;
				}
				float range = Vector3.Distance(pos, core.transform.position);
				if (range < _hitrange) 
				{
					AddTargetObjList(core);
				}
				
			}
		}

        foreach (BaseCommon baseobj in SystemBase<BaseController>.Instance.GetBaseList(HostileTeam))
		{
			if (baseobj == null || baseobj.transform == null) 
			{
				continue;
			}
			float range = Vector3.Distance(pos, baseobj.transform.position);
			if (range < _hitrange) 
			{
				AddTargetObjList(baseobj);
			}
			
		}

        // The turret list is taken without a team argument, so which turrets count depends on what
        // GetTurretList returns.
        foreach (TurretCore turretobj in SystemBase<TurretController>.Instance.GetTurretList())
        {
            if (turretobj == null)
            {
                continue;
            }
            float range = Vector3.Distance(pos, turretobj.transform.position);
            if (range < _hitrange)
            {
                AddTargetObjList(turretobj);
            }

        }
        return ((mTargetObjList.Count > 0) ? true : false);
	}

    /// <summary>
    /// コリダーを置き、そのコリダーの位置に向かって当たり判定する
    /// （誘引用）
    /// </summary>
    /// <returns><c>true</c>, if character on jud it range pull was checked, <c>false</c> otherwise.</returns>
    /// <param name="centerObj">Center object.</param>
    /// <param name="_hitrange">Hitrange.</param>
    public bool CheckCharacterOnJudgeRangePull(GameObject centerObj, float _hitrange)
    {
        // _hitrange is treated as a diameter: 10 gives a radius of 5 around centerObj, not around
        // this character.
        float rangeRadius = (_hitrange / 2);

        mTargetObjList.Clear();
        // FindRangeInTargetController takes its centre and radius from static settings, so both
        // must be set before the IsTargetInRange calls below.
        FindRangeInTargetController.Position = centerObj.transform.position;
        FindRangeInTargetController.Range = rangeRadius;

        // プレイヤーのisActive状態を先に見る
        foreach (PlayerCore core in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(HostileTeam))
        {
            if (core == null)
            {
                continue;
            }
            if (core.gameObject.activeSelf == false)
            {
                continue;
            }

            if (core.IsDeath)
            {
                continue;
            }

            // A player with the same UniqueID as this character is skipped, so the caster is not
            // pulled in.
            if (core.UniqueID == this.UniqueID)
            {
                continue;
            }

            if (FindRangeInTargetController.IsTargetInRange<PlayerCore>(core))
            {
                AddTargetObjList(core);
            }
        }
        // 敵陣リストを総当りで検査する
        foreach (CharacterUnit unit in SystemBase<UnitController>.Instance.GetUnitList(HostileTeam))
        {
            foreach (UnitCore core in unit.GetUnitArray())
            {
                if (core == null)
                {
                    continue;
                }

                if (FindRangeInTargetController.IsTargetInRange<UnitCore>(core))
                {
                    AddTargetObjList(core);
                }

            }
        }

        foreach (BaseCommon baseobj in SystemBase<BaseController>.Instance.GetBaseList(HostileTeam))
        {
            if (baseobj == null || baseobj.transform == null)
            {
                continue;
            }

            if (FindRangeInTargetController.IsTargetInRange<BaseCommon>(baseobj))
            {
                AddTargetObjList(baseobj);
            }

        }

        foreach (TurretCore turretobj in SystemBase<TurretController>.Instance.GetTurretList())
        {
            if (turretobj == null)
            {
                continue;
            }

            if (FindRangeInTargetController.IsTargetInRange<TurretCore>(turretobj))
            {
                AddTargetObjList(turretobj);
            }

        }

        return ((mTargetObjList.Count > 0) ? true : false);
    }

	/// <summary>
	/// Returns the first non-null weapon in list order whose range exceeds dis, not the longest
	/// one.
	/// </summary>
	public WeaponBase CheckRangeWeapon(float dis)
	{
		foreach (WeaponBase wepbase in mWeaponList)
		{
			if (wepbase == null)
			{
				continue;
			}
			// With ranges 10 and 30 and dis 15, the 30-range weapon is returned. With dis 30,
			// nothing is, since the check is strictly greater.
			if (wepbase.Status.FiringRange > dis) 
			{
				return wepbase;
			}
		}
		 return null;
	}

	/// <summary>
	/// UpdateMain counts mRecoilTime down and clears RECOIL when it reaches zero.
	/// </summary>
	public void SetRecoilTime(float _time)
	{
		SetChrFlag(BattleDefine.CHR_FLAG_RECOIL);
		mRecoilTime = _time;
	}

	/// <summary>
	/// A positive time starts a new countdown, a negative one resets with a zero interval, and zero
	/// keeps the current interval. INVINCIBLE is set in all three cases. Only Telmerio show the
	/// invincible shader.
	/// </summary>
	public void SetInvincibleTime(float _time)
	{
		// UpdateMain clears INVINCIBLE and turns the shader off once mInvincible's countdown
		// reports it is done.
		if (_time > 0f)
		{
			mInvincible.Interval = _time;
			mInvincible.CountDownReset();
		}
		else if (_time < 0f)
		{
			mInvincible.Interval = 0f;
			mInvincible.CountDownReset();
		}
		SetChrFlag(BattleDefine.CHR_FLAG_INVINCIBLE);
		if (CharType == CharacterType.Telmerio)
        {
            Shader.EnableInvincible();
		}
	}

	/// <summary>
	/// Sets only the timer; the DOWN motion and flag come from OnDown and its motion callback.
	/// </summary>
	protected void SetDownTime(float _time)
	{
		mDownInterval.Interval = _time;
		mDownInterval.CountDownReset();
	}

	/// <summary>
	/// Show and Hide return at once when already in the requested state, and they switch only the
	/// renderers collected by Initialize.
	/// </summary>
	public void Show()
	{
		if (mIsShow)
		{
			return;
		}
		mIsShow = true;
		for (int cnt = 0; cnt < mMeshRenderer.Count; cnt++)
		{
			mMeshRenderer[cnt].enabled = true;
		}
	}
	public void Hide()
	{
		if (!mIsShow)
		{
			return;
		}
		mIsShow = false;
		for (int cnt = 0; cnt < mMeshRenderer.Count; cnt++)
		{
			mMeshRenderer[cnt].enabled = false;
		}
	}

	/// <summary>
	/// Decides whether this client may apply and broadcast changes to this character. Offline
	/// battles allow all changes. A Telmerio belongs to the player with its UniqueID, and other
	/// types to the player id packed into UniqueID. The host takes over the main base and
	/// characters of disconnected players.
	/// </summary>
	public bool IsNetCommunicateSelfPlayer()
	{
		if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
		{
			return true;
		}

        // In an online battle with Photon not connected, no client owns anything, so OnDamage and
        // OnRecovery drop local changes.
        if (!PhotonController.IsOnline)
        {
            return false;
        }

        // A Telmerio's UniqueID is compared with the player id directly, without unpacking.
        if (this.CharType == CharacterType.Telmerio)
        {
            //もし切断らば
            if (PhotonController.Instance.IsDisconnectPlayer((int)this.UniqueID))
            {
                //ホストかどうか
                return PhotonController.IsHost;
            }

            //プレイヤー日置きした同期判定が自分と一緒かどうか
            if (this.UniqueID == SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId)
            {
                return true;
            }

            return false;
        }
        else
        {
            // The owning player id is taken from the bits of UniqueID at IDNUM_BASE_PLAYER, masked
            // with IDNUM_MASK_PLAYER.
            uint playerId = ((this.UniqueID >> (ChrDefine.IDNUM_BASE_PLAYER)) & ChrDefine.IDNUM_MASK_PLAYER);

            if (this.CharType == CharacterType.Base)
            {
                // The main base is owned by the host whatever player id its UniqueID holds.
                if ((this.UniqueID & ChrDefine.IDNUM_MASK_BASE) == ChrDefine.ID_BASE_MAIN)
                {
                    return PhotonController.IsHost;
                }
            }

            // When the owning player has disconnected, the host takes over their characters.
            if (PhotonController.Instance.IsDisconnectPlayer((int)playerId))
            {
                return PhotonController.IsHost;
            }

            if (playerId == SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId)
            {
                return true;
            }

            return playerId == SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId;
        }

    }

    /// <summary>
    /// Keeps the list free of duplicates, so an object found by two sources is listed once.
    /// </summary>
    public void AddTargetObjList(CharacterCore _core)
    {
        if (mTargetObjList.Contains(_core))
        {
            return;
        }
        mTargetObjList.Add(_core);
    }
    
    /// <summary>
    /// Clears the turn path's control points and its timer.
    /// </summary>
    public void InitTurnMoveInfo()
    {
        this.TurnMoveBezier.ClearControl();
        this.TurnMoveTime = 0f;
    }

	/// <summary>
	/// Adds Recovery once per mENRecovery interval until Energy reaches MaxEnergy. With Energy 95,
	/// MaxEnergy 100 and Recovery 10, one tick gives 105, which is capped to 100.
	/// </summary>
	private void RecoveryEN()
	{
		if (Energy >= MaxEnergy)
		{
			return;
		}

		if (mENRecovery.UpdateTime(true))
		{
			Energy += Recovery;
			if (Energy > MaxEnergy)
			{
				Energy = MaxEnergy;
			}
		}
	}

    /// <summary>
    /// The parameter carries down points from OnDamage. While already down, a hit only calls
    /// AgainDamageToDown and adds no down damage.
    /// </summary>
    protected virtual void CheckDown(int damage)
    {
        if (CheckChrFlag(BattleDefine.CHR_FLAG_DOWN))
        {
            AgainDamageToDown();
            return;
        }

        // 現在はリロード関係ないのでゾイド独自に耐久値を保持
        mDownResistance += damage;
        // With a maximum of 100 and 60 stored, a hit worth 40 reaches 100 and starts a knockdown
        // of DOWN_DURATION_TIME; OnDown then empties the gauge.
        if (mDownResistance >= mMaxDownResistance)
        {
            OnDown(ChrDefine.DOWN_DURATION_TIME);
        }
    }

    // 足軽兵＝復活時
    // ゾイド=ダウン時（ダウン状態での被弾
	protected virtual void AgainDamageToDown()
	{
		// Zero keeps mInvincible's current interval but sets INVINCIBLE again.
		SetInvincibleTime(0);// 無敵時間を削る
	}

	/// <summary>
	/// Units owned by a CharacterUnit report that unit's state.
	/// </summary>
	protected CharacterUnit.eUNITSTATE GetUnitState()
	{
        if (mUnitOwner == null) { return CharacterUnit.eUNITSTATE.NONE; }
		return mUnitOwner.UnitState;
	}

    /// <summary>
    /// Per-frame steps, in order: status update, energy regeneration, end of invincibility,
    /// down-gauge decay, end of the down motion, then hit recoil.
    /// </summary>
    protected virtual void UpdateMain()
    {
		mStatus.UpdateMain();

		// Energy regenerates only while CHR_FLAG_RECOVERY is set.
		if (CheckChrFlag(BattleDefine.CHR_FLAG_RECOVERY))
		{
			RecoveryEN();
		}
		// 無敵が設定されている場合
		if (mInvincible.Elapsed != 0f)
		{
			// 内部タイマーからの判定
			if (mInvincible.CountDownTime(false))
			{
				// Clearing the flag and the shader happens once, when the countdown ends.
				ClrChrFlag(BattleDefine.CHR_FLAG_INVINCIBLE);

				Shader.DisableInvincible();
			}
		}

		// ダウン状態でない限り回復する
		if (mDownResistance > 0)
		{
			// The decay runs whenever the gauge is above zero, including while DOWN is set. If
			// DOWN_RECOVERY times the frame delta is 2 and the gauge holds 1.5, it drops to -0.5
			// and is set to 0.
			mDownResistance -= ChrDefine.DOWN_RECOVERY * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (mDownResistance < 0)
			{
				mDownResistance = 0;
			}
        }

        // The DOWN motion ends when the timer runs out, but not for a dead or UNDEATHABLE
        // character, so a death motion is not stopped.
        if ((mDownInterval.Elapsed != 0f) && mDownInterval.CountDownTime(false) && ((CheckChrFlag(BattleDefine.CHR_FLAG_DEATH) == false))
            && ((CheckChrFlag(BattleDefine.CHR_FLAG_UNDEATHABLE) == false)))
        {
            Motion.StopMotion(MotionTag.DOWN, false);
        }
		// 被弾硬直
		if (mRecoilTime > 0)
		{
			// Counting uses battle delta time, so recoil pauses along with the battle clock.
			mRecoilTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (mRecoilTime <= 0)
			{
				mRecoilTime = 0;
				ClrChrFlag(BattleDefine.CHR_FLAG_RECOIL);
			}
        }

    }

	/// <summary>
	/// RESERVED03 stops a second death from running while one is in progress. DEATH is set only
	/// after RespawnCoroutine returns and all motions stop.
	/// </summary>
	protected virtual IEnumerator DeathCoroutine(bool playAnime)
	{
		if (CheckChrFlag(BattleDefine.CHR_FLAG_RESERVED03))
		{
			yield break;
		}

		SetChrFlag(BattleDefine.CHR_FLAG_RESERVED03);

		// The base version waits one frame, and subclasses can override it to hold the character
		// in this phase longer.
		yield return RespawnCoroutine();

		Motion.StopMotionAll();
		
		ClrChrFlag(BattleDefine.CHR_FLAG_RESERVED03);
		SetChrFlag( BattleDefine.CHR_FLAG_DEATH);
	}

    /// <summary>
    /// Runs the same sequence as DeathCoroutine, with the same RESERVED03 guard.
    /// </summary>
    protected virtual IEnumerator DeathCoroutineToRetry(bool playAnime)
    {
        if (CheckChrFlag(BattleDefine.CHR_FLAG_RESERVED03))
        {
            yield break;
        }

        SetChrFlag(BattleDefine.CHR_FLAG_RESERVED03);

        yield return RespawnCoroutine();

        Motion.StopMotionAll();

        ClrChrFlag(BattleDefine.CHR_FLAG_RESERVED03);
        SetChrFlag(BattleDefine.CHR_FLAG_DEATH);
    }

	protected virtual IEnumerator RespawnCoroutine()
	{
		yield return 0;
	}

	protected virtual IEnumerator DamageCoroutine(bool multiHit)
	{
		// The Unity bool test catches a destroyed component, and an inactive object gets no motion
		// change.
		if (!(this) || !gameObject.activeInHierarchy)
		{
			yield break;
		}

        // HP may be negative after OnDamage, so it is set to 0 before anything reads it.
        if (IsDeath || (HitPoint <= 0))
        {
            HitPoint = 0;

            // Only the owning client plays the death and sends Death; others react to that sync.
            if (!this.IsNetCommunicateSelfPlayer())
            {
                yield break;
            }

            // A standing character plays the DEATH motion, while a downed one drops DOWN and is
            // marked dead at once, with no death animation.
            if (CheckChrFlag(BattleDefine.CHR_FLAG_DOWN) == false)
            {
                Motion.PlayMotion(MotionTag.DEATH, true);
                StartCoroutine(DeathCoroutine(true));
            }
            else
            {
                ClrChrFlag(BattleDefine.CHR_FLAG_DOWN);

                //殺された人をチェックします
                SetChrFlag(BattleDefine.CHR_FLAG_DEATH);
                StartCoroutine(DeathCoroutine(false));
            }

            // Death is sent whether or not the character was down.
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.Death);
        }
        else if (!multiHit)
        {
            // ダウン中の被弾モーションは無し
            if (CheckChrFlag(BattleDefine.CHR_FLAG_DOWN))
            {
                yield break;
            }

            // Multi-hit damage plays no flinch motion, so repeated ticks do not restart DAMAGE
            // each time.
            Motion.PlayMotion(MotionTag.DAMAGE, true);
        }

    }

    /// <summary>
    /// Adds permanent tolerances from the comma-separated ids in mstData.tolerance. When that text
    /// is empty, mstData first reflects each weapon's status, so weapons must be created before
    /// this is called.
    /// </summary>
    protected void AddTolerance(MstMonster mstData)
    {
        if (StringExtension.IsNullOrEmpty(mstData.tolerance))
        {
            //------[ データベースにまだ耐性が無ければ、武器から報酬👑 ]-----------
            foreach (WeaponBase elem in this.WeaponList)
            {
                if (elem == null) { continue; }
                // The second check below runs after this loop, so whatever ReflectionTolerance
                // leaves in mstData.tolerance is used.
                mstData.ReflectionTolerance(elem.Status);
            }
        }

        //------[ 耐性を加算 ]------
        if (!StringExtension.IsNullOrEmpty(mstData.tolerance))
        {
            string[] tolerances = mstData.tolerance.Split(',');
            foreach (string elem in tolerances)
            {
                // Empty entries from doubled or trailing commas are skipped: "a,,b," yields the
                // ids a and b. Unknown ids are skipped by the null check.
                if (StringExtension.IsNullOrEmpty(elem)) { continue; }

                MstTolerance mstTolerance = ILoadJsonUserDefault<MstTolerance>.GetInstance().Get(elem);
                if (mstTolerance == null) { continue; }
                this.Status.AddEternityTolerance(mstTolerance);
            }
        }

    }


    /// <summary>
    /// Creates every helper object that the other methods use. It runs before Initialize or
    /// ParameterSetting, which rely on the weapon list, status and motion being present.
    /// </summary>
    protected virtual void Awake()
	{
		mWeaponList = new List<WeaponBase>();
		mENRecovery = new IntervalController();
		mInvincible = new IntervalController();
		mDownInterval = new IntervalController();
		mMeshRenderer = new List<Renderer>();
		mStatus = new StatusController();
		_EventController = new CharacterEventController();

		mStatus.Initialize(this);
		_EventController.Initialize(this);

		mENRecovery.Interval = BattleDefine.EN_RECOVERY_INTERVAL;
		mInvincible.Interval = BattleDefine.REVIVE_INVINCIBLE_TIME;
		mDownInterval.Interval = ChrDefine.DOWN_DURATION_TIME;

		// Bases get no motion controller, which is why ParameterSetting checks Motion for null.
		if (CharType != CharacterType.Base)
		{
			mMotion = this.GetComponentSafe<CharacterMotionController>();
		}
	}

	/// <summary>
	/// Nothing ticks outside the main battle phase or before Initialize has set RESERVED01.
	/// </summary>
	protected virtual void Update()
	{
		if (!BattleProcessController.IsBattleMain)
		{
			return;
		}		
		
		if (!IsInit)
		{
			return;
		}

		UpdateMain();
	}

    /// <summary>
    /// Stops the full-burst effect at once when the object is disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (mFullBurstParticle == null)
        {
            return;
        }

        mFullBurstParticle.StopImmediate();
    }
    
    /// <summary>
    /// Builds a text breakdown of one weapon hit and stores it in BattleDebugGUI when attacker or
    /// target is a player. It changes no HP.
    /// </summary>
    public void DebugLogCharacterDamage(CharacterCore core, WeaponBase damage)
    {
        // Returns early when neither side is Telmerio and a non-Soldier attacks a Soldier, for
        // example a Base hitting a Soldier.
        if (core.CharType != CharacterType.Telmerio && this.CharType != CharacterType.Telmerio
            && core.CharType != CharacterType.Soldier && this.CharType == CharacterType.Soldier)
        {
            return;
        }

        int damageRate = UtilityGame.GetDamageAddRate(core, this, damage);

        int damageValue;
        // A computed damage below 1 logs as 0 for a Base attacker and as 1 for everyone else.
        if (damageRate < 1)
        {
            if (core.CharType == CharacterType.Base)
            {
                damageValue = 0;
            }
            else
            {
                damageValue = 1;
            }
        }
        else
        {
            damageValue = damageRate;
        }

        damageRate = damageValue;

        int remainHp = this.HitPoint - damageRate;

        if (remainHp < 0)
        {
            remainHp = 0;
        }

        int attackValue = core.Attack;
        int defenseValue = this.Defense;

        float weaponValue;

        // The weapon value is chosen by target type: units for Soldier and Turret, base attack for
        // Base, Telmerio attack otherwise.
        switch (this.CharType)
        {
            case CharacterType.Soldier:
            case CharacterType.Turret:
                weaponValue = damage.AttackUnit;
                break;
                
            case CharacterType.Base:
                weaponValue = damage.AttackBase;
                break;

            default:
                weaponValue = damage.AttackTelmerio;
                break;
        }

        //ダメージ計算の内訳表示
        string exBuffString;

        //倍率のチェック
        float rateCoefficient = 1.0f;
        // A target type not listed, such as None, keeps the 1.0 coefficient.
        switch (this.CharType)
        {
            case CharacterType.Telmerio:
            case CharacterType.General:
                rateCoefficient = core.TelmerioDamage;
                break;
            case CharacterType.Soldier:
            case CharacterType.Turret:
                rateCoefficient = core.SoldierDamage;
                break;
            case CharacterType.Base:
                rateCoefficient = core.BaseDamage;
                break;
        }

        CharacterRollSetting rollSetting = core.CharacterRollSetting;
        float rollRate = UtilityGame.GetRollDamageRate(rollSetting, this);
        
        //威力のチェック
        if (damage.Level == 0)
        {
            // At level 0 the weapon value is logged alone.
            exBuffString = weaponValue.ToString();
        }
        else
        {
            float attackvalue;
            switch (this.CharType)
            {
                case CharacterType.Soldier:
                case CharacterType.Turret:
                    attackvalue = damage.Status.Attack;
                    break;

                case CharacterType.Base:
                    attackvalue = damage.Status.AttackBase;
                    break;

                default:
                    attackvalue = damage.Status.AttackTelmerio;
                    break;
            }

            // Above level 0 the log shows the weapon value followed by the status attack and the
            // boost coefficient for that level.
            exBuffString = StringExtension.Replacement("{0}({1}x{2})", weaponValue, attackvalue, damage.Status.GetBoostCoef(damage.Level, BoostCoefData.BoostStatusTarget.Attack));
        }

        string logString = StringExtension.Replacement
                                                ("Target:{0}|HP:{1}/{2}|TotalDamage:{3}|AttackValue:{4}|Defense:{5}|WeaponValue:{6}|Rate:{7}|RollDamageRate:{8}|",
                                                    CharType.ToString(),
                                                    remainHp.ToString(),
                                                    this.MaxHitPoint.ToString(),
                                                    damageRate.ToString(),
                                                    attackValue.ToString(),
                                                    defenseValue.ToString(),
                                                     exBuffString,
                                                    rateCoefficient.ToString(),
                                                    rollRate.ToString()
                                                    );
                                                

        string achierInfoString = "<color={0}>[DAMAGE]</color> Attacker:{1} ";

        switch (core.CharType)
        {
            case CharacterType.Telmerio:
                achierInfoString = StringExtension.Replacement(achierInfoString, "cyan", "Telmerio");
                break;

            case CharacterType.Soldier:
                achierInfoString = StringExtension.Replacement(achierInfoString, "green", "Soldier");
                break;
        }
        // Only the latest matching hit is kept, because each call overwrites lastDamageLog.
        if (core.IsPlayer || this.IsPlayer)
        {
            Singleton<BattleDebugGUI>.GetInstance().lastDamageLog = logString;
        }
    }

}
