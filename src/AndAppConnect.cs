/// <summary>
/// Screen that links the account to the platform account, opened from the title.
/// </summary>
public class AndAppConnect : LocationDefault<AndAppConnect>
{
}
