/// <summary>
/// Product list of the purchase screen.
/// </summary>
public class PurchaseSelectProduct : LocationDefault<PurchaseSelectProduct>
{
}
