/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_MissionListNormal : Lobby_Basic<Lobby_MissionListNormal>
{
}
