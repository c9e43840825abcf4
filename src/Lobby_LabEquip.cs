/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_LabEquip : Lobby_Basic<Lobby_LabEquip>
{
}
