/// <summary>
/// Viewer state whose back button sets BackGroundFrame's next state to a new
/// LLState_BootFrame(true).
/// </summary>
public class LLState_VSequenceViewer : LLState_Base<VSequenceViewer>{
	public override void OnBackButton(){
		BackGroundFrame.next_state = new LLState_BootFrame (true);
	}



}
