/*
 * Holds one character's weapon state: owner, status data, attack values, ammunition and timers,
 * muzzle rotation and lock-on lists. SetUp must run first: it stores the owner and status, copies
 * the raw attack values, applies role ratios for Telmerio owners, builds the enchant controller
 * and finds the muzzle objects under the mount joint. Most members read Status or Owner and so
 * depend on that call. Derived weapons fire through the protected helpers (UseCost, PlayMotion,
 * PlayFireSE, PlayWeaponAnime) and then call PostExecute, which applies recoil and cooldown.
 * Terminate hides the guide, clears the failure flag and stops sound and motion.
 */
using UnityEngine;
using System.Collections.Generic;

//==========================================================
/// <summary>
/// 各種武器の基底クラス
/// </summary>
//==========================================================
public class WeaponBase : MonoBehaviour
{
    #region 変数
    //----- メンバー変数 -----
    [SerializeField] private int _Index;						// ゾイドコア内の武器リスト番号
    /// <summary>
    /// Zero-based as far as effect names go: PlayHitParticle and PlayImpactParticle append Level +
    /// 1, so level 0 selects the "_Lv1" effect. Every boosted value also passes Level to
    /// GetBoostCoef.
    /// </summary>
    [SerializeField] private int _Level;                        // 武器レベル
    [SerializeField] private CharacterCore _Owner;              // 持ち主
    /// <summary>
    /// Assigned only in SetUp. BulletParticleName checks it for null, but most other members read
    /// it without a check.
    /// </summary>
    [SerializeField] private WeaponStatus _Status;              // 武器ステータス
    [SerializeField]
    private EnchantController _Enchant;                 		// エンチャント情報
	/// <summary>
	/// Filled lazily by GetBulletEffect, and only while null or empty, so a value set in the
	/// inspector is kept.
	/// </summary>
	[SerializeField] private string[] _BulletEffectName;		// 弾丸エフェクト名
    /// <summary>
    /// The three raw attack values are copied from the status in SetUp; the Attack* properties
    /// multiply them by the role ratio and the level boost.
    /// </summary>
    [SerializeField] private int _AttackUnit;                   // 攻撃力(兵士)
    [SerializeField] private int _AttackTelmerio;                  // 攻撃力(ゾイド)
    [SerializeField] private int _AttackBase;                   // 攻撃力(駐屯基地)
    /// <summary>
    /// The ratios default to 1, so owners that are not Telmerio, and targets with no matching
    /// proper entry, keep the raw attack.
    /// </summary>
    [SerializeField] private float _ProperUnitRatio = 1f;       // 適正比率(ユニット)

    [SerializeField] private float _ProperTelmerioRatio = 1f;      // 適正比率(ゾイド)

    [SerializeField] private float _ProperBaseRatio = 1f;       // 適正比率(駐屯基地)

    /// <summary>
    /// Set by UseDurationCost when energy cannot cover the duration cost, and cleared by Terminate.
    /// </summary>
    [SerializeField] private bool _Failure;                     // 失敗フラグ(消費エネルギー不足でトリガーを引けない状態)
    [SerializeField] private bool _ViewGuide;                   // 照準ガイド表示フラグ
    /// <summary>
    /// Reserve rounds outside the magazine; Reload moves rounds from here into MagazineCount.
    /// </summary>
    [SerializeField] private int _BulletCount;
    [SerializeField] private int _MagazineCount;                // 残弾数(現在装填されている弾丸の数)
    /// <summary>
    /// Counts down in the derived Update. While it is nonzero, SetCoolTime leaves ReuseTime alone.
    /// </summary>
    [SerializeField] private float _ReloadTime;                 // リロード時間
    [SerializeField] private List<GameObject> _MuzzleList;      // 射出口リスト
    /// <summary>
    /// Index into _MuzzleList. It wraps back to 0 once it reaches Count, both in Muzzle and in
    /// NextMuzzle.
    /// </summary>
    [SerializeField] private int _CurrentMuzzleList;            // 射出口リストの現在インデックス番号
    /// <summary>
    /// When true, UseCost lets player owners fire without taking energy.
    /// </summary>
    private bool _EnergyInfinite;                               // エネルギー無限状態(リプレイ用)
    
