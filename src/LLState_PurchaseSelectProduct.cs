/// <summary>
/// Purchase child state whose generic type is Lobby_ShopCoin, adding only an empty constructor.
/// </summary>
public class LLState_PurchaseSelectProduct : LLState_PurchaseChild<Lobby_ShopCoin>
{
	public LLState_PurchaseSelectProduct() { }
}
