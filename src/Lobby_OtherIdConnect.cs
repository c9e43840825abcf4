/// <summary>
/// Has an empty body; all behavior is inherited from Lobby_Basic.
/// </summary>
public class Lobby_OtherIdConnect : Lobby_Basic<Lobby_OtherIdConnect>
{
}