    /// <summary>
    /// Found under the mount joint in SetUp. It stays null when there is no mount position or the
    /// joint is not found, and the weapon-anime helpers then do nothing.
    /// </summary>
    private Animator _Animator;                                 // アニメーション
    
    /// <summary>
    /// Set from WeaponCoolTimeRate by SetCoolTime, counted down to 0 in the derived Update, and
    /// reset to 0 by LevelUp.
    /// </summary>
    [SerializeField] private float _ReuseTime;                  // 武器を使用できるまでの待ち時間

    /// <summary>
    /// IsLockon is true whenever this list has entries.
    /// </summary>
    [SerializeField] public List<CharacterCore> _LockOnList = new List<CharacterCore>();         // ロックオン対象リスト
    /// <summary>
    /// Holds the lock-on effects that the derived class adds alongside targets, and only on the
    /// locally controlling instance.
    /// </summary>
    public List<ParticleController> LockonParticleList = new List<ParticleController>();   // ロックオンパーティクルリスト

    public bool executeCanceled = false;    // 発動キャンセルフラグ

    public int _LockonIndex;    // 同時に誘導可能な数
    public float _LockonDelayTime; // 誘導遅延時間
    public float _LockonDelay = 0.05f; // 誘導間隔
    #endregion

    #region プロパティ
    /// <summary>
    /// ゾイドコア内の武器リスト番号
    /// </summary>
    public int Index
    {
        get { return _Index; }
        set { _Index = value; }
    }

    /// <summary>
    /// エンチャント情報
    /// </summary>
    public EnchantController Enchant
    {
        get { return _Enchant; }
    }

    /// <summary>
    /// 武器レベル
    /// </summary>
	public int Level { get { return _Level; } protected set { _Level = value; } }

    /// <summary>
    /// 持ち主
    /// </summary>
    public CharacterCore Owner { get { return _Owner; } }

    /// <summary>
    /// 武器ステータス
    /// </summary>
    public virtual WeaponStatus Status { get { return _Status; } }

    /// <summary>
	/// 通常弾か
	/// </summary>
	public bool IsShoot
	{
		get
		{
            // 通常弾丸かどうかを判定させるためにパラメータをそのまま返す
            return string.IsNullOrEmpty(Status.Ballistic) && string.IsNullOrEmpty(Status.HitTrigger);
		}
	}

