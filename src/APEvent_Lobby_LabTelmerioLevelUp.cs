/*
 * Each handler looks up the Lobby_LabTelmerioLevelUp instance afresh and calls one method on a
 * child component found there. Nothing is cached between calls. Neither lookup is null-checked, so
 * the screen and its component must exist before any event arrives.
 */
using UnityEngine;

/// <summary>
/// Routes lab level-up screen events to LabTelmerioSelect or LabTelmerioLevelUp under the
/// Lobby_LabTelmerioLevelUp instance. Back returns to the lab with the footer "IN".
/// </summary>
internal class APEvent_Lobby_LabTelmerioLevelUp : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// The footer change to "IN" happens every time backState is called, as a side effect of asking
	/// for the state.
	/// </summary>
	protected override System.Type backState()
	{
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		return typeof(LLState_Lobby_Lab);
	}

	private void Event_Select_Kyouka()
	{
	}

	private void Event_Select_Sale()
	{
	}

	// 強化　制御
	private void Event_Select_TelmerioCatalog()
	{
		Debug.Log("Event_Select_TelmerioCatalog");
		// GetComponentInChildren returns the first match on the instance or its active
		// descendants, so an inactive LabTelmerioSelect is not found.
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.TelmerioCatalogSetup();
	}

	/// <summary>
	/// This does the same as Event_Select_TelmerioCatalogSort. Both event names reach
	/// OnTelmerioCatalogSort.
	/// </summary>
	private void Event_Select_ZoidCalatlogSort()
	{
		Debug.Log("Event_Select_ZoidCalatlogSort");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.OnTelmerioCatalogSort();
	}

	/// <summary>
	/// Detail setup and Event_Select_CloseTelmerioDetail act as a pair on the same
	/// LabTelmerioSelect lookup.
	/// </summary>
	private void Event_Select_Detail()
	{
		Debug.Log("Event_Select_Detail");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.ZoidDetailSetup();
	}

	private void Event_Select_CloseTelmerioDetail()
	{
		Debug.Log("Event_Select_CloseTelmerioDetail");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.ZoidDetailClose();
	}

	private void Event_Select_Main()
	{
		Debug.Log("Event_Select_Main");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.OnSelectTelmerioMain();
	}

	//----------------------------
	// レベルアップ制御
	//----------------------------
	private void Event_Select_TelmerioLevelUp()
	{
		Debug.Log("Event_Select_TelmerioLevelUp");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		// Level-up events use the LabTelmerioLevelUp component, not LabTelmerioSelect.
		LabTelmerioLevelUp _script = _lobby.GetComponentInChildren<LabTelmerioLevelUp>();
		_script.TelmerioLevelUpSetup();
	}

	/// <summary>
	/// Setup and execution are separate taps. Exec acts on whichever LabTelmerioLevelUp is found at
	/// the time of the tap.
	/// </summary>
	private void Event_Select_TelmerioLevelUpExec()
	{
		Debug.Log("Event_Select_TelmerioLevelUpExec");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioLevelUp _script = _lobby.GetComponentInChildren<LabTelmerioLevelUp>();
		_script.TelmerioLevelUpExec();
	}

	//----------------------------
	// ソート制御
	//----------------------------
	private void Event_Select_TelmerioCatalogSort()
	{
		Debug.Log("Event_Select_ZoidCalatlogSort");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.OnTelmerioCatalogSort();
	}

	/// <summary>
	/// OK, cancel and reverse each call their own sort method on the same LabTelmerioSelect that
	/// the sort events use.
	/// </summary>
	private void Event_Select_TelmerioCatalogSortOK()
	{
		Debug.Log("Event_Select_TelmerioCatalogSortOK");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.OnTelmerioCatalogSortOK();
	}

	private void Event_Select_TelmerioCatalogSortCancel()
	{
		Debug.Log("Event_Select_TelmerioCatalogSortCancel");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.OnTelmerioCatalogSortCancel();
	}

	private void Event_Select_TelmerioCatalogSortReverse()
	{
		Debug.Log("Event_Select_TelmerioCatalogSortReverse");
		Lobby_LabTelmerioLevelUp _lobby = LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance();
		LabTelmerioSelect _script = _lobby.GetComponentInChildren<LabTelmerioSelect>();
		_script.OnTelmerioCatalogSortReverse();
	}
}
