/// <summary>
/// Adds nothing; its whole behavior is inherited from Lobby_Basic.
/// </summary>
public class Lobby_OtherIdUnConnect : Lobby_Basic<Lobby_OtherIdUnConnect>
{
}
