/// <summary>
/// Debug screen that plays the sounds; back returns to the title.
/// </summary>
public class SoundPlayer : LocationDefault<SoundPlayer>
{
}
