/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_LabTelmerioUpgrade : Lobby_Basic<Lobby_LabTelmerioUpgrade>
{
}
