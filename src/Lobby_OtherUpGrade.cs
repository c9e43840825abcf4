/// <summary>
/// Its body is empty; all behavior comes from Lobby_Basic.
/// </summary>
public class Lobby_OtherUpGrade : Lobby_Basic<Lobby_OtherUpGrade>
{
}
