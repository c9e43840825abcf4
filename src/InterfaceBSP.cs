
/// <summary>
/// Marks the battle stage parameter classes.
/// </summary>
public interface InterfaceBSP
{
}
