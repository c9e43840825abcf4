/// <summary>
/// Debug menu opened from the title; LLState_BootFrame clears it on close.
/// </summary>
public class TitleDebugMenu : LocationDefault<TitleDebugMenu>
{
}
