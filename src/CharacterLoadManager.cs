/*
 * Loads battle characters from asset bundles, fits their weapons, places them on spawn points, and
 * caches monster model prefabs. PlayerLoad runs a coroutine that waits for the JSON tables and
 * resolves the deck entry. It then builds the model under PlayerBox, hides numbered weapon joints,
 * and mounts each weapon through WeaponLoadCoroutine. Finally it adds PlayerCore, physics and
 * score components and registers the player with ObjectPlayer. SetPlayerPosition and
 * RelocationPlayer move players onto named children of the position box. LoadCharacterPrefab
 * reserves a null cache slot at once and fills it when the bundle arrives, so IsLoaded stays false
 * while any load is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharacterLoadManager : SingletonByMonoBehaviour<CharacterLoadManager>
{
    /// <summary>
    /// Shared by PlayerBox and PositionBox. Once PositionBox finds a box with enough children it
    /// stores it here, and PlayerBox then returns that object instead of looking up the player box
    /// name.
    /// </summary>
    private GameObject mPlayerObject;
    public GameObject PlayerBox
    {
        get
        {
            // Unity's overloaded null check also matches a destroyed object, so the name lookup
            // runs again after the box is destroyed.
            if ( this.mPlayerObject == null ) {
                this.mPlayerObject = GameObject.Find( BattleDefine.player_box_name );
            }

            return this.mPlayerObject;
        }
    }

    private GameObject PositionBox
    {
        get
        {
            GameObject obj = GameObject.Find( BattleDefine.position_box_name );

            if ( obj == null ) {
                return null;
            }

            // GetComponentsInChildren includes the box's own Transform, hence count + 1 below.
            // With 4 players, the box needs at least 5 transforms in its hierarchy.
            Transform[] trans = obj.GetComponentsInChildren<Transform>();

            // A tutorial battle needs only one spawn point, whatever ObjectPlayer holds.
            int count = !BattleSystemManager.Instance.IsTutorialBattle ?
                            SingletonByMonoBehaviour<ObjectPlayer>.Instance.Count :
                            1;

            //   カウンターアップ対応
            //   宝箱＝５つ　侵略＝６つ　籠城＝８つ
            if ( trans.Length >= ( count + 1 ) ) {
                this.mPlayerObject = obj;
                return this.mPlayerObject;
            }

            return null;
        }
    }

    /// <summary>
    /// Maps a cache key to its loaded model prefab; a null value marks a load still in progress.
    /// </summary>
    private Dictionary<string, GameObject> mCharacterModelCache;
    private GameObject mUnitModelBox;

    public bool IsLoaded
    {
        get
        {
            // Any null placeholder means a load is pending; an empty cache counts as loaded.
            foreach ( var cache in this.mCharacterModelCache ) {
                if ( cache.Value == null ) {
                    return false;
                }
            }

            return true;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Created here, so LoadCharacterPrefab, IsLoaded and GetCharacterPrefab depend on Awake
        // having run.
        this.mCharacterModelCache = new Dictionary<string, GameObject>();
        this.mUnitModelBox = new GameObject( "Unit" );
        this.mUnitModelBox.SetParent( this.gameObject );
    }

    /// <summary>
    /// index is the deck entry key and also a 1-based number parsed inside the coroutine.
    /// </summary>
    public void PlayerLoad( string index )
    {
        this.StartCoroutine( this.PlayerLoadCoroutine( index ) );
    }

    /// <summary>
    /// Name patterns of weapon joints hidden on load; each placeholder is filled with a running
    /// number starting at 1.
    /// </summary>
    private readonly List<string> _HideJointName = new List<string>() { "WB_L{0:00}_T", "WB_R{0:00}_T", "WB_U{0:00}_T" };

    private IEnumerator PlayerLoadCoroutine( string index )
    {
        if ( string.IsNullOrEmpty( index ) ) {
            yield break;
        }

        {
            // Waits until the roll setting table is loaded, first adding its loader component when
            // no instance exists. The weapon table below is handled the same way.
            var loadJson = ILoadJsonUserDefault<CharacterRollSetting>.GetInstance();

            if ( loadJson == null ) {
                loadJson = this.gameObject.ReAddingComponent<LoadJsons_CharacterRollSetting>();
            }

            while ( !loadJson.isLoaded() ) {
                yield return 0;
            }
        }

        {
            var loadJson = ILoadJsonUserDefault<WeaponProper>.GetInstance();

            if ( loadJson == null ) {
                loadJson = this.gameObject.ReAddingComponent<LoadJsons_WeaponProper>();
            }

            while ( !loadJson.isLoaded() ) {
                yield return 0;
            }
        }

        // int.Parse throws on a non-numeric index; "1" gives 0. This zero-based number selects the
        // online member data, the tutorial weapon set, the ObjectPlayer slot and unique_id.
        int indexNumber = int.Parse( index ) - 1;

        // Unlike the two tables above, no loader is added here. The loop waits, one frame per
        // pass, until other code has created and loaded the character table.
        while ( true ) {
            if ( ILoadJsonUserDefault<CharacterSetting>.GetInstance() != null &&
                 ILoadJsonUserDefault<CharacterSetting>.GetInstance().isLoaded() ) {
                break;
            }

            yield return 0;
        }

        CharacterSetting deck = ILoadJsonUserDefault<CharacterSetting>.GetInstance().Get( index );

        // A missing deck entry switches the battle to its error step and abandons this load.
        if ( deck == null ) {
          SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(
          BattleProcessStep.BattleError);
          yield break;
        }

        //   マルチの場合のみ、通信上はフレンドと野良で indexNumber が持つ順列が異なるので、
        //   ここでマルチ用のデータに書き換えている。
        if ( PhotonController.IsOnline ) {
            deck.MemberData = BattleSystemManager.Instance.MemberDatabase.GetMemberData( indexNumber );
        }

        // model_id is swapped for the skin's during the bundle load and restored right after it.
        string _original = deck.model_id;

        // A skin applies only online, with a nonzero skinId, when the skin record exists and
        // belongs to this deck's chara_id.
        if (PhotonController.IsOnline && deck.MemberData.skinId != 0) {
            //   スキンを変更
            MstSkin skindata = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(deck.MemberData.skinId.ToString());
            if ( skindata != null )
            {
              if ( skindata.chara_id == deck.chara_id )
              {
                deck.model_id = skindata.model_id;
              }
            }
        }

        FactoryPrefabFromAssetBundle loader = new FactoryPrefabFromAssetBundle();
        // The bundle loads in a coroutine on BackGroundFrame. This coroutine only yields a frame
        // per pass while loop.Next() returns true; the predicate reports whether the loader is
        // still busy.
        BackGroundFrame.getInstance().StartCoroutine( loader.loadAsync( deck.assetbundle, deck.resource, true, true ) );

        TryLoop loop =  new TryLoop().setMethod( () => {
            return ( !loader.isLoaded );
        } );

        while ( loop.Next() ) {
            yield return true;
        }

        // モデルIDだけ元の状態に戻す
        deck.model_id = _original;

        // AssetBundleからPrefabを作成し取得	(エミッターも作成、再帰処理で方向が決まりオブジェクトがサブオブジェクトから順にActiveになる)
        GameObject playerObject = FactoryPrefab.Initialize( loader.LoadAsyncResult, this.PlayerBox );
        playerObject.name = deck.deckindex;
        playerObject.tag = Define._tag_players;
        PlayerCore core = playerObject.AddComponent<PlayerCore>();

        // The large-unit id comes from the member data online and from the owner's profile
        // offline; a tutorial battle overrides it once the team is known.
        if ( PhotonController.IsOnline ) {
            core.UseLargeTelmerioId = deck.MemberData.largeInventoryId.ToString();
        }
        else {
            core.UseLargeTelmerioId = ParameterUserProfile.OwnerProfile.useLargeInventoryId.ToString();
        }

        {
            // For each pattern, numbers 1, 2, 3 and on are tried until a joint is missing, and
            // each joint found is scaled to zero. If 1 and 2 exist but 3 does not, two joints are
            // hidden and later numbers are never tried. WeaponLoadCoroutine restores the _T joint
            // of each mounted weapon.
            int jointIndex = 0;
            GameObject jointObj = null;

            for ( int i = 0; i < this._HideJointName.Count; i += 1 ) {
                jointIndex = 1;

                while ( true ) {
                    jointObj = ModelJointCashier.GetJoint(
                                     playerObject,
                                     this._HideJointName[i].Replacement( jointIndex ),
                                     10 );

                    if ( jointObj == null ) {
                        break;
                    }

                    jointObj.transform.SetLocalScale( 0.0f, 0.0f, 0.0f );
                    jointIndex++;
                }
            }
        }

        // Weapons load one after another: yielding a nested IEnumerator makes Unity run it to
        // completion before the loop continues. Empty ids are skipped.
        if ( deck.equipIds !=  null ) {
            foreach ( string equip in deck.equipIds ) {
                if ( string.IsNullOrEmpty( equip ) ) {
                    continue;
                }

                yield return this.WeaponLoadCoroutine( playerObject, equip );
            }
        }
        else if ( BattleSystemManager.Instance.IsTutorialBattle ) {
            // チュートリアルで初期化漏れになるため、ここでデフォルトの操作武器のセットを行う。
            TutorialWeaponSetting weapondata = TutorialWeaponSettingGetter.GetTutorialWeaponSetting( SingletonByMonoBehaviour
                                               <TutorialSystemManager>.Instance.TutorialTrnMonsterUseWeaponSetIDs[indexNumber] );
            // The tutorial weapon set stores its ids as one comma-separated string, written back
            // to equipIds before they are loaded.
            string[] weaponids = weapondata.weaponids.Split( new char[] { ',' } );
            deck.equipIds = weaponids;

            foreach ( string equip in deck.equipIds ) {
                if ( string.IsNullOrEmpty( equip ) ) {
                    continue;
                }

                yield return this.WeaponLoadCoroutine( playerObject, equip );
            }

            // チュートリアル特別対応　修理アイテムを１つ減らす。
            core.RepaierItemCnt = SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialTrnMonsterRepaierItemCnt;
            core.RepairItem = new RepairItemData() { value = 50, type = "percent", r = 5.0f };
        }

        // バトルの破棄中に処理した場合、破棄中に権利で移行もしくは、BttleSystemManager.Destroy()で上書きをしてしまう。
        // それを回避する意味で、ObjectPlayer、PlayerCore がまだ存在しているかの確認を行う用のもの。
        if ( !BattleSystemManager.HasInstance() ) {
            yield break;
        }

        //--------------------
        // PlayerCore の初期化
        //--------------------
        if ( PhotonController.IsOnline ) {
            if ( deck.MemberData.gameuserId == PhotonController.PlayerName ) {
                core.IsPlayer = true;
            }
        }else {

            // Loaded.json のデッキ順序を利用して、１体目のキャラを操作キャラ
            // ※部隊長（砲射）の場合、２体目の場合もある。
            if ( indexNumber == 0 ) {
                core.IsPlayer = true;
            }
        }

        // Initialize runs after IsPlayer is decided and before the team and deck parameters are
        // applied.
        core.Initialize();

        if ( PhotonController.IsOnline ) {
            core.OwnTeam = (ChrDefine.UnitTeam)deck.MemberData.team;
        }else {
            // シングルは CharacterMotionController.Initialize() 内で行うため、ここでは不要
            core.SetTeamTag();
        }

        // チュートリアルの場合、使用大型を切り替える。
        if ( BattleSystemManager.Instance.IsTutorialBattle ) {
            // Must follow the team assignment above, since the tutorial picks the large unit by
            // OwnTeam.
            if ( core.OwnTeam == ChrDefine.UnitTeam.Republic ) {
                core.UseLargeTelmerioId = SingletonByMonoBehaviour<TutorialSystemManager>.Instance.UseRepublicGeneral;
            }else {
                core.UseLargeTelmerioId = SingletonByMonoBehaviour<TutorialSystemManager>.Instance.UseEmpireGeneral;
            }
        }

        // unique_id is the zero-based deck position, set before the deck is passed to
        // ParameterSetting.
        deck.unique_id = ( uint )indexNumber;
        core.ParameterSetting( deck );

        // A kinematic, gravity-free body: the character is moved by script while its collider
        // still takes part in Unity collision and trigger events.
        Rigidbody rigidbody = playerObject.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;

        CapsuleCollider collider = playerObject.AddComponent<CapsuleCollider>();
        // Upright capsule (direction 1 is the Y axis), raised 0.5 above the origin, radius 0.8,
        // with its height taken from the core.
        collider.center = new Vector3( 0.0f, 0.5f, 0.0f );
        collider.radius = 0.8f;
        collider.height = core.ColliderHeight;
        collider.direction = 1;

        if ( PhotonController.IsOnline ) {
            core.RepaierItemCnt = deck.MemberData.repairItemNum;
            core.RepairItem = deck.MemberData._RepairItemData;
            core.NickName = deck.MemberData.gameuserId;

            //--------------------
            // 切断プレイヤーの処理
            //--------------------
            if ( PhotonController.Instance.IsDisconnectPlayer( indexNumber ) ) {
                // A disconnected player is flagged, disposed and deactivated, yet is still
                // registered with ObjectPlayer below.
                core.SetChrFlag( ChrDefine.CHRF.DISCONNECTION );
                core.Dispose();
                core.SetActive( false );
            }
        }

        //--------------------
        // ObjectPlayer へ登録
        //--------------------
        SingletonByMonoBehaviour<ObjectPlayer>.Instance.AddPlayer(
            indexNumber,
            core );

        // The first four characters of resource name the preparation group; Substring throws if
        // resource is shorter.
        BattleSystemManager.Instance.AddPreparationGroup( deck.resource.Substring( 0, 4 ) );

        // Score代入
        ScoreController scoreCtrl = playerObject.AddComponent<ScoreController>();
        core.ScoreCtrl = scoreCtrl;
    }

    private IEnumerator WeaponLoadCoroutine( GameObject player, string index )
    {
        // Waits for the weapon table. "0" marks an empty slot and loads nothing, as do a missing
        // record and an empty ModelId.
        while ( !ILoadJsonUserDefault<WeaponStatus>.GetInstance().isLoaded() ) {
            yield return 0;
        }

        if ( index == "0" ) {
            yield break;
        }

        WeaponStatus weaponData = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get( index );

        if ( weaponData == null ) {
            yield break;
        }

        // モデルIdが入ってないならリターンする
        if ( string.IsNullOrEmpty( weaponData.ModelId ) ) {
            yield break;
        }

        // AssetBundleからPrefabを作成し取得
        FactoryPrefabFromAssetBundle loader = new FactoryPrefabFromAssetBundle();
        BackGroundFrame.getInstance().StartCoroutine( loader.loadAsync( weaponData.AsseBundle, weaponData.ModelId, true, true ) );

        TryLoop loop =  new TryLoop().setMethod( () => {
            return ( !loader.isLoaded );
        } );

        while ( loop.Next() ) {
            yield return true;
        }

        // A failed load logs the model id and leaves the player without this weapon.
        if ( loader.LoadAsyncResult == null ) {
            Debug.LogError( "Not Find Weapon Medol Name:{0}".Replacement( weaponData.ModelId ) );
            yield break;
        }

        GameObject weaponObj = FactoryPrefab.Initialize( loader.LoadAsyncResult, this.PlayerBox );
        weaponObj.SetLayerRecursively( player.layer );

        GameObject go = null;
        GameObject we_t = null;
        GameObject we_f = null;
        string mountposition = weaponData.MountPosition;

        // Mount positions containing "R" mirror the weapon on its local X axis.
        if ( mountposition.Contains( "R" ) ) {
            weaponObj.transform.SetLocalScaleX( -1.0f );
        }

        go = ModelJointCashier.GetJoint( player, mountposition, 10 );

        // If the named joint is missing, its last two characters are replaced with "01" and the
        // lookup repeats; a name ending in "03" retries the same name ending in "01". If both are
        // missing, an error is logged and nothing is mounted.
        if ( go == null ) {
            mountposition = mountposition.Remove ( mountposition.Length - 2, 2 ) + "01";
            go = ModelJointCashier.GetJoint( player, mountposition, 10 );

            if ( go == null ) {
                Debug.LogError( "joint missing!!!!!!!!!!!!!!" );
                yield break;
            }
        }

        // Dropping the first three characters leaves the suffix for the WB_..._T and WB_..._F
        // joint names, taken from the fallback name when it was used.
        string wb_position = mountposition.Remove( 0, 3 );
        //闇W閨H騾壼凝髀
        we_t = ModelJointCashier.GetJoint( player, "WB_{0}_T".Replacement( wb_position ), 10 );

        if ( we_t != null ) {
            // Restores the _T joint that was scaled to zero when the player was built.
            we_t.transform.SetLocalScale( 1.0f, 1.0f, 1.0f );
            we_t.SetActive( true );
        }

        //闇W閨H髀
        we_f = ModelJointCashier.GetJoint( player, "WB_{0}_F".Replacement(  wb_position ), 10 );

        if ( we_f != null ) {
            we_f.transform.SetLocalScale( 0.0f, 0.0f, 0.0f );
            we_f.SetActive( false );
        }

        if ( go != null ) {
            weaponObj.SetParent( go );
        }
    }

    /// <summary>
    /// Reparents the player under PlayerBox now; the move onto the spawn point happens later in the
    /// coroutine.
    /// </summary>
    public void SetPlayerPosition( GameObject player, string index )
    {
        player.SetParent( this.PlayerBox, false );
        this.StartCoroutine( this.SetPlayerPositionCoroutine( player, index ) );
    }

    /// <summary>
    /// Spawn point names come from team order: Republic players get odd numbers and Empire players
    /// even ones. Three Republic players go to "1", "3", "5" and two Empire players to "2", "4".
    /// </summary>
    public void RelocationPlayer()
    {
        PlayerCore[] cores = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList( ChrDefine.UnitTeam.Republic );
        int index = 0;

        for ( int i = 0; i < cores.Count(); ++i ) {
            index = ( i * 2 ) + 1;
            index = 0 <= index ? index : 0;
            this.SetPlayerPosition( cores[i].gameObject, index.ToString() );
        }

        cores = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList( ChrDefine.UnitTeam.Empire );

        for ( int i = 0; i < cores.Count(); ++i ) {
            index = ( ( i + 1 ) * 2 );
            index = 0 <= index ? index : 0;
            this.SetPlayerPosition( cores[i].gameObject, index.ToString() );
        }
    }

    private IEnumerator SetPlayerPositionCoroutine ( GameObject player, string index )
    {
        // The loading flag is raised before the waits and cleared at the end, so loading stays
        // reported until the player is placed.
        string setProgressName = "CharacterLoadManager.SetPlayerProsition." + Time.frameCount.ToString();
        LoadBase.isLoading( true , setProgressName );

        // Waits a frame at a time until the position box exists with enough children; each check
        // repeats the name lookup.
        while ( this.PositionBox == null ) {
            yield return true;
        }

        Transform playerTransform = null;

        while ( true ) {
            // Waits to end of frame until a child named index appears; FindChild looks only at
            // direct children.
            playerTransform = this.PositionBox.transform.FindChild( index );

            if ( playerTransform != null ) {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

        if ( playerTransform != null ) {
            player.transform.position = playerTransform.position;
            // The spawn point's rotation is copied, then replaced below by team: Republic faces
            // 180 degrees around Y, and every other team faces zero.
            player.transform.eulerAngles = playerTransform.eulerAngles;
            player.transform.ResetLocalScale();

            // プレイヤーのキャラの場合、向きを反転。
            CharacterCore core = ObjectCharacterTemp.GetTemp<CharacterCore>( player );

            // 白組なら 180f でローテーション初期化。
            if ( core.OwnTeam == ChrDefine.UnitTeam.Republic ) {
                player.transform.eulerAngles = new Vector3( 0.0f, 180.0f, 0.0f );
            }else {
                player.transform.eulerAngles = Vector3.zero;
            }

            if ( !core.CheckChrFlag( ChrDefine.CHRF.DISCONNECTION ) ) {
                ( ( PlayerCore )core ).CreateShadowEffect();
            }
        }

        LoadBase.isLoading( false, setProgressName );
    }

    /// <summary>
    /// The key is cacheName when given, otherwise index; a key already present, whether loading or
    /// loaded, returns at once.
    /// </summary>
    public void LoadCharacterPrefab( string index, string cacheName = null )
    {
        if ( string.IsNullOrEmpty( index ) ) {
            return;
        }

        string key = !string.IsNullOrEmpty( cacheName ) ? cacheName : index;

        if ( this.mCharacterModelCache.ContainsKey( key ) ) {
            return;
        }

        // The null placeholder is added before the coroutine starts, so IsLoaded turns false
        // immediately and a repeat request is ignored.
        this.mCharacterModelCache.Add( key, null );
        this.StartCoroutine( this.LoadCharacterPrefabCoroutine( index, key ) );
    }

    private IEnumerator LoadCharacterPrefabCoroutine( string index, string cacheName )
    {
        // モデルデータを取得
        MstMonster mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get( index );

        // With no master record, the placeholder is removed, so the key can be requested again and
        // IsLoaded no longer waits on it; a failed bundle load below does the same.
        if ( mstData == null ) {
            if ( this.mCharacterModelCache.ContainsKey( cacheName ) ) {
                this.mCharacterModelCache.Remove( cacheName );
            }

            yield break;
        }

        // AssetBundleをロード
        FactoryPrefabFromAssetBundle loader = new FactoryPrefabFromAssetBundle();
        BackGroundFrame.getInstance().StartCoroutine( loader.loadAsync( mstData.assetbundle, mstData.resource, false, true ) );

        TryLoop loop =  new TryLoop().setMethod( () => {
            return ( !loader.isLoaded );
        } );

        while ( loop.Next() ) {
            yield return true;
        }

        GameObject modelPrefab = loader.LoadAsyncResult;

        if ( modelPrefab == null ) {
            Debug.LogError( "Not Find Character Model Name:{0}".Replacement( mstData.resource ) );
            this.mCharacterModelCache.Remove( cacheName );
            yield break;
        }

        // Kept inactive under the Unit container; GetCharacterPrefab returns this same object.
        modelPrefab.SetParent( this.mUnitModelBox );
        modelPrefab.SetActive( false );
        this.mCharacterModelCache[cacheName] = modelPrefab;

        BattleSystemManager.Instance.AddPreparationGroup( mstData.model_id.Substring( 0, 4 ) );
    }

    public GameObject GetCharacterPrefab( string index )
    {
        // An unknown key throws NullReferenceException; a key still loading returns null.
        if ( !this.mCharacterModelCache.ContainsKey( index ) ) {
            throw new System.NullReferenceException( "Not Find CharacterPrefab. Name:{0}" .Replacement( index ));
        }

        return this.mCharacterModelCache[index];
    }

    /// <summary>
    /// Destroys every loaded prefab, skipping pending placeholders, then nulls the cache. After
    /// that, IsLoaded and the load methods would throw.
    /// </summary>
    protected void OnDestory()
    {
        foreach ( var cache in this.mCharacterModelCache ) {
            if ( cache.Value == null ) {
                continue;
            }

            GameObject.Destroy( cache.Value );
        }

        this.mCharacterModelCache.Clear();
        this.mCharacterModelCache = null;
    }
}
