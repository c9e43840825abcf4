/// <summary>
/// アップグレードアイテムデータリスト
/// </summary>
public interface IOtherUpGradeListView {
    /// <summary>
    /// アップグレードアイテム使用
    /// </summary>
    /// <param name="itemBoxData">アイテムデータ</param>
    void ExecUseItem(EvolutionMaterialUserData itemBoxData);
}
