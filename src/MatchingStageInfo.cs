/// <summary>
/// One matching stage: name, league points needed to unlock it, map id and image.
/// </summary>
public class MatchingStageInfo : ISetting
{
    public string Name;
    public int UnlockLeaguePoint;
    public int MapId;
    public string Image;
}
