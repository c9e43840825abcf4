/// <summary>
/// Screen shown while the login is checked; LLState_LoginCheck drives it.
/// </summary>
public class LoginCheck : LocationDefault<LoginCheck>
{
}
