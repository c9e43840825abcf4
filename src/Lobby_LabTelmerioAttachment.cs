/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_LabTelmerioAttachment : Lobby_Basic<Lobby_LabTelmerioAttachment>
{
}
