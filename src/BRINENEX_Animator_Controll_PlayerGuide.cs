/// <summary>
/// Animator control of a player guide window; it plays IN when the guide is shown.
/// </summary>
public class BRINENEX_Animator_Controll_PlayerGuide : BRINENEX_Animator_Controll
{
}
