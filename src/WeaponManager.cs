/*
 * Builds weapon components on characters and the bullets those weapons fire, and caches
 * team-coloured bullet materials. CreateWeapon picks a component type from the weapon kind and
 * sends projectile kinds through CreateBulletWeapon, which also checks the ballistic kind and
 * starts material caching for the bullet's effects. CreateBullet assembles a bullet object with a
 * movement and a hit-trigger object and keeps it in BulletCache under the weapon's index. Material
 * caching runs as coroutines that raise _LoadingCount while they wait, so IsLoaded is true only
 * once all have finished. ChangeMaterialOfBullet then swaps a renderer to a team's material using
 * the TEAM00/TEAM01 name suffix.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 武器データにアクセスするクラス
/// </summary>
public class WeaponManager : SingletonByMonoBehaviour<WeaponManager>
{
    /// <summary>
    /// ロード中カウント
    /// </summary>
    private int _LoadingCount = 0;

    /// <summary>
    /// 弾のマテリアルキャッシュ
    /// チーム対応のため
    /// </summary>
    private Dictionary<string, Material> _BulletMaterialCache = new Dictionary<string, Material>();

    /// <summary>
    /// Records the particle names whose team materials were already requested, so each particle is
    /// handled once until Dispose clears the list.
    /// </summary>
    private List<string> _BulletMaterialCachedList = new List<string>();

    /// <summary>
    /// バレット登録オブジェクト
    /// </summary>
    private BulletCacheManager _BulletCache = new BulletCacheManager();

    #region プロパティ
    /// <summary>
    /// バレットキャッシュを外部に公開
    /// </summary>
    public BulletCacheManager BulletCache
    {
        get { return _BulletCache; }
    }

    /// <summary>
    /// ロードの終了
    /// </summary>
    public bool IsLoaded
    {
        // True while no caching coroutine is pending; each coroutine adds one when it starts
        // counting and subtracts one on every exit path.
        get { return _LoadingCount <= 0; }
    }
    #endregion プロパティ

    /// <summary>
    /// IWeaponの作成
    /// </summary>
    /// <param name="target">使用者</param>
    /// <param name="status">武器情報</param>
    /// <returns>生成されたIWeapon</returns>
    private WeaponBase CreateBulletWeapon(CharacterCore target, WeaponStatus status)
    {
        // 実体取得用変数
        WeaponBulletBase sw = null;

        // アサイン用
        BallisticSetting ball = null;
        HitTriggerSetting hit = null;

        // パラメーター設定
        ball = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(status.Ballistic);
        hit = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(status.HitTrigger);

        // 弾道で作成するクラスを決定
        switch (ball.Kind)
        {
            // Every ballistic kind except LockOn uses one mapping from weapon kind to component.
            // LockOn maps Bullet and Energy to the guided variants and maps the two multi kinds to
            // the same components as the other ballistics.
            case BallisticKind.Straight:
            case BallisticKind.Fixity:
            case BallisticKind.Launch:
            case BallisticKind.Breath:
            case BallisticKind.Variable:
            case BallisticKind.Put:
                switch (status.Kind)
                {
                    case WeaponKind.Bullet:
                        sw = target.gameObject.AddComponent<ShootingWeapon>();
                        break;

                    case WeaponKind.Energy:
                        sw = target.gameObject.AddComponent<EnergyShootingWeapon>();
                        break;

                    case WeaponKind.MultiBullet:
                        sw = target.gameObject.AddComponent<MultiShootingWeapon>();
                        break;

                    case WeaponKind.MultiEnergy:
                        sw = target.gameObject.AddComponent<MultiEnergyShootingWeapon>();
                        break;

                    case WeaponKind.MultiEnergyField:
                        sw = target.gameObject.AddComponent<MultiEnergyShootingWeaponField>();
                    break;

                    case WeaponKind.MoveEnergy:
                        sw = target.gameObject.AddComponent<MoveShootingWeapon>();
                        break;

                    case WeaponKind.MoveShieldEnergy:
                        sw = target.gameObject.AddComponent<MoveShootingShieldWeapon>();
                        break;

                    case WeaponKind.Mine:
                        sw = target.gameObject.AddComponent<MineWeapon>();
                        break;

                    case WeaponKind.DashRam:
                        sw = target.gameObject.AddComponent<DashRamWeapon>();
                        break;

                    case WeaponKind.FixedEnergy:
                        sw = target.gameObject.AddComponent<FixedShootingWeapon>();
                        break;
                }
                break;

            case BallisticKind.LockOn:
                switch (status.Kind)
                {
                    case WeaponKind.Bullet:
                        sw = target.gameObject.AddComponent<GuidedWeapon>();
                        break;

                    case WeaponKind.Energy:
                        sw = target.gameObject.AddComponent<EnergyGuidedWeapon>();
                        break;

                    case WeaponKind.MultiBullet:
                        sw = target.gameObject.AddComponent<MultiShootingWeapon>();
                        break;

                    case WeaponKind.MultiEnergy:
                        sw = target.gameObject.AddComponent<MultiEnergyShootingWeapon>();
                        break;
                }
                break;
        }

        // パラメーター設定
        sw.Ballistic = ball;
        sw.HitTrigger = hit;
        sw.SetUp(target, status);

        // Starts team-material loading for this bullet's effects; the weapon is returned without
        // waiting, so callers must check IsLoaded before relying on those materials.
        CachingMaterialFromChangedTeam(sw);

        return sw;
    }

    private void CachingMaterialFromChangedTeam(WeaponBulletBase bullet)
    {
        if (bullet == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(bullet.BulletParticleName))
        {
            return;
        }

        string effectName = null;

        // The name is recorded before any coroutine starts, so a second weapon with the same
        // particle starts nothing.
        if (_BulletMaterialCachedList.Contains(bullet.BulletParticleName))
        {
            return;
        }

        _BulletMaterialCachedList.Add(bullet.BulletParticleName);

        // DashRam weapons skip effect caching. Every other kind starts three coroutines per effect
        // entry, one per level: an entry E yields EHC_BulletE_Lv1, EHC_BulletE_Lv2 and
        // EHC_BulletE_Lv3.
        if (bullet.Status.Kind != WeaponKind.DashRam)
        {

            for (int i = 0; i < bullet.GetBulletEffect().Length; i++)
            {
                for (int j = 1; j <= 3; j++)
                {
                    effectName = string.Format("EHC_Bullet{0}_Lv{1}", bullet.GetBulletEffect()[i], j);
                    StartCoroutine(CachingMaterialFromChangedTeamCoroutine(effectName));
                }
            }
        }
    }


    private IEnumerator LoadTeamMaterial(string materialName)
    {
        if (string.IsNullOrEmpty(materialName))
        {
            yield break;
        }

        // Stops without loading when HasInstance reports no manager, before the loading count is
        // raised.
        if (!SingletonByMonoBehaviour<WeaponManager>.HasInstance())
        {
            yield break;
        }

        // A null placeholder goes in before loading, so the ContainsKey checks elsewhere see the
        // name as taken and do not start a second load. Meanwhile ChangeMaterialOfBullet leaves
        // renderers alone while the entry is null. Add throws on a duplicate key, which is why
        // callers check ContainsKey first.
        _BulletMaterialCache.Add(materialName, null);

        FactoryAssetFromAssetBundle<Material> loadAsset = new FactoryAssetFromAssetBundle<Material>();
        // The asset load runs as its own coroutine on the singleton, while this coroutine polls
        // isLoaded once per frame.
        Instance.StartCoroutine(loadAsset.loadAsync("Effect_Default", materialName, true, true));
        ++_LoadingCount;
        while (!loadAsset.isLoaded)
        {
            yield return 0;
        }

        // After a failed load the null placeholder stays, so the name is not requested again and
        // renderer swaps to it are skipped.
        if (loadAsset.LoadAsyncResult == null)
        {
            Debug.LogError(string.Format("Material Load Error. Name:{0}", materialName));
            _LoadingCount--;
            yield break;
        }

        Material mat = loadAsset.LoadAsyncResult;
        string matName = mat.name;
        // Strips "(Instance)" and then "(Clone)" from both the material and the local name so it
        // matches the plain cache keys; for example "Shot_TEAM01 (Clone)" becomes "Shot_TEAM01".
        int inastanceStr = matName.IndexOf("(Instance)");

        if (inastanceStr != -1)
        {
            matName = matName.Remove(inastanceStr).Trim();
            mat.name = matName;
        }

        inastanceStr = matName.IndexOf("(Clone)");

        if (inastanceStr != -1)
        {
            matName = matName.Remove(inastanceStr).Trim();
            mat.name = matName;
        }

        _LoadingCount--;

        _BulletMaterialCache[materialName] = mat;
    }

    private IEnumerator CachingMaterialFromChangedTeamCoroutine(string effectName)
    {
        // Counts as loading from the first frame, so the waits on settings and particles below
        // keep IsLoaded false.
        ++_LoadingCount;

        // Waits, one frame per check, until the particle settings table exists and reports itself
        // loaded.
        while (ILoadJsonUserDefault<ParticleSetting>.GetInstance() == null || !ILoadJsonUserDefault<ParticleSetting>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        ParticleSetting setting = ILoadJsonUserDefault<ParticleSetting>.GetInstance().Get(effectName);

        // An effect name with no setting ends the coroutine, releasing its count.
        if (setting == null)
        {
            _LoadingCount -= 1;
            yield break;
        }

        // Waits until the particle itself is loaded, then takes the materials ParticleManager
        // returns for it with the "TEAM" argument.
        while (!ParticleManager.Instance.CheckLoadedParticle(setting.effectName))
        {
            yield return 0;
        }

        List<Material> mat = ParticleManager.Instance.GetMaterialOfParticle(setting.effectName, "TEAM");

        if (mat == null)
        {
            _LoadingCount -= 1;
            yield break;
        }

        List<Material>.Enumerator enumer = mat.GetEnumerator();

        string materialName = null;
        string temaNameBody = null;
        string teamNameFooter = null;

        while (enumer.MoveNext())
        {
            if (enumer.Current == null)
            {
                continue;
            }

            materialName = enumer.Current.name;

            // Renames the material too, so the cache key and any later lookup through renderer
            // names use the plain name.
            int inastanceStr = materialName.IndexOf("(Instance)");

            if (inastanceStr != -1)
            {
                materialName = materialName.Remove(inastanceStr).Trim();
                enumer.Current.name = materialName;
            }

            if (_BulletMaterialCache.ContainsKey(materialName))
            {
                continue;
            }

            // The last six characters are treated as the team suffix: "Shot_TEAM00" splits into
            // "Shot_" and "TEAM00". The material is cached under its own name, then the other
            // team's "Shot_TEAM01" is loaded unless already cached. Any suffix other than TEAM00
            // maps to TEAM00.
            temaNameBody = materialName.Substring(0, materialName.Length - 6);
            teamNameFooter = materialName.Substring(materialName.Length - 6, 6);

            _BulletMaterialCache.Add(materialName, enumer.Current);

            materialName = temaNameBody;

            if (teamNameFooter == "TEAM00")
            {
                materialName += "TEAM01";
            }
            else
            {
                materialName += "TEAM00";
            }

            if (_BulletMaterialCache.ContainsKey(materialName))
            {
                continue;
            }

            // StartCoroutine runs LoadTeamMaterial up to its first yield at once, so its count
            // increase happens before this coroutine's own decrement and IsLoaded does not turn
            // true in between.
            StartCoroutine(LoadTeamMaterial(materialName));
        }

        _LoadingCount--;
    }

    #region フィールドメソッド
    /// <summary>
    /// IWeaponの作成
    /// </summary>
    /// <param name="core">使用者</param>
    /// <param name="status">武器情報</param>
    /// <returns>生成されたIWeapon</returns>
    public WeaponBase CreateWeapon(CharacterCore core, WeaponStatus status)
    {
        // A null status returns null before anything is added to the character.
        if (status == null) return null;
        WeaponBase weapon = null;
        GameObject target = core.gameObject;

        switch (status.Kind)
        {
            // Projectile kinds return straight from CreateBulletWeapon, which has already called
            // SetUp, so they skip the SetUp call at the end of this method.
            case WeaponKind.Bullet:
            case WeaponKind.Energy:
            case WeaponKind.MultiBullet:
            case WeaponKind.MultiEnergy:
            case WeaponKind.MoveEnergy:
            case WeaponKind.MoveShieldEnergy:
            case WeaponKind.Mine:
            case WeaponKind.DashRam:
            case WeaponKind.FixedEnergy:
            case WeaponKind.MultiEnergyField:
                weapon = CreateBulletWeapon(core, status);
                return weapon;

            // This kind, like the charged-particle kinds, gets Ballistic and HitTrigger from the
            // settings tables by the status's names. The other directly added components get only
            // SetUp.
            case WeaponKind.Bullet_GJTO:
                ShootingWeapon_GJTO shootingWeapon_Guided = target.AddComponent<ShootingWeapon_GJTO>();
                shootingWeapon_Guided.Ballistic = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(status.Ballistic);
                shootingWeapon_Guided.HitTrigger = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(status.HitTrigger);
                weapon = shootingWeapon_Guided;
                break;

            case WeaponKind.Melee:
                weapon = target.AddComponent<MeleeWeapon>();
                break;

            case WeaponKind.Shield:
                weapon = target.AddComponent<ShieldWeapon>();
                break;

            case WeaponKind.ChargedParticle:
                ChargedParticleWeapon chargedParticleWeapon = target.AddComponent<ChargedParticleWeapon>();
                chargedParticleWeapon.Ballistic = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(status.Ballistic);
                chargedParticleWeapon.HitTrigger = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(status.HitTrigger);

                weapon = chargedParticleWeapon;
                break;

            case WeaponKind.MeleeShield:
                weapon = target.AddComponent<MeleeShieldWeapon>();
                break;

            case WeaponKind.MeleePull:
                weapon = target.AddComponent<MeleePullWeapon>();
                break;

            case WeaponKind.Dash:
                weapon = target.AddComponent<DashWeapon>();
                break;

            case WeaponKind.ChargedParticle_BDSR:
                ChargedParticleWeapon_BDSR chargedParticleWeapon_BDSR = target.AddComponent<ChargedParticleWeapon_BDSR>();
                chargedParticleWeapon_BDSR.Ballistic = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(status.Ballistic);
                chargedParticleWeapon_BDSR.HitTrigger = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(status.HitTrigger);

                weapon = chargedParticleWeapon_BDSR;
                break;

            case WeaponKind.ChargedParticle_DTST:
                ChargedParticleWeapon_DTST chargedParticleWeapon_DTST = target.AddComponent<ChargedParticleWeapon_DTST>();
                chargedParticleWeapon_DTST.Ballistic = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(status.Ballistic);
                chargedParticleWeapon_DTST.HitTrigger = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(status.HitTrigger);

                weapon = chargedParticleWeapon_DTST;
                break;

            case WeaponKind.MeleeSP:
                weapon = target.AddComponent<MeleeSpecialWeapon>();
                break;

            case WeaponKind.Repair:
                weapon = target.AddComponent<RepairWeapon>();
                break;

            case WeaponKind.Range:
                weapon = target.AddComponent<RangeWeapon>();
                break;

            case WeaponKind.RangeSP:
                weapon = target.AddComponent<RangeSpecialWeapon>();
                break;

            // Stealth registers the stealth shader on the character before the component is added.
            case WeaponKind.Stealth:
                core.Shader.RegisterShader(ShaderController.ShaderKind.Stealth);
                weapon = target.AddComponent<StealthWeapon>();
                break;

            case WeaponKind.MultiMelee:
                weapon = target.AddComponent<MultiMeleeWeapon>();
                break;

            // Any kind not listed returns null without adding a component.
            default:
                return null;
        }

        // One SetUp call serves every kind that breaks out of the switch.
        weapon.SetUp(core, status);

        return weapon;
    }

    /// <summary>
    /// 弾の作成
    /// </summary>
    /// <param name="status">弾の設定</param>
    /// <param name="ball">弾道設定情報</param>
    /// <param name="hit">HitTriggerの設定情報</param>
    /// <returns>作成された弾</returns>
    public BulletBase CreateBullet(WeaponStatus status, BallisticSetting ball, HitTriggerSetting hit, bool forCache = false)
    {
        // Both settings are required; a null one throws before any GameObject is made.
        if (ball == null) throw new ArgumentNullException("ball is null");
        if (hit == null) throw new ArgumentNullException("hit is null");

        // Factory for a fresh bullet, handed to _BulletCache.GetOrCreate with status.index as the
        // key.
        Func<BulletBase> CreateFunc = () =>
        {
            // The object is named after the weapon index; for example, index 12 gives "bullet@12".
            GameObject obj = new GameObject(string.Format("bullet@{0}", status.index));
            BulletBase bullet = null;

            switch (status.Kind)
            {
                case WeaponKind.Bullet:
                case WeaponKind.Energy:
                case WeaponKind.MultiBullet:
                case WeaponKind.MultiEnergy:
                case WeaponKind.MoveEnergy:
                case WeaponKind.MoveShieldEnergy:
                case WeaponKind.Mine:
                case WeaponKind.Bullet_GJTO:
                case WeaponKind.DashRam:
                case WeaponKind.FixedEnergy:
                case WeaponKind.MultiEnergyField:
                    bullet = obj.AddComponent<BulletBase>();
                    break;

                // Charged-particle bullets turn DestroyInTime off; the plain kinds above keep
                // BulletBase's own value.
                case WeaponKind.ChargedParticle:
                    bullet = obj.AddComponent<ChargedParticleBullet>();
                    bullet.DestroyInTime = false;
                    break;

                case WeaponKind.ChargedParticle_BDSR:
                    bullet = obj.AddComponent<ChargedParticleBullet>();
                    bullet.DestroyInTime = false;
                    break;

                case WeaponKind.ChargedParticle_DTST:
                    bullet = obj.AddComponent<ChargedParticleBullet_DTST>();
                    bullet.DestroyInTime = false;
                    break;
            }

            obj.SetParent(BattleFieldController.instance.BulletBox);

            // 当たり判定のインスタンスを生成
            BallisticBase movement = null;
            HitTriggerBase trigger = null;

            // The ballistic kind picks the movement object and can change the bullet's lifetime
            // flags: Fixity, Breath and Variable set IsOwnerDestory, Launch turns DestroyInTime
            // off, and LockOn copies Turning from the setting.
            switch (ball.Kind)
            {
                case BallisticKind.Straight:
                    movement = new StraightBallistic();
                    break;

                case BallisticKind.LockOn:
                    LockOnBallistic lb = new LockOnBallistic();
                    lb.Turning = ball.Turning;
                    movement = lb;
                    break;

                case BallisticKind.Fixity:
                    movement = new FixityBallistic();
                    bullet.IsOwnerDestory = true;
                    break;

                case BallisticKind.Launch:
                    movement = new LaunchBallistic();
                    bullet.DestroyInTime = false;
                    break;

                case BallisticKind.Breath:

                    // 暫定処置。
                    if (status.Kind == WeaponKind.MultiEnergyField)
                    {
                        // With a Breath ballistic, MultiEnergyField uses the LZPZ movement and
                        // every other weapon kind uses BreathBallistic.
                        movement = new BreathBallistic_LZPZ();
                    }
                    else
                    {
                        movement = new BreathBallistic();
                    }

                    bullet.IsOwnerDestory = true;

                    break;

                case BallisticKind.Variable:
                    movement = new VariableBallistic();
                    bullet.IsOwnerDestory = true;
                    break;

                case BallisticKind.Put:
                    movement = new PutBallistic();
                    break;

                // An unhandled ballistic kind throws, naming status.Ballistic in the message.
                default:
                    throw new NotSupportedException(string.Format("{0}は実装されていません", status.Ballistic));
            }

            // Mine triggers also receive the weapon's attribute; the other triggers are built with
            // no extra settings.
            switch (hit.Kind)
            {
                case HitTriggerKind.Single:
                    trigger = new SingleHitTrigger();
                    break;

                case HitTriggerKind.Multi:
                    trigger = new MultiHitTrigger();
                    break;

                case HitTriggerKind.Field:
                    trigger = new FieldHitTrigger();
                    break;

                case HitTriggerKind.Bomb:
                    trigger = new BombHitTrigger();
                    break;

                case HitTriggerKind.Mine:
                    MineHitTrigger mine = new MineHitTrigger();
                    mine.WeaponAttribute = status.Attribute;
                    trigger = mine;
                    break;
            }

            bullet.Initialize(status, movement, trigger);

            return bullet;
        };

        // Cacheに登録
        BulletBase ret = _BulletCache.GetOrCreate(status.index, CreateFunc);

        // A null from the cache is logged, then Debug.Break pauses the editor, and null is
        // returned.
        if (ret == null)
        {
            Debug.LogError("キャッシュデータが壊れているます");
            Debug.Break();
            return null;
        }

        // With forCache, the bullet goes straight back through Release under the same index and
        // null is returned, so the call only fills the cache.
        if (forCache)
        {
            _BulletCache.Release(status.index, ret);
            return null;
        }
        else
        {
            // テンポラリのオブジェクトを生成
            return ret;
        }
    }

    public void ChangeMaterialOfBullet(ChrDefine.UnitTeam team, Renderer renderer)
    {
        // Reading renderer.material gives the renderer its own instance, whose name can carry
        // "(Instance)"; that part is stripped before the suffix swap.
        Material currentMaterial = renderer.material;

        string currentMaterialName = currentMaterial.name;

        int inastanceStr = currentMaterialName.IndexOf("(Instance)");

        if (inastanceStr != -1)
        {
            currentMaterialName = currentMaterialName.Remove(inastanceStr).Trim();
        }

        // Drops the six-character team suffix and appends the given team's: Republic gets TEAM00
        // and every other team TEAM01. So "Shot_TEAM00 (Instance)" for a non-Republic team becomes
        // "Shot_TEAM01".
        currentMaterialName = currentMaterialName.Remove(currentMaterialName.Length - 6);

        currentMaterialName += team != ChrDefine.UnitTeam.Republic ? "TEAM01" : "TEAM00";

        // A name never cached is logged as an error; a cached null, whose load is pending or
        // failed, silently leaves the renderer unchanged.
        if (!_BulletMaterialCache.ContainsKey(currentMaterialName))
        {
            Debug.LogError(string.Format("Not Find Material. Name:{0}", currentMaterialName));
            return;
        }

        Material changeMaterial = _BulletMaterialCache[currentMaterialName];

        if (changeMaterial == null)
        {
            return;
        }

        renderer.material = changeMaterial;
    }

    /// <summary>
    /// リソースの開放
    /// </summary>
    public void Dispose()
    {
        // Empties the bullet cache and both material records, so later weapons request their
        // materials again, and then asks Unity to unload assets nothing references.
        if (_BulletCache != null)
        {
            _BulletCache.Clear();
        }

        _BulletMaterialCache.Clear();
        _BulletMaterialCachedList.Clear();

        Resources.UnloadUnusedAssets();
    }

    #region IWeaponの取得関数
    /// <summary>
    /// 指定CHRがどの武器を使用すると一番ダメージが出るのか調べる関数
    /// </summary>
    /// <param name="chara">調べるCHR</param>
    /// <param name="target">相手</param>
    /// <returns>もっともダメージが出る武器のポインタ</returns>
    public WeaponBase GetValidityWeapon(CharacterCore chara, CharacterCore target)
    {
        if (chara == null)
        {
            return null;
        }

        if (target == null)
        {
            return null;
        }

        WeaponBase maxWeapon = null;
        // Starting at int.MinValue with a strict comparison means ties keep the earlier weapon;
        // for example, rates 120, 150 and 150 pick the second weapon.
        int defaultValue = int.MinValue;
        int addRate = 0;

        for (int i = 0; i < chara.WeaponList.Count; ++i)
        {
            if (chara.WeaponList[i] == null)
            {
                continue;
            }

            // Weapons whose FiringRange does not reach the target are skipped; if no weapon is in
            // range the result is null.
            if (!FindRangeInTargetController.IsInRange(chara.transform.position, target.transform.position, chara.WeaponList[i].Status.FiringRange))
            {
                continue;
            }

            addRate = UtilityGame.GetDamageAddRate(chara, target, chara.WeaponList[i]);

            if (addRate > defaultValue)
            {
                maxWeapon = chara.WeaponList[i];
                defaultValue = addRate;
            }
        }

        return maxWeapon;
    }
    #endregion IWeaponの取得関数
    #endregion フィールドメソッド
}
