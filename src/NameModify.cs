/// <summary>
/// Name entry screen shown at login when the account still needs a name.
/// </summary>
public class NameModify : LocationDefault<NameModify>
{
}
