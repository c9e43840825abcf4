/*
 * Adds ammunition-consuming bullet creation, aiming-guide effects and a periodic lock-on search to
 * the weapon base. CreateBullet asks the WeaponManager singleton for a bullet, plays the muzzle
 * effect at MuzzlePeek, sets the bullet up with a target, jitters its position, and only then
 * spends a round and advances the muzzle. Each frame, unless the battle is paused or finished,
 * Update moves the guide, steps the search enumerator held in Coroutine by hand, and counts the
 * reload and reuse timers down with battle delta time. Setting ViewGuide starts or stops both the
 * guide and the search. Each search adds at most one nearest eligible hostile to the lock-on list
 * and sends it over Photon.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;


//==========================================================
/// <summary>
/// 大まかに分けて遠距離武器の基底クラス、
/// 近接武器かレーザーの基底クラスに別れる
/// </summary>
//==========================================================
public class WeaponBulletBase : WeaponBase
{
    #region 追尾関連
    //--- 演算用
    private IEnumerator _Coroutine;
    private ActionByCallback<CharacterCore> _CreateCallback;                  // 弾生成時コールバックメソッド
    private ActionByCallback<CharacterCore> _CreateCallbackTurn;              // 弾生成時コールバックメソッド 滞留時間用
    /// <summary>
    /// Created when the guide is shown and set back to null when it is stopped. UpdateWeaponGuide
    /// does nothing while it is null.
    /// </summary>
    private ParticleController _WeaponGuid;            // 照準ガイド
    /// <summary>
    /// Used as the bullet's target for owners that are not Telmerio when CreateBullet receives no
    /// explicit target.
    /// </summary>
    private CharacterCore _UnitTarget;
    //---- 各プロパティ用
    [SerializeField] private BallisticSetting _Ballistic;                     // 弾道
    [SerializeField] private HitTriggerSetting _HitTrigger;                   // 被弾傾向

    #endregion

    #region プロパティ
    /// <summary>
    /// 弾生成時コールバックメソッド
    /// </summary>
    protected ActionByCallback<CharacterCore> CreateCallback
    {
        get { return _CreateCallback; }
        set { _CreateCallback = value; }
    }

    /// <summary>
    /// 弾生成時コールバックメソッド 滞留時間用
    /// </summary>
    protected ActionByCallback<CharacterCore> CreateCallbackTurn
    {
        get { return _CreateCallbackTurn; }
        set { _CreateCallbackTurn = value; }
    }

    /// <summary>
    /// 演算用 
    /// </summary>
    protected IEnumerator Coroutine
    {
        // The enumerator is never passed to StartCoroutine: Update calls MoveNext once per frame,
        // so assigning null stops the search, and assigning a new enumerator restarts it from the
        // top.
        get { return _Coroutine; }
        set { _Coroutine = value; }
    }

    /// <summary>
    /// 弾道
    /// </summary>
    public BallisticSetting Ballistic
    {
        get{ return _Ballistic; }
        set { _Ballistic = value; }
    }

    /// <summary>
    /// 被弾傾向
    /// </summary>
    public HitTriggerSetting HitTrigger
    {
        get { return _HitTrigger; }
        set { _HitTrigger = value; }
    }

    /// <summary>
    /// 攻撃対象
    /// </summary>
    protected CharacterCore UnitTarget
    {
        get { return _UnitTarget; }
        set { _UnitTarget = value; }
    }
    #endregion

    /// <summary>
    /// 弾が生成できるか
    /// </summary>
    public override bool CanExecute()
    {
        return true;
    }

    /// <summary>
    /// 残弾数を1つ減らす、0になったらリロードタイムを設定する
    /// </summary>
    protected virtual void SubBulletCnt()
    {
        // When the magazine reaches 0, the reload time is the status reload time times its boost;
        // for example, 3.0 * 0.8 = 2.4 seconds, counted down in Update. For statuses where
        // CanPress is set, Terminate also ends the current action.
        MagazineCount -= 1;
        if (MagazineCount <= 0)
        {
			ReloadTime = Status.ReloadTime * Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.ReloadTime);

            if (Status.CanPress)
            {
                Terminate();
            }
        }
    }

    /// <summary>
    /// 弾速 1秒間の発射距離
    /// </summary>
    public float WeaponBulletSpeed 
    {
        // Units per second. Example: status speed 50, boost 1.2 and owner multiplier 1.0 give 60.
        get { return (Status.Speed * Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.Speed)) * Owner.BulletSpeed; }
    }
    
    /// <summary>
    /// 弾丸生成
    /// </summary>
    protected virtual BulletBase CreateBullet(CharacterCore _target = null, bool forCache = false)
    {
        // With no WeaponManager instance there is no bullet, no effect and no round spent.
        if (!SingletonByMonoBehaviour<WeaponManager>.HasInstance())
            return null;

        BulletBase _Bullet = SingletonByMonoBehaviour<WeaponManager>.Instance.CreateBullet(Status, Ballistic, HitTrigger, forCache);
        if (_Bullet == null)
        {
            // A failed creation for the cache returns null quietly; only a failed live shot logs
            // an error.
            if(forCache)
            {
                return null;
            }
            else
            {
                Debug.LogError("CreateBullet Error!! Do't Create ChargedParticle Bullet.");
                return null;
            }
            
        }

        // 発射エフェクト
        // muzzleフォントを使う(例)EHC_Muzzle0001_Lv1,EHC_Muzzle0058_Lv1
		ParticleManager.View(MuzzlePeek, "EHC_Muzzle{0}".Replacement(Status.EffectName));
        // ポジション
        if (Owner.CharType == CharacterCore.CharacterType.Telmerio || _target != null)
            _Bullet.Setup(this, _target);
        else
            _Bullet.Setup(this, _UnitTarget);

        // 弾道補正のためにランダムな座標をずらす
        if (Status.OffsetAnchor.x != 0 || Status.OffsetAnchor.y != 0)
        {
            // Each nonzero offset axis gets a uniform random shift in [-offset, offset]; with x
            // 0.5 the bullet moves between -0.5 and 0.5 on x. A zero axis is not shifted.
            var xx = 0.0f;
            var yy = 0.0f;
            if (Status.OffsetAnchor.x != 0)
                xx = UnityEngine.Random.Range(Status.OffsetAnchor.x * -1, Status.OffsetAnchor.x);
            if (Status.OffsetAnchor.y != 0)
                yy = UnityEngine.Random.Range(Status.OffsetAnchor.y * -1, Status.OffsetAnchor.y);

            _Bullet.gameObject.transform.AddPosition(xx, yy, 0);
        }

        // 残り弾数を減らす
        SubBulletCnt();

        // 次に用いる発射口(左右のどちらから弾が発射されるか)を設定する
        NextMuzzle();

        return _Bullet;
    }

    /// <summary>
    /// 予測線をセット
    /// </summary>
    protected override void SetActiveWeaponGuide(bool active)
    {
        // Showing the guide returns early on instances that are not locally controlled, but hiding
        // runs on every instance.
        switch (_Ballistic.Kind)
        {
            // 直進弾, ブレス弾
            case BallisticKind.Straight:
            case BallisticKind.Breath:
                {
                    if (active)
                    {
						// ネットプレイ中でかつ操作プレイヤーではない場合、
						// 処理は行わない
						if (!Owner.IsNetCommunicateSelfPlayer())
							return;
						
						// エフェクト
						_WeaponGuid = ParticleManager.View(this.gameObject, "EHC_StraightGuide");
						// ベクトル
						if (_WeaponGuid != null)
						{
							// The guide length is speed times boosted lifetime; at 60 units per
							// second for 2 seconds, the guide stretches 120 units along z.
							var range = (Status.LifeTime * Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.LifeTime));
							_WeaponGuid.OffsetScale = new Vector3(0, 0, (WeaponBulletSpeed * range));
						}
						// 索敵中
						if (Status.Attribute != WeaponStatus.WeaponAttribute.Free )
						{
							// The search runs only when the attribute is not Free. Assigning here
							// replaces any running search and resets its wait timer.
							Coroutine = SearchLockOnCoroutine();
						}
                    }
                    else
                    {
                        Coroutine = null;
						if (_WeaponGuid != null)
						{
							_WeaponGuid.Stop();
							_WeaponGuid = null;
						}
                    }
                }
                break;

            // 可変弾
            case BallisticKind.Variable:
                {
                    if (active)
                    {
						// ネットプレイ中でかつ操作プレイヤーではない場合、
						// 処理は行わない
						if (!Owner.IsNetCommunicateSelfPlayer())
							return;
						
						// エフェクト
						_WeaponGuid = ParticleManager.View(this.gameObject, "EHC_StraightGuide");
						// ベクトル
						if (_WeaponGuid != null)
						{
							// The variable ballistic sizes the guide with the unboosted status
							// range, not the FiringRange property.
							_WeaponGuid.OffsetScale = new Vector3(0, 0, (Status.FiringRange));
						}
						// 索敵中
						if (Status.Attribute != WeaponStatus.WeaponAttribute.Free )
						{
							Coroutine = SearchLockOnCoroutine();
						}
                    }
                    else
                    {
                        Coroutine = null;
						if (_WeaponGuid != null)
						{
							_WeaponGuid.Stop();
							_WeaponGuid = null;
						}
                    }
                }
                break;

            // 固定
            case BallisticKind.Fixity:
                {
                }
                break;

            // 投射弾
            case BallisticKind.Launch:
                {
                    if (active)
                    {
						// ネットプレイ中でかつ操作プレイヤーではない場合、
						// 処理は行わない
						if (!Owner.IsNetCommunicateSelfPlayer())
							return;
						
						// ベクトル
						var attachVec = this.Owner.transform.forward * FiringRange;
						// エフェクト
						_WeaponGuid = ParticleManager.View(this.gameObject, "EHC_LaunchGuide", attachVec);
						if (_WeaponGuid != null)
						{
							_WeaponGuid.OffsetScale = new Vector3(HitTrigger.HitRange, 0, HitTrigger.HitRange);
						}
                    }
                    else
                    {
						if (_WeaponGuid != null)
						{
							_WeaponGuid.Stop();
							_WeaponGuid = null;
						}
                    }
                }
                break;

            // 誘導弾
            case BallisticKind.LockOn:
                {
                    // Bullet and Energy kinds leave this branch at once, neither starting nor
                    // clearing the search.
                    if (Status.Kind == WeaponKind.Bullet || Status.Kind == WeaponKind.Energy )
                        break;

                    if (active)
                    {
						// ネットプレイ中でかつ操作プレイヤーではない場合、
						// 処理は行わない
						if (!Owner.IsNetCommunicateSelfPlayer())
							return;

						// 索敵中
						if (Status.Attribute != WeaponStatus.WeaponAttribute.Free)
						{
							Coroutine = SearchLockOnCoroutine();
						}
                    }
                    else
                    {
                        Coroutine = null;
                    }
                }
                break;
        }

        if (_WeaponGuid != null)
        {
            // Sets the guide's vertical offset to minus the owner's height and keeps x and z; an
            // owner at y 3 gets an offset of -3.
            _WeaponGuid.OffsetPosition = new Vector3(_WeaponGuid.OffsetPosition.x, -(Owner.transform.position.y), _WeaponGuid.OffsetPosition.z);
        }
    }

    /// <summary>
    /// 予測線を移動先生成場所に追従
    /// </summary>
    protected void UpdateWeaponGuide()
    {
        if (_WeaponGuid == null)
        {
            return;
        }

        // Only the launch guide is moved here, to stay FiringRange ahead as the owner turns; the
        // other kinds keep their initial placement.
        switch (_Ballistic.Kind)
        {
            // 直進弾, ブレス弾
            case BallisticKind.Straight:
            case BallisticKind.Breath:
                {

                }
                break;

            // 可変弾
            case BallisticKind.Variable:
                {

                }
                break;

            // 固定
            case BallisticKind.Fixity:
                {
                }
                break;

            // 投射弾
            case BallisticKind.Launch:
                {
                    var attachVec = this.Owner.transform.forward * FiringRange;
                    _WeaponGuid.OffsetPosition = attachVec;
                }
                break;
        }

        if (_WeaponGuid != null)
        {
            _WeaponGuid.OffsetPosition = new Vector3(_WeaponGuid.OffsetPosition.x, -(Owner.transform.position.y), _WeaponGuid.OffsetPosition.z);
        }
    }

	protected virtual void Update()
	{
		// While paused or finished, nothing here runs: the guide, the lock-on search and both
		// timers are all frozen.
		if (BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish)
		{
			return;
		}

		// The guide update runs before the Status null check, which is safe because it returns
		// while no guide exists.
		UpdateWeaponGuide();

		if (Status == null)
			return;
		
		if (Coroutine != null)
		{
			Coroutine.MoveNext();
		}

        // リロード関連
        if (ReloadTime > 0)
        {
			// Reload runs on the frame the timer first reaches zero or below, and it sets
			// ReloadTime back to 0 itself.
			ReloadTime -= SingletonByMonoBehaviour<TimeController> .Instance.GetBattleDeltaTime();
            if (ReloadTime <= 0)
            {
                Reload();
            }
        }

        // 使用待ち時間関連
        if (ReuseTime > 0)
        {
			ReuseTime -= SingletonByMonoBehaviour<TimeController> .Instance.GetBattleDeltaTime();

            if (ReuseTime <= 0)
            {
                // Clamped to exactly 0, because SetCoolTime and later checks compare against 0.
                ReuseTime = 0;
            }
        }
	}

    //==========================================================
    /// <summary>
    /// 武器のレベルアップ 全回復
    /// </summary>
    //==========================================================
    public override void LevelUp()
    {
        // Bullet kinds refill the reserve and the magazine and cancel any reload. Every other kind
        // refills the owner's energy instead. The base then raises the level and clears ReuseTime.
        if (Status.Kind == WeaponKind.Bullet || Status.Kind == WeaponKind.MultiBullet)
        {
            BulletCount = Status.BulletCount;
            MagazineCount = Status.MagazineCount;
            ReloadTime = 0.0f;
        }
        else
        {
			Owner.Energy = Owner.MaxEnergy;
        }

        base.LevelUp();
    }

    //==========================================================
    /// <summary>
    /// 武器のレベルアップ 指定レベルへ
    /// </summary>
    //==========================================================
    public override void LevelUp(int newLevel)
    {
        if (Status.Kind == WeaponKind.Bullet || Status.Kind == WeaponKind.MultiBullet)
        {
            BulletCount = Status.BulletCount;
            MagazineCount = Status.MagazineCount;
            ReloadTime = 0.0f;
        }
        else
        {
            Owner.Energy = Owner.MaxEnergy;
        }

        base.LevelUp(newLevel);
    }

    //==========================================================
    /// <summary>
    /// 初期セットアップ 
    /// </summary>
    //==========================================================
    public override void SetUp(CharacterCore _owner, WeaponStatus _data)
    {
        // The base setup runs first; the starting reserve and magazine then come straight from the
        // status data.
        base.SetUp(_owner, _data);
        BulletCount = _data.BulletCount;
        MagazineCount = _data.MagazineCount;
    }

    //==========================================================
    /// <summary>
    /// 実行
    /// </summary>
    /// <param name="_target">目標検索オブジェクト</param>
    //==========================================================
    public override void Exec(CharacterCore _target = null)
    {
	}

    /// <summary>
    /// 索敵範囲内のロックオン対象を検索し続ける
    /// </summary>
    /// <returns>コルーチン</returns>
    protected IEnumerator SearchLockOnCoroutine()
    {
        // The iterator body only runs on the first MoveNext, so the radius is fixed then. The
        // owner's search value is applied as a percentage: 200 * 80 * 0.01 = 160. A change in
        // level only takes effect after the search restarts.
        float waittime = 0.0f;

        // 検索距離を取得
        float searchRad = FiringRange;
        searchRad *= (Status.Attribute != WeaponStatus.WeaponAttribute.Telmerio ? this.Owner.SearchRad : this.Owner.SearchRadTelmerio) * 0.01f;

        while (true)
        {
            waittime += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

            // Battle delta time accumulates until it exceeds LOCKON_SPEED; each search resets the
            // timer, and the loop yields every frame in between.
            if (waittime > BattleDefine.LOCKON_SPEED)
            {
                waittime = 0.0f;
				LockonTarget_Search(Status.LockonAdding, searchRad);
            }

            yield return 0;
        }
    }

    /// <summary>
    /// ロックオン対象を探します。
    /// </summary>
    /// <param name="lockonCount">見つける対象の数</param>
    /// <param name="distance">範囲の判定距離</param>
	protected void LockonTarget_Search(int lockonCount, float distance)
	{
		if (this.Owner == null)
			return;
		if (Owner.CheckChrFlag(1074353670u))		// ロックオン不可状態
		{
			// 沈黙・ステルス・ターゲット不可のいずれかが発生している場合、ロックオン対象を見つけない。
			return;
		}

        // At most one target is added per call. With a lockonCount of 3 and three targets already
        // locked, the call returns straight away.
        if (lockonCount <= 0)
            return;

        int count = lockonCount;
        if (_LockOnList.Count >= count)
        {
            return;
        }

        // 自分の位置を取得
        Vector3 ownerPosition = Owner.transform.position;
        // distance shrinks each time a nearer candidate is found, so the loop ends with the
        // nearest one. Starting at 160 with players at 100 and 50, the player at 50 is chosen.
        CharacterCore findtarget = null;

        // --------ユニットおよびゾイドの検索-------------------
        if (Status.Attribute == WeaponStatus.WeaponAttribute.Telmerio)
        {
            PlayerCore[] playerList = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Owner.HostileTeam);
            foreach (var player in playerList)
            {
				if (player == null)
					continue;
				// 目標がステルスである場合、ターゲット対象外
				if (player.CheckChrFlag(2097158u))
					continue;
				// 目標がダウン中の場合、ターゲット対象外
				if (player.CheckChrFlag(134217728u))
					continue;
				// 目標がターゲット不可である場合、ターゲット対象外
				// 対象がターゲット可能、かつ、自分がターゲット不能である場合、ターゲット対象とする
				if (player.CheckChrFlag(262144u) && !Owner.CheckChrFlag(262144u))
					continue;

                if (_LockOnList.Contains(player))
                    continue;

                // ロックオン対象と、このゾイドの距離を算出する
                float dis = Vector3.Distance(ownerPosition, player.transform.position);
                if (dis < distance)
                {
                    // 距離を更新、対象を設定
                    distance = dis;
                    findtarget = player;
                }
            }
        }

        // Soldier weapons scan enemy unit members and skip Generals, then search turrets within
        // the distance left after the unit scan. A turret that is found replaces the unit
        // candidate.
        if (Status.Attribute == WeaponStatus.WeaponAttribute.Soldier)
        {
            List<CharacterUnit> unitList = SystemBase<UnitController>.Instance.GetUnitList(Owner.HostileTeam);
            foreach (var unit in unitList)
            {
                foreach (var core in unit.GetUnitArray())
                {
                    if (core == null)
                        continue;
					// 目標がステルスである場合、ターゲット対象外
					if (core.CheckChrFlag(2097158u))
						continue;
                    if (core.CharType == CharacterCore.CharacterType.General)
                        continue;

                    if (_LockOnList.Contains(core))
                        continue;

                    // ロックオン対象と、このゾイドの距離を算出する
                    float dis = Vector3.Distance(ownerPosition, core.transform.position);

                    if (dis < distance)
                    {
                        // 距離を更新、対象を設定
                        distance = dis;
                        findtarget = core;
                    }
                }
            }

            FindRangeInTargetController.Position = Owner.transform.position;
            FindRangeInTargetController.Range = distance;

            TurretCore turre = null;

            // The filter returns true for turrets the search should skip.
            Func<TurretCore, bool> IDFilter = turret =>
            {
                //ステルス状態ならスキップ
				if (turret.CheckChrFlag(2097158u))
                    return true;

                //既に入っていれば対象に入れない
                if (_LockOnList.Contains(turret))
                    return true;

                return false;
            };

            if (FindRangeInTargetController.FindNearestTargetInRange(ref turre, SystemBase<TurretController>.Instance.GetTurretList(), IDFilter))
            {
                findtarget = turre;
            }
        }


        // 追尾可能な敵がいなければ、再度調査のコルーチンを実行する
        if (findtarget == null)
        {
            return;
        }

        // ロックオン
        // ロックオンターゲットをマスターに登録
        LockonTarget_Set(findtarget);

        // ロックオン対象を他プレイヤーに送信する
        // ※ネットワークゲームかつ操作対象でない場合、処理を行わない
        if (PhotonController.IsOnline && !Owner.IsNetCommunicateSelfPlayer())
            return; 
        // Sends this weapon's Index together with the target's type and unique ID, so other
        // clients can lock on through LockonTarget_Set.
        Owner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.SetTarget, Index, findtarget.CharType, findtarget.UniqueID);
	}

    /// <summary>
    /// ロックオン対象をオーナーのリストへ登録
    /// </summary>
    public void LockonTarget_Set(CharacterCore _target)
    {
        if (_target == null)
            return;

        // The first target of a lock-on gets the main effect; each later target gets the sub
        // effect.
        bool first = (_LockOnList.Count == 0 ? true : false);

        // The target is added on every instance, but sound and effects play only on the
        // controlling instance, so LockonParticleList is filled there alone.
        _LockOnList.Add(_target);
        // OtherPlayerの場合、視覚効果、SEは鳴らさない
        if (!Owner.IsNetCommunicateSelfPlayer())
            return;

        // 効果音
        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(this.gameObject, "BTL_LOCK_ON");

        string name;
        if (first)
        {
            name = "EHC_LockOn02";
        }
        else
        {
            name = "EHC_LockOnSub";
        }

        ParticleController particle = ParticleManager.View(_target.gameObject, name);
        particle.UseAnimator = true;
        particle.INAnimeName = null;
        LockonParticleList.Add(particle);
    }

    /// <summary>
    /// ロックオン対象をオーナーのリストから全削除
    /// </summary>
    protected void LockonTarget_ReleaseAll()
    {
        // Does nothing when no target is locked. Otherwise it stops every lock-on effect, plays
        // the release sound and empties both lists.
        if (IsLockon == false)
            return;

        for (int i = 0; i < LockonParticleList.Count; i++)
        {
            LockonParticleList[i].Stop(() =>
            {
            });
        }

        // 効果音
        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(this.gameObject, "BTL_LOCK_OFF");

        LockonParticleList.Clear();
        _LockOnList.Clear();
    }

    /// <summary>
    /// ロックオン対象をオーナーのリストから一つ削除
    /// </summary>
    protected void LockonTarget_ReleaseAt(CharacterCore _core)
    {
        if (_core == null)
            return;

        // A target that is not in the list is ignored. The effect is removed at the same index as
        // the target.
        var index = _LockOnList.IndexOf(_core);
        if (index < 0)
            return;

        _LockOnList.RemoveAt(index);

        // ネットワークゲームかつ操作対象でない場合、処理を行わない
        if (PhotonController.IsOnline && !Owner.IsNetCommunicateSelfPlayer())
            return;

        // 効果音
        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(this.gameObject, "BTL_LOCK_OFF");

        // OtherPlayerの場合、視覚効果、SEは鳴らさない
        if (!Owner.IsNetCommunicateSelfPlayer())
            return;

        LockonParticleList[index].StopSafe(() => { });
        LockonParticleList.RemoveAt(index);
    }
}
