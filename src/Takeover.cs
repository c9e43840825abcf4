/// <summary>
/// Account takeover screen opened from the title.
/// </summary>
public class Takeover : LocationDefault<Takeover>
{
}
