/*
 * Holds the prefab and screen objects used by the lab menu and fills them in as they arrive at
 * runtime. Attach receives a telegram whose Parameter names a slot. It matches that name against
 * the prefabs enum, stores the telegram's GameObject in the field of the same name, then passes
 * the same name and object to OnPrefab. OnPrefab runs and removes every registered
 * onprefabContainer whose key equals that name, so each container works as a one-shot listener. A
 * container must be in onprefabContainers before the matching Attach call, or its action does not
 * fire for that arrival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The fields are serialized and can be set in the inspector, but Attach overwrites them at
/// runtime; both the GameObject fields and the UnityEngine.Object fields are assigned from the same
/// telegram GameObject.
/// </summary>
public class LabMenuRoot : UIControllBase
{
    /// ボタンの重複押しを防ぐフラグ
    public bool ButtonLockFlg = false;

    /// 原生生物図鑑のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabCollectionCatalog;

    /// 原生生物図鑑詳細表示のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabCollectionPartsDetail;

    /// パーツ図鑑のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabPartsCollectionCatalog;

    /// ラボ関連パーツ詳細のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabLabPartsDetail;

    /// ラボ関連リスト表示のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabListView;

    /// 原生生物アイコンのprefabオブジェクト
    [SerializeField]
    protected GameObject prefabTelmerioIcon;

    /// パーツアイコンのprefabオブジェクト
    [SerializeField]
    protected GameObject prefabPartsIcon;

    /// パーツ詳細のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabPartsDetail;

    /// 原生生物図鑑情報のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabTelmerioCatalogDetail;

    /// 育成エフェクトのprefabオブジェクト
    [SerializeField]
    protected GameObject prefabUpgradeEffect3D;

    /// ソート関連のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabPartsSort;

    /// パーツ図鑑ソート関連のprefabオブジェクト
    [SerializeField]
    protected GameObject prefabTelmerioCatalogSort;

    /// 原生生物図鑑リスト表示のprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioCatalog;

    /// 原生生物図鑑詳細表示のprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioCatalogDetail;

    /// 原生生物詳細表示のprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioDetail;

    /// 原生生物選択画面のprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioSelect;

    /// 原生生物画面右ボタンのprefabオブジェクト
    [SerializeField]
    protected UIButton TelmerioUpgradeButton;

    /// パーツ選択表示のprefabオブジェクト
    [SerializeField]
    protected GameObject PartsSelect;

    /// 原生生物育成のprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioLevelUp;

    /// 原生生物育成エフェクトのprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioLevelUpEffect;

    /// 原生生物強化のprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioUpgrade;

    /// 原生生物強化エフェクトのprefabオブジェクト
    [SerializeField]
    protected GameObject TelmerioUpgradeEffect;

    /// パーツ図鑑のprefabオブジェクト
    [SerializeField]
    protected GameObject PartsCatalog;

    /// パーツ育成のprefabオブジェクト
    [SerializeField]
    protected GameObject PartsLevelUp;

    /// パーツ育成エフェクトのprefabオブジェクト
    [SerializeField]
    protected GameObject PartsLevelUpEffect;

    /// <summary>
    /// LabMenu用ダイアログのprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabDialogWindow = null;

    /// <summary>
    /// LabMenu用ソートウインドウのprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabSortScroll = null;

    /// <summary>
    /// LabMenu用ソートボタンのprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabSortButton = null;

    /// <summary>
    /// LabMenu用フィルタスクロールのprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabFilterScroll = null;

    /// <summary>
    /// LabMenu用フィルタトグルのprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabFilterToggle = null;

    /// <summary>
    /// LabMenu用原生生物一枚表示のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabCard = null;

    /// <summary>
    /// LabMenu用原生生物一枚表示（選択用）のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabCardSelect = null;

    /// <summary>
    /// LabMenu用ノーマル詳細のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabNormalCardDetail = null;

    /// <summary>
    /// LabMenu用訓練時詳細のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabTraningCardDetail = null;

    /// <summary>
    /// LabMenu用進化表示のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabEvolutionDetail = null;

    /// <summary>
    /// LabMenu用カード上昇表示のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabCardUp = null;

    /// <summary>
    /// LabMenu用装着枠表示のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabEquipFrame = null;

    /// <summary>
    /// LabMenu用装着時詳細のprefabオブジェクト
    /// </summary>
    [SerializeField]
    protected UnityEngine.Object prefabEquipDetail = null;

    /// <summary>
    /// 原生生物詳細モード
    /// </summary>
    public enum DetailMode
    {
        /// <summary>
        /// Normal is pinned to 0 and the others follow in order, so Evolution is 1 and Traning is
        /// 2.
        /// </summary>
        Normal = 0,
        Evolution,
        Traning,
    }

    /// <summary>
    /// 原生生物詳細表示の指示
    /// </summary>
    public void SetNormalDetailOkAction(Action<MonsterJoin> action)
    {
    }

    #region <プレファブ追跡>

    /// <summary>
    /// プレファブ名列挙型
    /// </summary>
    public enum prefabs
    {
        /// <summary>
        /// none (0) is what Attach falls back to when the Parameter matches no name here; it has no
        /// field and no case in the switch, but OnPrefab still runs for it.
        /// </summary>
        none = 0,
        /// <summary>
        /// Attach compares Parameter strings with these member names exactly, so renaming a member
        /// changes which Parameter fills its field.
        /// </summary>
        prefabCollectionCatalog,
        prefabCollectionPartsDetail,
        prefabPartsCollectionCatalog,
        prefabLabPartsDetail,
        prefabListView,
        prefabTelmerioIcon,
        prefabPartsIcon,
        prefabPartsDetail,
        prefabTelmerioCatalogDetail,
        prefabUpgradeEffect3D,
        prefabPartsSort,
        prefabTelmerioCatalogSort,
        /// <summary>
        /// TelmerioSelect comes before TelmerioCatalog here, unlike the field order, so the numeric
        /// values do not follow the field order; Attach works by name and is not affected.
        /// </summary>
        TelmerioSelect,
        TelmerioCatalog,
        TelmerioCatalogDetail,
        TelmerioDetail,
        PartsSelect,
        TelmerioLevelUp,
        TelmerioLevelUpEffect,
        TelmerioUpgrade,
        TelmerioUpgradeEffect,
        PartsCatalog,
        PartsLevelUp,
        PartsLevelUpEffect,
        prefabDialogWindow,
        prefabSortScroll,
        prefabSortButton,
        prefabFilterScroll,
        prefabFilterToggle,
        prefabCard,
        prefabCardSelect,
        prefabNormalCardDetail,
        prefabTraningCardDetail,
        prefabEvolutionDetail,
        prefabCardUp,
        prefabEquipFrame,
        prefabEquipDetail,
    }

    /// <summary>
    /// プレファブ対応クラス
    /// </summary>
    [Serializable]
    public class onprefabContainer
    {
        /// <summary>
        /// This is compared with the name passed to OnPrefab. Both constructors reduce to this
        /// string, so a container built from an enum member uses that member's name, e.g.
        /// prefabs.prefabCard gives "prefabCard".
        /// </summary>
        public string key;
        /// <summary>
        /// Invoked once with the arrived object, after which OnPrefab drops the container from the
        /// list.
        /// </summary>
        public Action<UnityEngine.Object> action;
        public onprefabContainer(prefabs _key, GameObject from, Action<UnityEngine.Object> _act)
        {
            initialize(_key.ToString(), from, _act);
        }
        /// <summary>
        /// The string form allows keys outside the enum. Such keys never fill a field in Attach,
        /// but OnPrefab still matches them when a telegram carries that Parameter.
        /// </summary>
        public onprefabContainer(string _key, GameObject from, Action<UnityEngine.Object> _act)
        {
            initialize(_key, from, _act);
        }
        void initialize(string _key, GameObject from, Action<UnityEngine.Object> _act)
        {
            key = _key;
            // A null action is replaced by one that logs an error, so OnPrefab can call action
            // without a null check.
            if(_act == null) {
                _act = ((it) => {
                    Debug.LogError("onprefabContainer default action @ {0}", it);
                });
            }
            action = _act;
            // Runs after key is assigned, so it receives the final string key together with the
            // source object.
            LoaderAttatch.CreateAutoComponentObjectFromIndex(from, key);
        }
    }

    /// <summary>
    /// プレファブを登録しているリストコンテナ
    /// </summary>
    [SerializeField]
    protected List<onprefabContainer> onprefabContainers = new List<onprefabContainer>();

    /// <summary>
    /// プレファブ到着時の処理
    /// </summary>
    protected virtual void OnPrefab(string key, UnityEngine.Object prefab)
    {
        if(onprefabContainers.Any(c=>c.key == key)) {
            for(int i = 0;i < onprefabContainers.Count; i++) {
                var ec = onprefabContainers.ElementAt(i);
                if(ec.key == key) {
                    // Every container with this key fires, not only the first; e.g. two containers
                    // keyed "prefabCard" both receive the object and both are removed.
                    ec.action(prefab);
                    onprefabContainers.RemoveAt(i);
                    // Stepping back after RemoveAt means the next entry, which has shifted into
                    // index i, is not skipped.
                    i--;
                }
            }
        }
    }
    #endregion
    #region <詳細表示>
    protected virtual void SetDetailView(DetailMode mode)
    {
    }
    #endregion
    #region <機能>
    /// <summary>
    /// プレファブ登録メソッド
    /// </summary>
    public virtual void Attach(VALVORIASendMessageTelegram arg)
    {
        // A null or empty Parameter ends the call before OnPrefab, so no container fires and no
        // field changes.
        if(string.IsNullOrEmpty(arg.Parameter)) {
            return;
        }
        // Only an exact name from Enum.GetNames gets parsed, so numeric strings such as "3" or a
        // different casing fall back to none; e.g. "prefabCard" yields prefabs.prefabCard while
        // "PrefabCard" yields none.
        prefabs key = (prefabs)(
                                Enum.GetNames(typeof(prefabs)).Any(c => c == arg.Parameter)
            ? Enum.Parse(typeof(prefabs), arg.Parameter)
            : prefabs.none
            );
        // Each case stores the telegram's GameObject in the field of the same name and replaces
        // any earlier value; none has no case, so an unknown name leaves every field as it was.
        switch(key) {
            case prefabs.prefabCollectionCatalog:
                this.prefabCollectionCatalog = arg.gameObject;
                break;
            case prefabs.prefabCollectionPartsDetail:
                this.prefabCollectionPartsDetail = arg.gameObject;
                break;
            case prefabs.prefabPartsCollectionCatalog:
                this.prefabPartsCollectionCatalog = arg.gameObject;
                break;
            case prefabs.prefabLabPartsDetail:
                this.prefabLabPartsDetail = arg.gameObject;
                break;
            case prefabs.prefabListView:
                this.prefabListView = arg.gameObject;
                break;
            case prefabs.prefabTelmerioIcon:
                this.prefabTelmerioIcon = arg.gameObject;
                break;
            case prefabs.prefabPartsIcon:
                this.prefabPartsIcon = arg.gameObject;
                break;
            case prefabs.prefabPartsDetail:
                this.prefabPartsDetail = arg.gameObject;
                // This object is deactivated as soon as it is registered, so it stays hidden until
                // other code activates it.
                this.prefabPartsDetail.SetActive(false);
                break;
            case prefabs.prefabTelmerioCatalogDetail:
                this.prefabTelmerioCatalogDetail = arg.gameObject;
                break;
            case prefabs.prefabUpgradeEffect3D:
                this.prefabUpgradeEffect3D = arg.gameObject;
                break;
            case prefabs.prefabPartsSort:
                this.prefabPartsSort = arg.gameObject;
                break;
            case prefabs.prefabTelmerioCatalogSort:
                this.prefabTelmerioCatalogSort = arg.gameObject;
                break;
            case prefabs.TelmerioCatalog:
                this.TelmerioCatalog = arg.gameObject;
                break;
            case prefabs.TelmerioCatalogDetail:
                this.TelmerioCatalogDetail = arg.gameObject;
                break;
            case prefabs.TelmerioDetail:
                this.TelmerioDetail = arg.gameObject;
                break;
            case prefabs.TelmerioSelect:
                this.TelmerioSelect = arg.gameObject;
                var o= this.TelmerioSelect;
                // The button is looked up by the name btn_setting under the newly arrived
                // TelmerioSelect object, so TelmerioUpgradeButton is replaced each time
                // TelmerioSelect arrives.
                this.TelmerioUpgradeButton = GameObjectExtension.GetComponentFromTarget<UIButton>(o, "btn_setting", false);
                break;
            case prefabs.PartsSelect:
                this.PartsSelect = arg.gameObject;
                break;
            case prefabs.TelmerioLevelUp:
                this.TelmerioLevelUp = arg.gameObject;
                break;
            case prefabs.TelmerioLevelUpEffect:
                this.TelmerioLevelUpEffect = arg.gameObject;
                break;
            case prefabs.TelmerioUpgrade:
                this.TelmerioUpgrade = arg.gameObject;
                break;
            case prefabs.TelmerioUpgradeEffect:
                this.TelmerioUpgradeEffect = arg.gameObject;
                break;
            case prefabs.PartsCatalog:
                this.PartsCatalog = arg.gameObject;
                break;
            case prefabs.PartsLevelUp:
                this.PartsLevelUp = arg.gameObject;
                break;
            case prefabs.PartsLevelUpEffect:
                this.PartsLevelUpEffect = arg.gameObject;
                break;
            case prefabs.prefabDialogWindow:
                // The UnityEngine.Object fields accept the GameObject directly, so from here on
                // the stored value is the scene object carried by the telegram.
                this.prefabDialogWindow = arg.gameObject;
                break;
            case prefabs.prefabSortScroll:
                this.prefabSortScroll = arg.gameObject;
                break;
            case prefabs.prefabSortButton:
                this.prefabSortButton = arg.gameObject;
                break;
            case prefabs.prefabFilterScroll:
                this.prefabFilterScroll = arg.gameObject;
                break;
            case prefabs.prefabFilterToggle:
                this.prefabFilterToggle = arg.gameObject;
                break;
            case prefabs.prefabCard:
                this.prefabCard = arg.gameObject;
                break;
            case prefabs.prefabCardSelect:
                this.prefabCardSelect = arg.gameObject;
                break;
            case prefabs.prefabNormalCardDetail:
                this.prefabNormalCardDetail = arg.gameObject;
                break;
            case prefabs.prefabTraningCardDetail:
                this.prefabTraningCardDetail = arg.gameObject;
                break;
            case prefabs.prefabEvolutionDetail:
                this.prefabEvolutionDetail = arg.gameObject;
                break;
            case prefabs.prefabCardUp:
                this.prefabCardUp = arg.gameObject;
                break;
            case prefabs.prefabEquipFrame:
                this.prefabEquipFrame = arg.gameObject;
                break;
            case prefabs.prefabEquipDetail:
                this.prefabEquipDetail = arg.gameObject;
                break;
        }
        // Uses the raw Parameter string instead of the parsed key, so string-keyed containers
        // whose names are not in the enum are still notified. It runs after the field is set, so
        // container actions can already read the new field value.
        OnPrefab(arg.Parameter, arg.gameObject);
    }
    #endregion
}
