/// <summary>
/// ショップアイテムデータリスト
/// </summary>
public interface IShopListView {
    /// <summary>
    /// アイテム購入
    /// </summary>
    /// <param name="shopItemData">アイテムデータ</param>
    void ExecBuyItem(ShopItemData shopItemData);
    /// <summary>
    /// アイテムクリック
    /// </summary>
    /// <param name="shopItemData">アイテムデータ</param>
    void OnClickItem(ShopItemData shopItemData);
}
