using UnityEngine;
using System;

/// <summary>
/// ver3.5.0 - ニックネーム設定
/// </summary>
internal class APEvent_Lobby_OtherName : APEvent_Lobby_ChildBase
{
    /// <summary>
    /// ver3.7.0 - バックアドレス変更
    /// </summary>
	protected override Type backState()
    {
        // Back returns to the Other menu state.
        return typeof(LLState_Lobby_Other);
    }
}
