/*
 * Banner rows whose State text is turned lazily into a BannerDetailInfo. Init reads State in one
 * of two ways: as a JSON object when, after trimming, it starts with "{", or otherwise as
 * "stateName,number" text. Every accessor calls Init first, and the serialized Initialized flag
 * makes the parse run at most once per instance. Accessors then read from detail, falling back to
 * null, 0, "0" or empty strings when detail is null. GetEventType only releases GroupType while
 * Order is the open stage.
 */
using UnityEngine;
using System;


[System.Serializable]
public class BannerList : ISetting
{
	//インデックス
	public string	Category;
	public string	SubCategory;
	public int		GroupType;
	public string	State;
	public string	Bundle;
	public string	Atlas;
	public string	Image;
	public int		Order;
	public string	Index;
	public string	Param;

	[SerializeField]
	protected bool Initialized;
	[SerializeField]
	private BannerDetailInfo detail;

	public void Init()
	{
		// The JSON path needs all three conditions: not yet initialized, no detail already
		// present, and State starting with "{" after trimming; anything else that is not
		// initialized falls through to the comma-separated reading.
		if(!Initialized && detail == null &&
			!string.IsNullOrEmpty(State) && State.Trim().StartsWith("{"))
		{
			//Jsonでデータが来ていた場合
			detail = LitJson.JsonMapper.ToObject<BannerDetailInfo>(State.Trim());
		}
		else if(!Initialized)
		{
			//スクリプト内データで解釈する必要がある場合
			var args = (string.IsNullOrEmpty(State)) ? new string[]{ string.Empty, string.Empty } : State.Split(',');

			// Worked cases: State "EventState,3" gives state "EventState" and dungeontype 3;
			// "EventState" alone gives a null param and dungeontype 0; an empty State gives two
			// empty strings, so state "" and 0. A non-numeric second part makes int.Parse throw.
			var pref = (args.Length <= 0)? null: args[0].Trim().ToString();
			var param = (args.Length <= 1)? null: args[1].Trim();
			var advid = 0;
			// A SubCategory that is not an integer leaves adv at 0.
			int.TryParse(SubCategory, out advid);
			// This path fills only state, dungeontype, adv and webview, so caption stays null
			// (EventCaption returns null) and matchingId stays null (EventId returns "0").
			detail = new BannerDetailInfo(){
				state = pref,
				dungeontype = string.IsNullOrEmpty(param)? 0: int.Parse(param),
				adv = advid,
				webview = string.Format("EventTitle.{0}", Index),
			};
		}
		// Set after either branch, so later changes to State are not re-parsed on this instance.
		Initialized = true;
	}
	public void getStateInfo(ref System.Type type, ref string val)
	{
		Init();
		if(detail != null){
			// Type.GetType returns null when the name does not resolve; both ref arguments are
			// assigned whenever detail exists.
			type = System.Type.GetType(detail.state);
			val = detail.dungeontype.ToString();
		}
	}

	/// <summary>state先の事前チェック用</summary>
	public System.Type StateType
	{
		get
		{
			Init();
			if(detail != null){
				return System.Type.GetType(detail.state);
			}
			return null;
		}
	}

	/// <summary>イベント種別番号</summary>
	public int EventTypeInt
	{
		get{
			Init();
			if(detail != null){
				return detail.dungeontype;
			}
			return 0;
		}
	}

	/// <summary>アドボックスID</summary>
	public string Advid
	{
		get
		{
			Init();
			if(detail != null){
				return detail.adv.ToString();
			}
			return string.Empty;
		}
	}

	/// <summary>イベント名</summary>
	public string EventCaption
	{
		get
		{
			Init();
			if(detail != null){
				return detail.caption;
			}
			return string.Empty;
		}
	}

	/// <summary>EventTitleのWebviewのURL(絶対指定)</summary>
	public string EventWebview
	{
		get
		{
			Init();
			// The comma-split path always sets webview, e.g. Index "12" gives "EventTitle.12"; a
			// JSON State without webview yields an empty string here.
			if(detail != null && !string.IsNullOrEmpty(detail.webview)){
				return detail.webview;
			}
			return string.Empty;
		}
	}

