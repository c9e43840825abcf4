/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_MissionListSpecial : Lobby_Basic<Lobby_MissionListSpecial>
{
}
