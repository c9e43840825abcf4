/// <summary>
/// ミッションデータリスト
/// </summary>
public interface IMissionListView {
    /// <summary>
    /// ミッション受け取り
    /// </summary>
    /// <param name="missionItemData">ミッションデータ</param>
    void ExecGetItem(MissionItemList missionItemData);
}
