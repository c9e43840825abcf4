using System;

/// <summary>
/// The Twitter linkage saved for the account; removed with the account's other saves when a
/// takeover is done.
/// </summary>
[Serializable]
public class Savedata_OtherTwitter : ISavedata
{
}
