/// <summary>
/// Limited missions page. The list part of its prefab, handed on by the loader (Attach), holds the
/// mission list that the page's buttons act on.
/// </summary>
public class Lobby_MissionListSpecial : Lobby_Basic<Lobby_MissionListSpecial>
{
	private void Attach(VALVORIASendMessageTelegram arg)
	{
		arg.gameObject.GetComponentSafe<MissionListBase<MissionScrollItem>>().missionType = MissionDetail.MissionType.campaign;
	}
}
