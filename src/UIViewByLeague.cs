/*
 * Shows the league result panel after a quest. Show stores the old and new rank numbers and starts
 * a step machine that UpdateUI advances: it waits for the LeagueRankInfo data to load, then picks
 * promotion, relegation or compensation and fills the matching panel. Initilaze looks up the three
 * LeagueBackGround wrappers, the title objects and the Animator, so it has to run before UpdateUI
 * reaches the Initialize step. Kind, set during that step, routes SetMessge, SetLeaguePoint and
 * ShowWindow to one panel or one animator trigger.
 */
using UnityEngine;

/// <summary>
/// クエスト結果のリーグ昇格・降格・補填に関する情報を表示するUIクラス
/// </summary>
public class UIViewByLeague : UIViewBase
{
	/// <summary>
	/// 各リーグに影響の関するUI情報
	/// </summary>
	class LeagueBackGround
	{
		/// <summary>
		/// 表示UIの親オブジェクト
		/// </summary>
		GameObject _RootObject;

		/// <summary>
		/// リーグポイント表示用ラベル
		/// </summary>
		UILabel _LeaguePoint;

		/// <summary>
		/// 変化内容表示用ラベル
		/// </summary>
		UILabel _Message;

		/// <summary>
		/// リーグポイントUI情報初期化
		/// </summary>
		/// <param name="go">表示UIの親オブジェクト</param>
		/// <param name="showLP">リーグポイントを表示するか</param>
		public LeagueBackGround(GameObject go, bool showLP = false)
		{
			_RootObject = go;

			// The message always comes from the child named Label. The point label is looked up
			// only when showLP is true, so only wrappers built that way have a label for
			// SetLeaguePoint to write.
			_Message = go.GetComponentFromTarget<UILabel>("Label");

			if ( showLP )
			{
				_LeaguePoint = go.FindComponent<UILabel>("lp_base/Label");
			}
		}

		/// <summary>
		/// リーグポイント数値の設定
		/// </summary>
		/// <param name="point">設定数値</param>
		public void SetLeaguePoint(int point)
		{
			_LeaguePoint.text = point.ToString();
		}

		/// <summary>
		/// 変化内容メッセージの設定
		/// </summary>
		/// <param name="message">変化メッセージ</param>
		public void SetMessage(string message)
		{
			_Message.text = message;
		}
	}

	/// <summary>
	/// リーグの変化の種類
	/// </summary>
	public enum LeagueKind
	{
		/// <summary>昇格</summary>
		Promotion,
		/// <summary>降格</summary>
		Relegation,
		/// <summary>補填</summary>
		Compensation,
	}

	/// <summary>
	/// リーグ情報初期化処理のステップ
	/// </summary>
	public enum ProcessStep
	{
		/// <summary>
		/// UpdateUI does nothing in None, Show or CloseWait; only Show(int, int) moves the machine
		/// out of None.
		/// </summary>
		None,
		WaitResourceLoad,
		Initialize,
		Show,
		CloseWait
	}

	/// <summary>昇格表示</summary>
	[SerializeField]
	LeagueBackGround _LeaguePromotion = null;

	/// <summary>降格表示</summary>
	[SerializeField]
	LeagueBackGround _LeagueRelegation = null;

	/// <summary>補填表示</summary>
	[SerializeField]
	LeagueBackGround _LeagueCompensation = null;

	[SerializeField]
	GameObject _PromotionTitle = null;

	[SerializeField]
	GameObject _RelegationTitle = null;

	[SerializeField]
	LeagueKind _Kind;

	[SerializeField]
	ProcessStep _Step = ProcessStep.None;

	[SerializeField]
	int oldLeagueRank;

	[SerializeField]
	int newLeagueRank;

	public LeagueKind Kind
	{
		get
		{
			return _Kind;
		}
		set
		{
			_Kind = value;
		}
	}

	LeagueRankInfo _NewLeagueRankInfo;

	public LeagueRankInfo NewLeagueRankInfo
	{
		get
		{
			return _NewLeagueRankInfo;
		}
	}

	LeagueRankInfo _OldLeagueRankInfo;

	public LeagueRankInfo OldLeagueRankInfo
	{
		get
		{
			return _OldLeagueRankInfo;
		}
	}

	bool _IsClose;

	public bool IsClose
	{
		get
		{
			return _IsClose;
		}
	}

	Animator _BackGroundAnime;

	#region UIViewBase

	public override void Initilaze()
	{
		// The up and down panels show league points. The present panel, used for compensation, is
		// built without a point label.
		_LeaguePromotion    = new LeagueBackGround(gameObject.FindGameObject("window/up"),      true);
		_LeagueRelegation   = new LeagueBackGround(gameObject.FindGameObject("window/down"),    true);
		_LeagueCompensation = new LeagueBackGround(gameObject.FindGameObject("window/present"), false);

		_PromotionTitle = gameObject.FindGameObject("title/up");
		_RelegationTitle = gameObject.FindGameObject("title/down");

		_BackGroundAnime = gameObject.GetComponent<Animator>();

		// Hands this view to ResultController, which can then drive Show and ShowWindow from
		// outside.
		SingletonByMonoBehaviour<ResultController>.Instance.SetResultLearue(this);
	}

