/*
 * Shows the player's owned titles as a grid of cloned entries, with one sprite previewing the
 * current title and another previewing the selected one. The grid, the template entry and both
 * preview sprites arrive through the Attach_ message handlers. updateControll polls IsLoadEnd
 * until all four are set, then reads the owned title list once and builds the grid, ending in
 * STATE_WAIT_USER. OnEnable resets the state and seeds both IDs from the owner profile, so each
 * enable repeats the load. TouchItem changes only the selected preview, and ChangeTitle sets both
 * IDs and redraws; an empty list hides the previews and opens a dialog that leaves this screen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class OtherDegreeTop : UIControllBase
{
	enum STATE_enum
	{
		STATE_LOAD_ASSAT, //アセットが必要ならロード
		STATE_SET_OBJECT, //オブジェクトをセット
		STATE_WAIT_USER,
		STATE_END,
	};

	/// <summary>
	/// Starts in the load state, and OnEnable puts it back here, so every enable rebuilds the grid
	/// once the references are present.
	/// </summary>
	STATE_enum m_state = STATE_enum.STATE_LOAD_ASSAT;

	GameObject m_OrginalObj;
	UIGrid m_GridObj;

	UISprite m_NowDegreed;
	UISprite m_SelectDegreed;

	private static OtherDegreeTop instance;
	/// <summary>
	/// Set by startControll and, only when still null, by OnEnable; cleared again in
	/// destroyControll.
	/// </summary>
	public static OtherDegreeTop Instance { get { return instance; } private set {instance = value; }}



	protected override void startControll(){
		Instance = this;
	}

	protected override void updateControll()
	{
		switch(m_state)
		{
		case STATE_enum.STATE_LOAD_ASSAT:
			// The four Attach_ handlers can run in any order; this branch waits until all of them
			// have run.
			if(IsLoadEnd)
			{
				LoadJsonData();
				// OnCombineCampaign runs inside LoadJsonData and moves the state on to
				// STATE_WAIT_USER, except for an empty list, where it stays here and does nothing
				// more.
				m_state = STATE_enum.STATE_SET_OBJECT;
			}
			break;
		case STATE_enum.STATE_SET_OBJECT:
			break;
		case STATE_enum.STATE_WAIT_USER:
			break;
		}
	}

	protected override void destroyControll()
	{
		Instance = null;
	}

	public bool IsLoadEnd
	{
		get{
			return m_OrginalObj != null && 
				m_GridObj != null && 
				m_NowDegreed != null && 
				m_SelectDegreed != null;
		}
	}

	public int m_Now_ID { get; private set; }
	public int m_Select_ID { get; private set; }

	internal void ChangeTitle (int _Select_ID)
	{
		m_Now_ID = _Select_ID;
		m_Select_ID = _Select_ID;
		TextLabelChange();
	}
		
	void OnEnable()
	{
		m_state = STATE_enum.STATE_LOAD_ASSAT;
		// Unlike startControll, this does not replace an instance that is already set.
		if(instance == null) instance = this;

		var profile = ParameterUserProfile.OwnerProfile;
		// Both IDs start equal to the profile's title, and an ID of zero or less hides its preview
		// in TextLabelChange.
		m_Now_ID = profile.titleId;
		m_Select_ID = profile.titleId;
	}

	void LoadJsonData()
	{
		//タイトル読み込み
		List<userTitleList> titleList = new List<userTitleList>();
		//リストの読み込み
		foreach(var value in useruserTitleListGetter.GetList())
		{
			titleList.Add(value);
		}
		OnCombineCampaign(titleList);
	}

	void OnCombineCampaign(List<userTitleList> value)
	{
		var grid = m_GridObj;
		var orginalObj = m_OrginalObj;

		// Runs before the empty check, so the previews are drawn first; the empty branch then
		// disables both.
		TextLabelChange();
		if(value == null || value.Count == 0)
		{
			orginalObj.SetActive(false);
			m_NowDegreed.enabled = false;
			m_SelectDegreed.enabled = false;
			StartCoroutine(OpenListEmptyWindow());
			return;
		}

		foreach(var each in value)
		{
			MstTitle titleData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(each.mstId.ToString());
			// Owned titles with no master record get no grid entry.
			if(titleData == null)
			{
				continue;
			}

			string key = each.mstId.ToString();
			// Entries are named by mstId (title 12 gives "12", set at the end of this loop), so an
			// entry kept from an earlier enable is found here and is not cloned twice.
			GameObject gridobj = grid.FindDeep(key, true);

			if(gridobj != null)
			{
				continue;
			}

			GameObject obj = GameObject.Instantiate(orginalObj);
			obj.SetParent(grid, false);
			// The clone must be activated because the template itself is switched off below.
			obj.SetActive(true);

			//スプライトの切り替え
			UISprite chara = obj.GetComponentInChildren<UISprite>();
			if(chara != null) 
			{
				chara.atlas = IconResManager.Instance.GetIconAtlas(titleData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
				chara.spriteName = titleData.img;
			}

			UILabel clearNum = obj.GetComponentInChildren<UILabel>();
			if(clearNum != null) 
			{
				clearNum.text = titleData.discription;
			}
			obj.name = key;
		}

		// Hides the template once cloning is done, so only the clones show in the repositioned
		// grid.
		orginalObj.SetActive(false);
		grid.Reposition();
		m_state = STATE_enum.STATE_WAIT_USER;
	}

	/// <summary>
	/// Handles each preview on its own: an ID of zero or less hides it, otherwise it is shown and,
	/// when the master record exists, given that record's atlas and image; a missing record leaves
	/// it visible with its old sprite.
	/// </summary>
	public void TextLabelChange()
	{
		//現在の設定をいれる
		if(m_Now_ID <= 0)
		{
			m_NowDegreed.enabled = false;
		}
		else
		{
			m_NowDegreed.enabled = true;
			MstTitle titleData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(m_Now_ID.ToString());
			if(titleData != null)
			{
				m_NowDegreed.atlas = IconResManager.Instance.GetIconAtlas(titleData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
				m_NowDegreed.spriteName = titleData.img;
			}
		}

		//選択した物を入れる
		if(m_Select_ID <= 0)
		{
			m_SelectDegreed.enabled = false;
		}
		else
		{
			m_SelectDegreed.enabled = true;
			MstTitle titleData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(m_Select_ID.ToString());
			if(titleData != null)
			{
				m_SelectDegreed.atlas = IconResManager.Instance.GetIconAtlas(titleData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
				m_SelectDegreed.spriteName = titleData.img;
			}
		}
	}

	//ウインドウが出現するまでループ
	protected IEnumerator OpenListEmptyWindow()
	{
		//ウインドウの表示が終わるまでループ
		while(ScreenMaskController.getInstance().gameObject.activeSelf)
		{
			// Waits one frame at a time while the screen mask object is active.
			yield return true;
		}
		
		// The message is split on commas; the first two parts go to the dialog and the third is
		// the button text, so it needs at least three parts.
		string[] message = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "MissionList.NoDegree").Split(',');
		
		DialogController.setActive(
			message[0], message[1],
			new Dictionary<DialogController.selector, DialogController.Customize>{
				{
					DialogController.selector.DETERMINATION, 
					new DialogController.Customize{
						text = message[2], 
						action = () => {
							//一旦ステートを進めてしまわないとアニメーションのCALLBACKが誤爆するのでここで処理する。
							BackGroundFrame.RemoveLocation(BackGroundFrame.getInstance().getAdditionStateInstance<LLState_Lobby_OtherDegree>());
							// Leaves the degree location first and closes the dialog before
							// switching back to the Other state.
							DialogController.setActive(false, null);
							
							//フッターの色を切り替える
							if(LobbyFooterController.IsFooterBackAndHomeOnly()) SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
							
							APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Other), true);
						}
					}
				}
			}
			);
	}

	void Attach_NowDegree(VALVORIASendMessageTelegram arg)
	{
		Debug.Log("Attach_NowDegree");
		// Only the first UISprite under the sender is used as the current-title preview.
		m_NowDegreed = arg.gameObject.GetComponentInChildren<UISprite>();
	}

	void Attach_SelectDegree(VALVORIASendMessageTelegram arg)
	{
		Debug.Log("Attach_SelectDegree");
		m_SelectDegreed = arg.gameObject.GetComponentInChildren<UISprite>();
	}

	void Attach_Grid(VALVORIASendMessageTelegram arg)
	{
		Debug.Log("Attach_Grid");
		m_GridObj = arg.gameObject.GetComponentInChildren<UIGrid>();
		// Deactivates every child already under the grid; the template shown by the loader is
		// cloned from m_OrginalObj instead.
		foreach(Transform child in m_GridObj.transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	void Attach_OrginalList(VALVORIASendMessageTelegram arg)
	{
		Debug.Log("Attach_OrginalList");
		// The sender object itself becomes the template that OnCombineCampaign clones.
		m_OrginalObj = arg.gameObject;
	}

	internal void TouchItem(string name)
	{
		// name is a grid entry's name, that is the title's mstId, so it can be both looked up and
		// parsed as an int.
		MstTitle titleData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(name);
		if(titleData == null)
		{
			return;
		}
		m_Select_ID = int.Parse(name);
		m_SelectDegreed.atlas = IconResManager.Instance.GetIconAtlas(titleData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
		m_SelectDegreed.spriteName = titleData.img;
		// Only the selected preview changes; the current preview keeps m_Now_ID until ChangeTitle
		// is called.
		m_SelectDegreed.enabled = true;
	}
}
