/*
 * State for the SoundPlayer location; pressing the OS Back key assigns a new LLState_BootFrame to
 * BackGroundFrame.next_state.
 */
using UnityEngine;


public class LLState_SoundPlayer : LLState_Base<SoundPlayer> {
    public LLState_SoundPlayer()
    {
    }

    /// <summary>
    /// OSのBackキーを押した時
    /// </summary>
    public override void OnBackButton()
    {
        // Frame移動
        BackGroundFrame.next_state = new LLState_BootFrame(true);
    }
}
