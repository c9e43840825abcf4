/// <summary>
/// Matching room before an online battle; MatchingRoomController works inside it.
/// </summary>
public class MatchingRoomLocation : LocationDefault<MatchingRoomLocation>
{
}
