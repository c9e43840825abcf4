/// <summary>
/// The buttons of the title's debug menu (TitleDebugMenu, opened by APEvent_BootFrame's
/// Event_Select_TitleDebugMenu): each puts a viewer in place of the title, whose back button
/// brings the title back (LLState_BootFrame).
/// </summary>
internal class APEvent_TitleDebugMenu : AttachPrefabEvent_Base
{
	private void Event_Select_GachaViewer()
	{
		BackGroundFrame.next_state = new LLState_GachaViewer();
	}

	private void Event_Select_BattleViewer()
	{
		BackGroundFrame.next_state = new LLState_BattleViewerSelect();
	}

	private void Event_Select_AssetBundleViewer()
	{
		BackGroundFrame.next_state = new LLState_AssetBundleViewer();
	}

	private void Event_Select_SequenceViewer()
	{
		BackGroundFrame.next_state = new LLState_VSequenceViewer();
	}

	private void Event_Select_SoundPlayer()
	{
		BackGroundFrame.next_state = new LLState_SoundPlayer();
	}
}
