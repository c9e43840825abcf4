using UnityEngine;

/// <summary>
/// The battle screen (HUD and menus) loaded over Quest. The flags say which input the player
/// has and whether the battle runs; the player guide and the pause switch them.
/// </summary>
public class QuestMainMenu : LocationDefault<QuestMainMenu>
{
	/// <summary>
	/// True once the battle screen has finished loading.
	/// </summary>
	public static bool FinishStartQuest
	{
		get { return getInstance() != null && getInstance().isEnd_Loaded; }
	}

	public bool fieldInput;
	public bool menuInput;
	public bool isNotChange;
	public bool isBattle;
	public bool isEvent;
	public bool isBackToHome;
	public bool m_character_runing;

	/// <summary>
	/// Time scale of the battle, restored when a camera setting rolls its own back.
	/// </summary>
	public float timeScale = 1f;

	public BattleCameraModeTypes current_camera_type;
}
