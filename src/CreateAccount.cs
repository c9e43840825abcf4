/// <summary>
/// Screen shown while a new account is created.
/// </summary>
public class CreateAccount : LocationDefault<CreateAccount>
{
}