	/// <summary>EventCoverからのイベント誘導で使われる、encount_idを含んだリンクキー</summary>
	public string EventId
	{
		get{
			Init();
			if(detail != null && !detail.matchingId.IsNullOrEmpty())
			{
				return detail.matchingId;
			}
			return "0";
		}
	}

	/// <summary>封印旅行誘導のID</summary>
	public int EnclosureId
	{
		get{
			Init();
			if(detail != null)
			{
				return detail.enclosureId;
			}
			return 0;
		}
	}

	/// <summary>ミッション誘導のID</summary>
	public int Missiontype
	{
		get{
			Init();
			if(detail != null)
			{
				return detail.missiontype;
			}
			return 0;
		}
	}

	public override string ToString()
	{
		return "BannerList : "
		+ ((string.IsNullOrEmpty(index))		? "empty" : index.ToString())	+ "."
		+ ((string.IsNullOrEmpty(Index))		? "empty" : Index.ToString())	+ "."
		+ ((string.IsNullOrEmpty(Category))		? "empty" : Category.ToString())	+ "."
		+ ((string.IsNullOrEmpty(SubCategory))	? "empty" : SubCategory.ToString())	+ "."
		+ ((string.IsNullOrEmpty(State))		? "empty" : State.ToString())	+ "."
		+ ((string.IsNullOrEmpty(Bundle))		? "empty" : Bundle.ToString())	+ "."
		+ ((string.IsNullOrEmpty(Atlas))		? "empty" : Atlas.ToString())	+ "."
		+ ((string.IsNullOrEmpty(Image))		? "empty" : Image.ToString())	+ "."
		+ GroupType.ToString()	+ "."
		+ Order.ToString()	+ "."
		;
	}

	public enum EventBattleGroupType
	{
		/// <summary>通常バトル</summary>
		none = 0,
	};

	/// <summary>イベント順序</summary>
	public enum EventOrderType
	{
		none = 0,
		entry			= 1,
		open			= 2,
		aggregate		= 3,
		distribution	= 4,
	};

	/// <summary>バナー参照用インデックスレスポンス</summary>
	public enum CategoryEnum {
		Home = 0,
		Event = 1,
		EventTitle = 2,
		PaymentEx = 3,
		BootFrame = 4,
		FooterEvent = 5,
		EventCover = 6,
		EventCover2 = 7,
		GachaWVB = 8, //ガチャwebviewボタン
	}

	/// <summary>
	/// With check_period false the raw GroupType is cast; otherwise it is returned only when Order
	/// equals open (2), so Order 1 (entry) yields none. Casting an int with no named member, such
	/// as 5, still carries that numeric value.
	/// </summary>
	public BannerList.EventBattleGroupType GetEventType(bool check_period = true)
	{
		if(!check_period)
		{
			return (EventBattleGroupType)this.GroupType;
		}

		if(this.Order == (int)EventOrderType.open)
		{
			return (EventBattleGroupType)this.GroupType;
		}
		return EventBattleGroupType.none;
	}

}

/// <summary>
/// Field bag filled either by JsonMapper from a JSON State or by the comma-split path in Init.
/// </summary>
[System.Serializable]
public class BannerDetailInfo
{
	/// <summary>イベントで飛ぶ画面ステート名</summary>
	public string state;

	/// <summary>イベント種別番号</summary>
	public int dungeontype;

	/// <summary>クリック時のWebviewURL</summary>
	public string webview;

	/// <summary>EventCoverから呼ばれた時表示するTextの内容</summary>
	public string caption;

	/// <summary>EventCoverから呼ばれた時の迷宮選択に使われる引継ぎID</summary>
	public string matchingId;

	/// <summary>アドボックスID</summary>
	public int adv;

	/// <summary>ミッション誘導のID</summary>
	public int missiontype;

	/// <summary>封印旅行誘導のID</summary>
	public int enclosureId;
}
