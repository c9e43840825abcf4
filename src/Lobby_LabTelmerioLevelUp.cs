/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_LabTelmerioLevelUp : Lobby_Basic<Lobby_LabTelmerioLevelUp>
{
}
