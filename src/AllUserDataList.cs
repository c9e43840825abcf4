/// <summary>
/// ユーザーデータ一覧. The row type of the all-user-data reply; its parts fill the user tables
/// (items, skins, sub pilots, ...), so the row itself carries nothing that is read.
/// </summary>
[System.Serializable]
public class AllUserDataList : ISetting
{
}
