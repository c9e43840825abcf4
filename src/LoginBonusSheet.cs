using System;

/// <summary>
/// One login bonus sheet as the server sends it: the stamps with their prizes, the stamp received
/// today and the next one. endDate is set only for a sheet with a term (event sheets).
/// </summary>
[Serializable]
public class LoginBonusSheet : ISetting
{
	public string bonusName { get; set; }
	public StampData[] bonus_prize_list { get; set; }
	public int now_stamp_number { get; set; }
	public int next_stamp_number { get; set; }
	public MyDateTime endDate { get; set; }
}