    /// <summary>
    /// 攻撃力(兵士)
    /// </summary>
    public float AttackUnit
    {
        get
        {
			// Example: raw 100, role ratio 1.2 and attack boost 1.5 give 100 * 1.2 * 1.5 = 180.
			return _AttackUnit * _ProperUnitRatio * Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.Attack);
        }
    }

    /// <summary>
    /// 攻撃力(ゾイド)
    /// </summary>
    public float AttackTelmerio
    {
        get
        {
			return _AttackTelmerio * _ProperTelmerioRatio * Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.Attack);
        }
    }

    /// <summary>
    /// 攻撃力(駐屯基地)
    /// </summary>
    public float AttackBase
    {
        get
        {
            return _AttackBase * _ProperBaseRatio * Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.Attack);
        }
    }

    /// <summary>
    /// 消費エネルギー量
    /// </summary>
    public int EnergyCost
    {
        get
        {
			// The int cast truncates. Cost 15 with a boost of 1.1 gives 16.5, which becomes 16.
			return (int)(_Status.Cost * _Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.Cost));
        }
    }

    /// <summary>
    /// 射程：有効射程
    /// </summary>
    public float FiringRange
    {
        get
        {
			// Boosted range. UseCost and the launch guide use this value; the variable-ballistic
			// guide in the derived class reads the raw Status.FiringRange instead.
			return _Status.FiringRange * _Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.FiringRange);
        }
    }

    /// <summary>
    /// 失敗フラグ(消費エネルギー不足でトリガーを引けない状態)
    /// </summary>
    public bool IsFailure
    {
        get { return _Failure; }
        set { _Failure = value; }
    }

    /// <summary>
    /// 照準ガイド表示フラグ
    /// </summary>
    public bool ViewGuide
    {
        get { return _ViewGuide; }
        // The setter calls SetActiveWeaponGuide on every assignment, even when the value does not
        // change. The base version is empty; the derived bullet weapon shows or hides its guide
        // there.
        set { _ViewGuide = value; SetActiveWeaponGuide(_ViewGuide); }
    }

    /// <summary>
    /// 装填弾数
    /// </summary>
    public int BulletCount { get { return _BulletCount; } protected set { _BulletCount = value; } }

    /// <summary>
    /// 残弾数(現在装填されている弾丸の数)
    /// </summary>
    public int MagazineCount { get { return _MagazineCount; } protected set { _MagazineCount = value; } }
    
    /// <summary>
    /// リロード時間
    /// </summary>
    public float ReloadTime { get { return _ReloadTime; } protected set { _ReloadTime = value; } }

    /// <summary>
    /// 再使用までの最小待ち時間
    /// </summary>
    public float ReuseTime { get { return _ReuseTime; } protected set { _ReuseTime = value; } }
    
    /// <summary>
    /// 武器の発射口
    /// </summary>
    public GameObject Muzzle
    {
        get
        {
            // With no muzzles, the owner's object is returned and nothing advances. Otherwise each
            // read returns the current muzzle and moves on. With two muzzles, reads return [0],
            // then [1], then [0] again.
            if (_MuzzleList == null || _MuzzleList.Count == 0)
                return Owner.gameObject;

            GameObject mz = _MuzzleList[_CurrentMuzzleList];
            _CurrentMuzzleList++;
            if (_MuzzleList.Count <= _CurrentMuzzleList)
            {
                _CurrentMuzzleList = 0;
            }

            return mz;
        }
    }

    /// <summary>
    /// 武器の発射口(UPDATEなし)
    /// </summary>
    public GameObject MuzzlePeek
    {
        get
        {
            if (_MuzzleList == null || _MuzzleList.Count == 0)
                return Owner.gameObject;

            // Same fallback as Muzzle, but the index is not advanced, so repeated reads return the
            // same object.
            return _MuzzleList[_CurrentMuzzleList];
        }
    }

    /// <summary>
    /// 現在使用している発射口リスト番号
    /// </summary>
    public int MuzzleIndex { get { return _CurrentMuzzleList; } }

    /// <summary>
    /// エネルギー無限状態
    /// </summary>
    protected bool EnergyInfinite { get { return _EnergyInfinite; } set { _EnergyInfinite = value; } }

    /// <summary>
    /// ロックオン中か
    /// </summary>
    public bool IsLockon
    {
        get { return (_LockOnList.Count > 0) ? true : false; }
    }

    /// <summary>
    /// 弾のパーティクル
    /// </summary>
    public virtual string BulletParticleName
    {
        get
        {
            // Returns an empty string when there is no status. With a single effect name, that
            // name is always used. With more, the name is picked by MuzzleIndex modulo the count;
            // for example, three names and MuzzleIndex 4 select index 1.
            if (Status == null) return string.Empty;

            GetBulletEffect();
            if (_BulletEffectName.Length == 1)
                return _BulletEffectName[0];

            int index = MuzzleIndex % _BulletEffectName.Length;
            return _BulletEffectName[index];
        }
    }

    /// <summary>
    /// 武器クールタイム 各武器に設定されているCoolTimeをタイムコントローラで設定されている速度で再編成して返す
    /// </summary>
    public float WeaponCoolTimeRate
    {
        // Example: a status cool time of 2.0 and an owner rate of 0.5 give 1.0 second of reuse
        // time.
        get { return (Status.CoolTime  * Owner.CoolTimeRate); }
    }
    #endregion
    
    #region メソッド
    #region 共通処理
    /// <summary>
    /// 射撃音の再生
    /// </summary>
	protected void PlayFireSE()
	{
        if(string.IsNullOrEmpty(_Status.FireSE))
            return;

        // The sound is requested on this weapon's own object, while PlayHitSE plays on the object
        // that was hit.
        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, _Status.FireSE);
	}

	/// <summary>
	/// 射撃音の終了
	/// </summary>
	protected void StopFireSE()
	{
		if (string.IsNullOrEmpty (_Status.FireSE))
			return;

		SingletonByMonoBehaviour<AudioManager3D>.Instance.StopSE(_Status.FireSE);
	}

    /// <summary>
    /// モーションの再生
    /// </summary>
    protected bool PlayMotion()
    {
        // Returns false when no motion is configured. Otherwise it asks the owner to repeat the
        // motion and returns true.
        if (Status.MotionName == MotionTag.NONE)
            return false;

        Owner.Motion.PlayMotionRepeat(Status.MotionName);
        return true;
    }

    /// <summary>
    /// モーションの停止
    /// </summary>
    protected void StopMotion()
    {
		// Unlike PlayMotion there is no NONE check here, and Terminate calls this every time.
		Owner.Motion.StopMotion(Status.MotionName, false);
    }

    /// <summary>
    /// アニメーションの再生
    /// </summary>
	protected void PlayWeaponAnime()
	{
		if (_Animator == null || string.IsNullOrEmpty(_Status.AnimeName))
			return;

		_Animator.SetBool(_Status.AnimeName, true);
	}

	/// <summary>
	/// アニメーションの停止
	/// </summary>
	protected void StopWeaponAnime()
	{
		if (_Animator == null || string.IsNullOrEmpty(_Status.AnimeName))
			return;

		_Animator.SetBool(_Status.AnimeName, false);
	}

    /// <summary>
    /// 弾丸発射コスト発生処理
    /// </summary>
    protected bool UseCost()
    {
        // Owners that are not players never pay energy. Example: energy 30 and EnergyCost 40 give
        // -10, so the method returns false and energy is left unchanged.
        if (!Owner.IsPlayer)
            return true;

        // エネルギー無限ならコスト処理をskip
        if (EnergyInfinite)
            return true;

        int tmpEnergy = Owner.Energy - EnergyCost;
        if (tmpEnergy < 0)
        {
            return false;
        }
        else
        {
            Owner.Energy = tmpEnergy;
            return true;
        }
    }

    /// <summary>
    /// 継続コスト発生
    /// </summary>
    protected void UseDurationCost()
    {
        // Unlike UseCost, there is no player or infinite-energy check here. A shortfall leaves
        // energy unchanged and raises the failure flag instead of returning a result.
        int tmpEnergy = Owner.Energy - Status.DurationCost;
        if (tmpEnergy < 0)
        {
            _Failure = true;
        }
        else
        {
            Owner.Energy = tmpEnergy;
        }
    }

    /// <summary>
    /// 同期用データ
    /// </summary>
    public virtual string SendParameter
    {
        get
        {
            // Base weapons send no sync data; derived weapons can override this.
            return null;
        }
    }
    #endregion
    /// <summary>
    /// 武器の反動
    /// </summary>
    protected void SetRecoilTime()
	{
		// 反動が0なら何もしない
		if (Status.RecoilTime <= 0.0f)
			return;

        // Non-positive recoil times return early, so the owner's recoil is never set to zero or
        // below here.
        Owner.SetRecoilTime(Status.RecoilTime);
	}

    /// <summary>
    /// クールタイム設定
    /// </summary>
    protected void SetCoolTime()
    {
		// リロード中は何もしない
		if (ReloadTime != 0)
			return;

        // A nonzero ReloadTime means a reload is counting down, so no cooldown is set then. After
        // a magazine runs dry, the reload time applies instead of the cool time.
        ReuseTime = WeaponCoolTimeRate;
    }

    /// <summary>
    /// 武器の実行ができるかどうか
    /// </summary>
    /// <returns>発行器の実行ができるか</returns>
    public virtual bool CanExecute()
    {
        return true;
    }

    /// <summary>
    /// 予測線をセット
    /// </summary>
    protected virtual void SetActiveWeaponGuide(bool active)
    {
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    public virtual void Terminate()
    {
        // The guide is switched off through the property so that the derived SetActiveWeaponGuide
        // hides the guide and stops the lock-on search.
        if (ViewGuide)
        {
            ViewGuide = false;
        }

        IsFailure = false;

        StopFireSE();
        StopMotion();
    }

    /// <summary>
    /// 初期セットアップ
    /// </summary>
    /// <param name="_owner">武器の持ち主</param>
    /// <param name="_data">武器ステータス</param>
    public virtual void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        // Owner and status are stored first, because the muzzle search and the enchant setup below
        // read _Owner.
        _Owner = _owner;		// 武器の持ち主
        _Status = _data;        // 武器ステータス

        // 攻撃力
        _AttackUnit = _Status.Attack;
        _AttackTelmerio = _Status.AttackTelmerio;
        _AttackBase = _Status.AttackBase;
        // Only Telmerio owners get role-based ratios; the other types keep 1.
        if (_owner.CharType == CharacterCore.CharacterType.Telmerio)
        {
            setProperRatio(_owner as PlayerCore, _data);
        }

        MstEnchant mEnchant;
        // If there is no enchant name, or the master lookup returns null, _Enchant keeps its
        // previous value.
        if (!string.IsNullOrEmpty(_data.EnchantName))
        {
            mEnchant = ILoadJsonUserDefault<MstEnchant>.GetInstance().Get(_data.EnchantName);
            if (mEnchant != null)
            {
                _Enchant = new EnchantController();
                _Enchant.Initailize(_Owner, mEnchant);
            }
        }

        // Without muzzle names, _MuzzleList is left as it is, and Muzzle and MuzzlePeek fall back
        // to the owner's object when it is null or empty.
        if (string.IsNullOrEmpty(_data.Muzzle))
            return;

        _MuzzleList = new List<GameObject>();

        // 発射口取得
        string[] muzzle = _data.Muzzle.Split(',');

        GameObject baseGameObject = Owner.gameObject;
        // マウント箇所から発射口を探す
        if (!string.IsNullOrEmpty(_data.MountPosition))
        {
            // If no joint matches, every "02" in the mount name is replaced by "01" and the search
            // runs again. The replaced name is written back into the shared status object.
            baseGameObject = ModelJointCashier.GetJoint(_Owner.gameObject, _data.MountPosition, 10);
            if (baseGameObject == null)
            {
                _data.MountPosition = _data.MountPosition.Replace("02", "01");
                baseGameObject = ModelJointCashier.GetJoint(_Owner.gameObject, _data.MountPosition, 10);
            }
            if (baseGameObject == null)
            {
                Debug.LogError("Not Find MountPosition Name:{0}".Replacement(_data.MountPosition));
            }
            else
            {
                _Animator = baseGameObject.GetComponentInChildren<Animator>();
            }
        }

        // If the mount joint is still missing, muzzles are searched for under the owner's root
        // object.
        if (baseGameObject == null)
            baseGameObject = Owner.gameObject;

        // マウント箇所の下に位置するjointから、発射口名のgameObjectを検索する
        GameObject joint;
        // The loop stops at the first muzzle name that cannot be found. With "A,B,C" and B
        // missing, the list holds only A.
        foreach (var jointName in muzzle)
        {
            joint = baseGameObject.FindDeepest(jointName, 15, false);
            if (joint == null)
                return;

            _MuzzleList.Add(joint);
        }
	}

    /// <summary>
    /// 実行
    /// </summary>
    /// <param name="_target">目標検索オブジェクト</param>
    public virtual void Exec(CharacterCore _target = null)
    {
    }

    public virtual void ExecSync(string data = null) { }

    /// <summary>
    /// レベルアップ
    /// </summary>
    public virtual void LevelUp()
    {
		// Resetting ReuseTime makes the weapon usable again at once after a level-up.
		Level += 1;

        ReuseTime = 0;
    }

    /// <summary>
    /// レベル指定LvUP
    /// </summary>
    /// <param name="newLevel">新しいレベル</param>
    public virtual void LevelUp(int newLevel)
    {
        Level = newLevel;

        ReuseTime = 0;
    }

    /// <summary>
    /// 発射口(GameObject)を返す
    /// </summary>
    /// <param name="index">発射口リスト番号</param>
    public GameObject GetMuzzle(int index)
    {
        // Returns null for a null list or an index out of range, instead of throwing.
        if(_MuzzleList == null || index < 0 || _MuzzleList.Count <= index )
            return null;

        return _MuzzleList[index];
    }

    /// <summary>
    /// 次に用いる発射口に切り替える
    /// </summary>
    public void NextMuzzle()
    {
        // With an empty list, the index goes to 1 and is reset to 0 straight away.
        if (_MuzzleList == null)
            return;

        _CurrentMuzzleList++;
        if (_MuzzleList.Count <= _CurrentMuzzleList)
        {
            _CurrentMuzzleList = 0;
        }
    }

    /// <summary>
    /// パーティクルが「_,_,_」に対応していない場合の弾用の配列を返す
    /// </summary>
	public string[] GetBulletEffect()
	{
		// Status.EffectName is split on commas, so "A,B" yields two names that BulletParticleName
		// rotates by muzzle.
		if (_BulletEffectName == null || _BulletEffectName.Length == 0)
			_BulletEffectName = Status.EffectName.Split(',');

		return _BulletEffectName;
	}
    
    /// <summary>
    /// 弾倉交換
    /// </summary>
    public void Reload()
    {
        // The magazine is overwritten rather than topped up. A reserve of 25 with magazine size 10
        // loads 10 and leaves 15; a reserve of 4 loads 4 and leaves 0; a reserve of 0 leaves the
        // magazine at 0.
        int remain = BulletCount;
        // 弾倉に入る弾数
        // 予備の弾丸が弾倉に満たない場合は、
        // 残弾全てを使用する
        int magazineCount = 0;
        if (remain > 0)
        {
            if (remain >= Status.MagazineCount)
            {
                magazineCount = Status.MagazineCount;
            }
            else
            {
                magazineCount = BulletCount;
            }
        }

        MagazineCount = magazineCount;
        BulletCount -= magazineCount;


        // Clearing ReloadTime ends the reload countdown, including when Reload is called directly.
        ReloadTime = 0;
    }

    /// <summary>
    /// 着弾時の音を鳴らす
    /// </summary>
	/// <param name="hitObj">着弾したオブジェクト</param>
	public void PlayHitSE(GameObject hitObj)
	{
        if (string.IsNullOrEmpty(_Status.HitSE))
            return;

		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(hitObj, _Status.HitSE);
    }

    /// <summary>
    /// 着弾時に着弾エフェクト再生
    /// </summary>
	/// <param name="hitObj">着弾したオブジェクト</param>
	public void PlayHitParticle(GameObject hitObj)
    {
        // The effect name combines the status effect name and Level + 1; level 2 selects the
        // "_Lv3" variant.
        ParticleManager.View(hitObj, "EHC_Hit{0}_Lv{1}".Replacement(Status.EffectName, Level + 1));
    }

    /// <summary>
    /// 着弾時に着弾エフェクト再生
    /// </summary>
    /// <param name="other">着弾したオブジェクト</param>
    public void PlayImpactParticle(GameObject other)
    {
        // Same naming as PlayHitParticle, but with the Impact prefix.
        ParticleManager.View(other, "EHC_Impact{0}_Lv{1}".Replacement(Status.EffectName, Level + 1));
    }
    
    /// <summary>
    /// 弾を補給する
    /// </summary>
    /// <param name="rate">補給率</param>
    public void SupplyBullet(float rate)
    {
        // A full magazine tops up the reserve. Rate 0.1 on a 50-round status adds 5; rate 0.01
        // gives 0.5, which truncates to 0 and is raised to 1. The reserve is capped at the status
        // maximum. Otherwise the magazine is refilled and any reload is cancelled, with the
        // reserve unchanged.
        if (MagazineCount >= _Status.MagazineCount)
        {
			int addCnt = (int)(_Status.BulletCount * rate);
            if(addCnt < 1)
                addCnt = 1;

            _BulletCount += addCnt;
			if (_BulletCount > _Status.BulletCount)
			{
				_BulletCount = _Status.BulletCount;
			}
        }
        else
        {
            MagazineCount = _Status.MagazineCount;
            _ReloadTime = 0;
        }
    }

    /// <summary>
    /// 射撃アクション終了後に行う処理
    /// </summary>
    public void PostExecute()
    {
        // Telmerio and General owners apply recoil and cooldown only on the locally controlling
        // instance; other character types always apply them.
        switch (Owner.CharType)
        {
        case CharacterCore.CharacterType.Telmerio:
        case CharacterCore.CharacterType.General:
			// 実行者がPlayerの場合、ネットで弾の発射もチェック処理お行っているため、
            // OtherPlayerは処理を行わない。
			if (!Owner.IsNetCommunicateSelfPlayer())
				return;
			break;
        }

        // Recoil is applied before cooldown; SetCoolTime does nothing while a reload is pending.
        SetRecoilTime();
        SetCoolTime();
    }

    /// <summary>
    /// 同期パラメータを設定する
    /// </summary>
    public virtual void SetSyncParameter(string[] parameter) { }

    //==========================================================
    /// <summary>
    /// 武器適正率設定
    /// </summary>
    //==========================================================
    void setProperRatio(PlayerCore playerCore, WeaponStatus weaponStatus)
    {
        // ProperId is a comma-separated list of master ids. Each entry whose role matches the
        // owner's role sets the ratio for its target: 0 for units, 1 for Telmerio and 2 for bases.
        // A later matching entry overwrites an earlier one for the same target, and other target
        // values are ignored.
        if (string.IsNullOrEmpty(weaponStatus.ProperId))
        {
			return;
        }

		string[] proper = weaponStatus.ProperId.Split (',');
        foreach (var proId in proper)
        {
			WeaponProper mWeaponProper = ILoadJsonUserDefault<WeaponProper>.GetInstance().Get(proId);
            if(mWeaponProper == null)
            {
                continue;
            }

            // ロール適正が違ったらスキップ
            if(mWeaponProper.roll != (int)playerCore.Roll.Roll)
            {
                continue;
            }

            switch(mWeaponProper.target)
            {
                case 0:     // ユニット
                    {
                        _ProperUnitRatio = mWeaponProper.properRatio;
                    }
                    break;

                case 1:     // ゾイド
                    {
                        _ProperTelmerioRatio = mWeaponProper.properRatio;
                    }
                    break;

                case 2:     // 駐屯基地
                    {
                        _ProperBaseRatio = mWeaponProper.properRatio;
                    }
                    break;
            }
        }
    }
    #endregion

}
