using UnityEngine;
using System;

/// <summary>
/// ver3.3.0 - 残機所持数設定不具合対応
/// </summary>
class APEvent_Lobby_OtherItem : APEvent_Lobby_ChildBase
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
