/*
 * Drives the parts catalog screen. Once the prefabs are ready, it takes the sibling
 * OtherCatalog_PartsSelect, hides the detail and catalog views, and starts that component's own
 * setup once. After that it idles. Disabling it shows the lobby character again, and
 * SetLabTelmerioSaleInit restarts the wait.
 */
using UnityEngine;

public class OtherCatalog_Parts : LabMenuRoot
{
    #region enum

    public enum CATALOG_CHARACTER_STEP
    {
        STEP_WaitPrefabLoad = 0,
        STEP_ListInit,

        STEP_TelmerioSelect,
    }

    #endregion

    #region インスタンス変数
    /// <summary>
    /// Starts at STEP_WaitPrefabLoad in awakeControll; STEP_TelmerioSelect is the idle end state.
    /// </summary>
    private CATALOG_CHARACTER_STEP m_step;
    private OtherCatalog_PartsSelect m_TelmerioSelect;
    #endregion

    #region プロパティ
    /// <summary>
    /// Unlike the character screen, this requires prefabTelmerioIcon and does not wait for
    /// prefabTelmerioCatalogSort.
    /// </summary>
    protected bool IsReadyPrefab
    {
        get
        {
            return
                TelmerioSelect != null &&
                TelmerioCatalog != null &&
                TelmerioDetail != null &&
                prefabListView != null &&
                prefabTelmerioIcon != null &&
                prefabTelmerioCatalogDetail != null;
        }
    }
    #endregion

    #region public関数 LabMenuRootの派生クラスの作法
    //! 無効化時
    protected virtual void OnDisable()
    {
        // キャラクター表示
        if (LobbyCharacterManager.Instance == null) return;
        // When no lobby character manager exists, nothing is shown.
        LobbyCharacterManager.Instance.ShowCharacter();
    }

    //! セットアップ
    protected override void awakeControll()
    {
        m_step = CATALOG_CHARACTER_STEP.STEP_WaitPrefabLoad;
    }
    protected override void updateControll()
    {
        switch (m_step)
        {
            case CATALOG_CHARACTER_STEP.STEP_WaitPrefabLoad:
                // 初期化はプレハブの読み込みが終わってから行う
                if (IsReadyPrefab)
                {
                    // The select component must be on the same GameObject; it is fetched only once
                    // the prefabs are ready.
                    m_TelmerioSelect = base.gameObject.GetComponent<OtherCatalog_PartsSelect>();
                    m_step = CATALOG_CHARACTER_STEP.STEP_ListInit;
                }
                break;
            case CATALOG_CHARACTER_STEP.STEP_ListInit:
                // リストの作成中
                TelmerioDetail.SetActive(false);
                TelmerioCatalog.SetActive(false);
                m_TelmerioSelect.SetLabSelectTelmerioInit();

                // ListInit runs once, and STEP_TelmerioSelect then idles.
                m_step = CATALOG_CHARACTER_STEP.STEP_TelmerioSelect;
                break;

            case CATALOG_CHARACTER_STEP.STEP_TelmerioSelect:
                break;

            default:
                break;
        }
    }
    //! 詳細表示タブの変更
    protected override void SetDetailView(DetailMode mode)
    {
        // 詳細は包含が違うので実装しない。
    }
    #endregion

    #region public

    public void SetLabTelmerioSaleInit()
    {
        // Returns to waiting, so the next frame that finds the prefabs ready runs the one-time
        // init again.
        m_step = CATALOG_CHARACTER_STEP.STEP_WaitPrefabLoad;
    }

    #endregion
}
