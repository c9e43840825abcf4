/*
 * Shows and hides the battle HUD by setting the alpha of every UI panel under the main menu's UI
 * layer and toggling the HUD camera and the minimap icon view. Start waits for the battle panel to
 * appear in the scene and then hides everything, so the HUD stays hidden until OnBattlePanel is
 * called.
 */
using UnityEngine;
using System.Collections;

public class BattleObjectController : SystemBase<BattleObjectController> {

	private UIPanel m_battle_panel;

	// Use this for initialization
	void Start () {

		StartCoroutine(postStart());

	}

	/// <summary>
	/// Polls once per frame until the panel named by PrefabPath.battle_panel is found, since
	/// EnableCamera looks for its camera.
	/// </summary>
	IEnumerator postStart()
	{
		while(m_battle_panel == null)
		{
			GameObject hud = GameObject.Find(PrefabPath.battle_panel);
			if( hud != null ) {
				m_battle_panel = hud.GetComponent<UIPanel>();
			} else {
				yield return true;
			}
		}

		this.OffBattlePanel();
	}

	public void OnBattlePanel() {
		this.SetPanelEnable(true);
		this.EnableCamera(true);
		var miniMap = BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>();
		if (miniMap == null) {
			return;
		}
		miniMap.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The minimap stays hidden unless _minimap is true; without a battle UI manager only the
	/// panels and camera change.
	/// </summary>
	public void OffBattlePanel(bool _minimap=false) {
		this.SetPanelEnable(false);
		this.EnableCamera(false);
		if (!BattleUIManager.HasInstance()) {
			return;
		}
		var miniMap = BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>();
		if (miniMap == null) {
			return;
		}
		miniMap.gameObject.SetActive(_minimap);
	}

	/// <summary>
	/// Enables the camera.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void EnableCamera(bool flag) {
		UICamera camera = null;
		camera = m_battle_panel.GetComponentFromTarget<UICamera>("Camera", false, true);
		if (camera == null) {
			return;
		}

		// プレイヤーチームによって視点を変更
		PlayerCore player = ObjectPlayer.Instance.PlayableChar;
		if( player != null ) {
			// For a Republic player the camera is set to look straight down and turned half a
			// turn; other teams keep its current rotation.
			if( player.OwnTeam == ChrDefine.UnitTeam.Republic ) {
				camera.transform.eulerAngles = new Vector3(90f, 180f, 0f);
			}
		}

		camera.gameObject.SetActive(flag);
	}
	/// <summary>
	/// Sets the panel enable.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	private void SetPanelEnable(bool flag) {
		foreach(GameObject panelObj in this.PanelList) {
			foreach(var view in panelObj.GetComponentsInChildren<UIPanel>(true)) {
				// Panels are hidden by alpha rather than deactivated, and panels on inactive
				// objects are included.
				view.alpha = flag ? 1.0f : 0.0f;
			}
		}
	}

	/// <summary>
	/// Gets the panel list.
	/// </summary>
	/// <value>The panel list.</value>
	private GameObject [] PanelList {
		// Builds a new one-element array on each read.
		get {
			return new GameObject[] {
				LocationEntityBase<QuestMainMenu>.getInstance().transform.FindChild("UILayer").gameObject,
			};
		}
	}
}
