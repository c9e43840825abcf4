/// <summary>
/// Lab equip handler: backState sets the footer "IN" and returns the lab state.
/// </summary>
internal class APEvent_Lobby_LabEquip : APEvent_Lobby_ChildBase
{
	protected override System.Type backState()
	{
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		return typeof(LLState_Lobby_Lab);
	}
}
