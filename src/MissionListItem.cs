/*
 * Drives one row of a mission list: awakeControll finds the row's labels, limit sprite and two
 * buttons and wires their clicks, SetMissionDetail fills the labels and picks which button shows,
 * and the click handlers open a detail dialog or ask the scene's MissionList to grant the reward.
 * Both handlers read the fields SetMissionDetail stores, so a click before it runs does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionListItem : UIControllBase
{
    //------------------------------------
    //内部プロパティ
    public GameObject btn_release;						//ミッション報酬受け取りボタン
	public GameObject btn_detail;						//ミッション内容ボタン
	public UILabel Label_mission_name;					//項目名表示
	public UILabel Label_remuneration;					//報酬
	public UILabel Label_situation;						//状態
	public UISprite	sprite_limit;						//リミット表示
	public UILabel Label_limit;							//リミット

	//----
	private static Action dcn; 
	[SerializeField] public MissionDetail _missionDetail;
	[SerializeField] public MissionDetailData _missionDetailData;
	public PanelVertexLimitet  panelVertex;



    /// <summary>ミッション詳細ボタン</summary>
	void OnDetailButton()
    {
		if (this._missionDetail != null)
        {
            // The message is split on commas: part 0 is the dialog title and part 1 the close
            // button text, so it needs at least two parts.
            string[] msg =  Messages.get(this.transform,"MissionList.MissionDetail").Split(',');
            Dictionary<DialogController.selector, DialogController.Customize> _selectors = new Dictionary<DialogController.selector, DialogController.Customize>() 
            {
                { DialogController.selector.right, new DialogController.Customize () {
                        text = msg[1],
                        action = () => DialogController.setActive (false) }}
            };

            DialogController.setActive (new string[2] {
                 msg[0],
                string.Format(this._missionDetail.detail,
                    this._missionDetailData == null ? string.Empty : this._missionDetailData.close_date_string) },
                _selectors, DialogRequestManager.Request.RequestType.message);
        }
	}
		

	void OnReleaseButton()
	{
		// The list is looked up at click time rather than held as a field.
		MissionList list = GameObject.FindObjectOfType<MissionList> ();
        if (this._missionDetailData != null)
        {
            list.ReceiptReward(this._missionDetailData, this._missionDetail.reward);
		}
	}

    /// <summary>ミッションリスト要素にデータをセット</summary>
    public void SetMissionDetail( MissionDetail detail, MissionDetailData data = null )
    {
		_missionDetail = detail;
		_missionDetailData = data;

		if (_missionDetail != null)
		{
            this.Label_mission_name.text = this._missionDetail.content;
            this.Label_remuneration.text = this._missionDetail.reward;

            // The limit sprite shows only when the definition has an end date.
            bool is_limit = !String.IsNullOrEmpty(this._missionDetail.end_date);
            if ((bool)this.sprite_limit) {
				sprite_limit.gameObject.SetActive(is_limit);
			}
			if (this.Label_limit) {
				Label_limit.text = this._missionDetail.end_date_string;
			}
		}

		// A progress record's own end date overrides the definition's and forces the limit sprite
		// on.
		if (_missionDetailData != null) {
			if (this.Label_limit && !string.IsNullOrEmpty( _missionDetailData.end_date_string)) {
				if ((bool)sprite_limit) 
				{
					sprite_limit.gameObject.SetActive (true);
				}
				if (Label_limit) {
					Label_limit.text = _missionDetailData.end_date_string;
				}
			}

			// Shows progress as cleared over needed, e.g. clearCount 2 and needClearCount 5 give
			// "2/5".
			Label_situation.text = string.Format("{0}/{1}",
                    _missionDetailData.clearCount,
                    _missionDetailData.needClearCount);

			// NotClear shows only the detail button, Cleared only the receive button, Received
			// neither; any other status leaves both as they were.
			switch (_missionDetailData.status) 
			{
                case MissionDetailData.MissionStatus.NotClear:
                    NGUITools.SetActive(btn_release.gameObject, false);
                    NGUITools.SetActive(btn_detail.gameObject, true);
                    break;
                case MissionDetailData.MissionStatus.Cleared:
                    NGUITools.SetActive(btn_release.gameObject, true);
                    NGUITools.SetActive(btn_detail.gameObject, false);
                    break;
                case MissionDetailData.MissionStatus.Received:
                    NGUITools.SetActive(btn_release.gameObject, false);
                    NGUITools.SetActive(btn_detail.gameObject, false);
                    break;
				default:
				break;
			}
			
		} else {
			// With no progress record the row is treated as not cleared.
			NGUITools.SetActive (btn_release.gameObject, false);
			NGUITools.SetActive (btn_detail.gameObject, true);
		}
	}

    protected override void awakeControll()
    {
		// If no btn_release child is found, this stays the row's own object, so SetMissionDetail's
		// show and hide calls then act on the whole row.
		btn_release = gameObject;
		UIButton t_btn_release = getWidgetContainer<UIButton>("btn_release");
		if (t_btn_release) {
			btn_release = t_btn_release.gameObject;
			AddEventTrigger(btn_release, this, "OnReleaseButton", "onClick");
		}

		t_btn_release = getWidgetContainer<UIButton>("btn_detail");
		if (t_btn_release) {
			btn_detail = t_btn_release.gameObject;
			AddEventTrigger(btn_detail, this, "OnDetailButton", "onClick");
		}

		// Clicking anywhere on the row also opens the detail dialog.
		AddEventTrigger(this.gameObject, this, "OnDetailButton", "onClick");


		Label_mission_name = getWidget<UILabel>("mission_name");
        Label_remuneration = getWidget<UILabel>("remuneration");
        Label_situation = getWidget<UILabel>("situation");
        sprite_limit = getWidget<UISprite>("limit");
		// The limit text is found by path under the limit sprite's object.
		Label_limit = this.transform.Find ("limit/Label").GetComponent<UILabel>();
	}
}