	public override void UpdateUI()
	{
		switch ( _Step )
		{
		case ProcessStep.None:
			break;

		case ProcessStep.WaitResourceLoad:
			// Returning here keeps the step unchanged, so the load check repeats on every UpdateUI
			// call until isLoaded reports true.
			if ( !ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().isLoaded() )
			{
				return;
			}

			_Step = ProcessStep.Initialize;
			break;

		case ProcessStep.Initialize:
			// Both ranks at -1, the defaults of Show, mean compensation. No rank lookup is made
			// and no league point is written.
			if ( oldLeagueRank == -1 && newLeagueRank == -1 )
			{
				Kind = LeagueKind.Compensation;
				string message = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "LeagueRank.Compensation", null);
				SetMessge(message.Replacement(_NewLeagueRankInfo.name));
				if ( _BackGroundAnime != null )
				{
					_BackGroundAnime.SetTrigger("UP_PRESENT");
				}
			}
			else
			{
				_OldLeagueRankInfo = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(oldLeagueRank.ToString());
				_NewLeagueRankInfo = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(newLeagueRank.ToString());

				// The direction comes from needLeaguePoint, not from the rank numbers: old 500 and
				// new 300 is a relegation, old 300 and new 500 a promotion. Equal values match
				// neither branch, so Kind keeps its previous value and no message or trigger is
				// set.
				if ( _OldLeagueRankInfo.needLeaguePoint > _NewLeagueRankInfo.needLeaguePoint )
				{
					Kind = LeagueKind.Relegation;
					string message = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "LeagueRank.Relegation", null);
					SetMessge(message.Replacement(_NewLeagueRankInfo.name));
					if ( _BackGroundAnime != null )
					{
						_BackGroundAnime.SetTrigger("DOWN_BG");
					}
				}
				else if ( _OldLeagueRankInfo.needLeaguePoint < _NewLeagueRankInfo.needLeaguePoint )
				{
					Kind = LeagueKind.Promotion;
					string message = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "LeagueRank.Promotion", null);
					SetMessge(message.Replacement(_NewLeagueRankInfo.name));
					if ( _BackGroundAnime != null )
					{
						_BackGroundAnime.SetTrigger("UP_BG");
					}
				}

				// The shown total is the profile's league point plus this battle's point diff and
				// score bonus, e.g. 1200 + 30 + 5 = 1235. It goes to whichever panel Kind now
				// selects.
				SetLeaguePoint(ParameterUserProfile.OwnerProfile.leaguePoint
				               + SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.leaguePointDiff
				               + SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.scoreBonusLP);
			}

			// Initialize runs once and then moves to Show, so the panel is filled once per Show
			// call.
			_Step = ProcessStep.Show;
			break;

		case ProcessStep.Show:
			break;

		case ProcessStep.CloseWait:
			break;
		}
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	/// <param name="oldRank">リーグ表示前ランク</param>
	/// <param name="newRank">リーグ表示後ランク</param>
	public void Show(int oldRank = -1, int newRank = -1)
	{
		// Each call reactivates the object, replaces the stored ranks and restarts the machine at
		// WaitResourceLoad.
		gameObject.SetActive(true);

		oldLeagueRank = oldRank;
		newLeagueRank = newRank;

		_IsClose = true;
		_Step = ProcessStep.WaitResourceLoad;

		// When no loader instance exists yet, asks this object for a LoadJsons_LeagueRankInfo
		// component. WaitResourceLoad then polls until the data reports loaded.
		if ( ILoadJsonUserDefault<LeagueRankInfo>.GetInstance() == null )
		{
			gameObject.GetComponentSafe<LoadJsons_LeagueRankInfo>();
		}
	}

	/// <summary>
	/// Fires the window trigger that matches Kind. Compensation has no window trigger, and nothing
	/// happens when no Animator was found.
	/// </summary>
	public void ShowWindow()
	{
		if ( _BackGroundAnime == null )
		{
			return;
		}

		switch ( Kind )
		{
		case LeagueKind.Promotion:
			_BackGroundAnime.SetTrigger("UP_WINDOW");
			break;

		case LeagueKind.Relegation:
			_BackGroundAnime.SetTrigger("DOWN_WINDOW");
			break;
		}
	}

	#region Methods

	/// <summary>
	/// Writes to the panel chosen by the current Kind, so Kind must be set before the call.
	/// </summary>
	public void SetMessge(string message)
	{
		switch ( Kind )
		{
		case LeagueKind.Promotion:
			_LeaguePromotion.SetMessage(message);
			break;

		case LeagueKind.Relegation:
			_LeagueRelegation.SetMessage(message);
			break;

		case LeagueKind.Compensation:
			_LeagueCompensation.SetMessage(message);
			break;
		}
	}

	/// <summary>
	/// リーグポイントの設定
	/// </summary>
	/// <param name="point">設定数値</param>
	public void SetLeaguePoint(int point)
	{
		// Like SetMessge, this routes by Kind. Only the up and down panels were given a point
		// label in Initilaze.
		switch ( Kind )
		{
		case LeagueKind.Promotion:
			_LeaguePromotion.SetLeaguePoint(point);
			break;

		case LeagueKind.Relegation:
			_LeagueRelegation.SetLeaguePoint(point);
			break;

		case LeagueKind.Compensation:
			_LeagueCompensation.SetLeaguePoint(point);
			break;
		}
	}

	#endregion
	#region MonoBehaviour

	void Awake()
	{
		// Without a BattleUIManager the error is logged and the view is neither registered nor
		// given its UIObject.
		if ( SingletonByMonoBehaviour<BattleUIManager>.HasInstance() == false )
		{
			Debug.LogError("Not Find BattleUIManager");
			return;
		}

		UIObject = gameObject;
		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
	}
	#endregion

	#endregion
}
