/// <summary>
/// Has no members of its own; Lobby_Basic supplies all behavior.
/// </summary>
public class Lobby_OtherMissionListStory : Lobby_Basic<Lobby_OtherMissionListStory>
{
}
