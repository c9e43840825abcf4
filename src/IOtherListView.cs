/// <summary>
/// アイテムデータリスト
/// </summary>
public interface IOtherListView {
    /// <summary>
    /// アイテム使用
    /// </summary>
    /// <param name="itemBoxData">アイテムデータ</param>
    void ExecUseItem(ItemBoxData itemBoxData);
    /// <summary>
    /// アイテム一覧リロード
    /// </summary>
    void Reload();
}
