/// <summary>
/// Normal missions page. The list part of its prefab, handed on by the loader (Attach), holds the
/// mission list that the page's buttons act on.
/// </summary>
public class Lobby_MissionListNormal : Lobby_Basic<Lobby_MissionListNormal>
{
	private void Attach(VALVORIASendMessageTelegram arg)
	{
		arg.gameObject.GetComponentSafe<MissionListBase<MissionScrollItem>>().missionType = MissionDetail.MissionType.normal;
	}
}
