/*
 * Drives the Telmerio catalog screen's opening through a per-frame step machine in updateControll.
 * The machine waits until all five prefab references are set, then hides the detail and catalog
 * objects. When MonsterManager reports a reload, it requests library data first; otherwise it goes
 * straight to list setup. List setup calls SetLabSelectTelmerioInit once on the
 * OtherCatalog_TelmerioSelect component of the same GameObject. SetLabTelmerioSaleInit rewinds the
 * machine so the whole sequence runs again on later frames.
 */
using UnityEngine;
using Andapp;

public class OtherCatalog_Telmerio : LabMenuRoot
{
	public enum CATALOG_TELMERIO_STEP
	{
		STEP_WaitPrefabLoad = 0,	
		STEP_LibraryUpdate,			
		STEP_ListInit,			
		STEP_TelmerioSelect			
	}
	/// <summary>
	/// Advanced only by updateControll and the loadLibraryData callback; awakeControll and
	/// SetLabTelmerioSaleInit put it back to the first step.
	/// </summary>
	private CATALOG_TELMERIO_STEP	m_step = CATALOG_TELMERIO_STEP.STEP_WaitPrefabLoad;

	protected bool IsReadyPrefab 
	{
		get{ return TelmerioCatalog && TelmerioDetail && prefabListView && prefabTelmerioIcon && prefabTelmerioCatalogDetail; }
	}

	OtherCatalog_TelmerioSelect m_TelmerioSelect;

	protected override void awakeControll()
	{
		m_step = CATALOG_TELMERIO_STEP.STEP_WaitPrefabLoad;
	}

	protected override void startControll()
	{
	}

	protected override void updateControll()
	{
		switch (m_step)
		{
		//アセットバンドルのロード待ち
		case CATALOG_TELMERIO_STEP.STEP_WaitPrefabLoad:
			{
				if(IsReadyPrefab)
				{
					m_TelmerioSelect = gameObject.GetComponent<OtherCatalog_TelmerioSelect>();

					TelmerioDetail.SetActive(false);
					TelmerioCatalog.SetActive(false);
					// When no reload is flagged, library loading is skipped and list setup happens
					// on the next frame.
					if( LocationEntityBase<MonsterManager>.getInstance().isReloaded )
					{
						MonsterManager.loadLibraryData(()=>{m_step = CATALOG_TELMERIO_STEP.STEP_ListInit;});
						// STEP_LibraryUpdate does nothing itself; the machine waits there until
						// the callback passed above moves it to STEP_ListInit.
						m_step = CATALOG_TELMERIO_STEP.STEP_LibraryUpdate;
					}
					else
					{
						m_step = CATALOG_TELMERIO_STEP.STEP_ListInit;
					}
				}
				break;
			}
		case CATALOG_TELMERIO_STEP.STEP_LibraryUpdate:
			break;
		case CATALOG_TELMERIO_STEP.STEP_ListInit:
			// m_TelmerioSelect comes from this GameObject, so OtherCatalog_TelmerioSelect must sit
			// beside this component.
			m_TelmerioSelect.SetLabSelectTelmerioInit();
			m_step = CATALOG_TELMERIO_STEP.STEP_TelmerioSelect;
			break;
		case CATALOG_TELMERIO_STEP.STEP_TelmerioSelect:
			break;
		}
	}

	protected override void destroyControll()
	{
	}

	protected override void SetDetailView(DetailMode mode)
	{
	}

	public void SetLabTelmerioSaleInit()
	{
		m_step = CATALOG_TELMERIO_STEP.STEP_WaitPrefabLoad;
	}
}
