/*
 * A lab-menu screen that checks each frame until its select flag and listed prefabs and objects
 * are all present, then fetches the select component from its own GameObject. On the following
 * frame it hides the detail and catalog objects, initializes the select list, and then idles.
 * SetLabTelmerioSaleInit restarts this sequence, and disabling the screen shows the lobby
 * character when its manager exists.
 */
using UnityEngine;

public class OtherCatalog_Caracter : LabMenuRoot
{
	public enum CATALOG_CHARACTER_STEP
	{
		STEP_WaitPrefabLoad,
		STEP_ListInit,
		STEP_TelmerioSelect,
	}

	protected bool IsReadyPrefab
	{
		get
		{
			return this.TelmerioSelect && TelmerioCatalog && TelmerioDetail && prefabListView && prefabTelmerioIcon && prefabTelmerioCatalogDetail;
		}
	}

	private OtherCatalog_Caracter.CATALOG_CHARACTER_STEP m_step;

	private OtherCatalog_CaracterSelect m_TelmerioSelect;

	// Init

	protected override void awakeControll()
	{
		this.m_step = OtherCatalog_Caracter.CATALOG_CHARACTER_STEP.STEP_WaitPrefabLoad;
	}

	// Update

	protected override void updateControll()
	{
		switch (this.m_step)
		{
		case OtherCatalog_Caracter.CATALOG_CHARACTER_STEP.STEP_WaitPrefabLoad:
			if (this.IsReadyPrefab)
			{
				// The select component is looked up only once readiness is confirmed, and the next
				// step calls into it.
				this.m_TelmerioSelect = gameObject.GetComponent<OtherCatalog_CaracterSelect>();
				this.m_step = OtherCatalog_Caracter.CATALOG_CHARACTER_STEP.STEP_ListInit;
			}
			break;
		// Runs for a single frame, then the screen stays idle in STATE_TelmerioSelect.
		case OtherCatalog_Caracter.CATALOG_CHARACTER_STEP.STEP_ListInit:
			TelmerioDetail.SetActive(false);
			TelmerioCatalog.SetActive(false);
			this.m_TelmerioSelect.SetLabSelectTelmerioInit();
			this.m_step = OtherCatalog_Caracter.CATALOG_CHARACTER_STEP.STEP_TelmerioSelect;
			break;
		case OtherCatalog_Caracter.CATALOG_CHARACTER_STEP.STEP_TelmerioSelect:
			break;
		}
	}

	protected virtual void OnDisable()
	{
		// Returns early when no lobby character manager exists, so disabling still works without
		// it.
		if ( SingletonByMonoBehaviour<LobbyCharacterManager>.Instance == null) return;
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
	}

	protected override void SetDetailView(LabMenuRoot.DetailMode mode)
	{
	}

	// 外部コール
	public void SetLabTelmerioSaleInit()
	{
		// Returning to the wait step reruns the readiness check and the list setup on later
		// updates, hiding the detail and catalog objects again.
		m_step = CATALOG_CHARACTER_STEP.STEP_WaitPrefabLoad;
	}
}
