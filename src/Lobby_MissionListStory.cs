/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_MissionListStory : Lobby_Basic<Lobby_MissionListStory>
{
}
