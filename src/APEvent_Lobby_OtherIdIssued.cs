using System;
using UnityEngine;

/// <summary>
/// Issued takeover ID screen. The static setters give the label texts of the issued ID, which the
/// result screen shows as well.
/// </summary>
internal class APEvent_Lobby_OtherIdIssued : APEvent_Lobby_ChildBase
{
	protected override Type backState()
	{
		return typeof(LLState_Lobby_Other);
	}

	/// <summary>
	/// Expiry of the issued ID in JST, in the form the copied text uses (e.g. "3月5日09:30").
	/// </summary>
	public static string SetLimitDate()
	{
		return APEvent_Lobby_Other.id_issue.expiration.GetJstTime().ToString("M月d日HH:mm");
	}

	public static string SetUid()
	{
		return APEvent_Lobby_Other.id_issue.uid;
	}

	public static string SetPassword()
	{
		return APEvent_Lobby_Other.id_issue.code;
	}
}
