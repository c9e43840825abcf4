/// <summary>
/// Story missions page. The list part of its prefab, handed on by the loader (Attach), holds the
/// story list.
/// </summary>
public class Lobby_MissionListStory : Lobby_Basic<Lobby_MissionListStory>
{
	private void Attach(VALVORIASendMessageTelegram arg)
	{
		arg.gameObject.GetComponentSafe<MissionListUIGridStory>();
	}
}
