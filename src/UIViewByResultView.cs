/*
 * Fills the battle result screen from the ResultController's BattleResult. Initilaze finds the
 * child widgets under "result", blanks the labels, registers this view with the ResultController
 * and then hides it. SetUp runs one Setup_ step per section, and each step returns early when its
 * widget was not found, so Initilaze must run before SetUp. The banner comes from the result code
 * and the time label from remainingTime. Base icons and kill counts are mapped to the player and
 * enemy sides by the player's OwnTeam, and the league point label gets a signed difference. A
 * click on the view asks the ResultController for its next step.
 */
using UnityEngine;

public class UIViewByResultView : UIViewBase
{

	/// <summary>
	/// Result codes as read from BattleResult.result; after INVALID the values run 1 through 8 in
	/// declaration order, and ERROR is pinned at 99.
	/// </summary>
	public enum ResultReason
	{
		INVALID = 0,
		Disconnection,	//敵前逃亡
		Recessive,		//劣勢
		Lose,			//敗北
		Surrender,		//降伏宣言
		Draw,			//引き分け
		Dominant,		//優勢
		Win,			//勝利
		PERFECT,		//完全勝利
		ERROR = 99,		//バグ情報
	}

	Transform _Complete;
	UILabel _Label_Suppression;
	UILabel _Label_Time;
	Transform _Occucount;
	Transform _Issue;
	UILabel _LeaguePoint;

	/// <summary>
	/// Each lookup runs only while its field is still null, so a second call keeps the earlier
	/// references and does not blank those labels again.
	/// </summary>
	public override	void Initilaze()
	{

		// COMPLETE
		if (_Complete == null)
		{
			_Complete = transform.Find("result/complete");
		}

		// 制圧度
		if (_Label_Suppression == null)
		{
			Transform __Label_Suppression = transform.Find("result/suppression/label_suppression");

			if (__Label_Suppression != null)
			{
				_Label_Suppression = __Label_Suppression.GetComponent<UILabel>();
			}

			if (_Label_Suppression != null)
			{
				_Label_Suppression.text = string.Empty;
			}
		}

		// TIME
		if (_Label_Time == null)
		{

			Transform __Label_Time = transform.Find("result/time/label_time");
			
			if (__Label_Time != null)
			{
				_Label_Time = __Label_Time.GetComponent<UILabel>();
			}
			
			if (_Label_Time != null)
			{
				_Label_Time.text = string.Empty;
			}
		}

		// 拠点占領回数

		if (_Occucount == null)
		{
			_Occucount = transform.Find("result/occucount");
		}

		// 撃破数

		if (_Issue == null)
		{
			_Issue = transform.Find("result/issue");
		}

		// LP
		if (_LeaguePoint == null)
		{
			Transform __LeaguePoint = transform.Find("result/point/lp_point/label_point");
			
			if(__LeaguePoint != null)
			{
				_LeaguePoint = __LeaguePoint.GetComponent<UILabel>();
			}
			
			if( _LeaguePoint != null )
			{
				_LeaguePoint.text = string.Empty;
			}
		}

		//コールバック登録
		SingletonByMonoBehaviour<ResultController>.Instance.SetResultView(this);


		// The view starts hidden, and it is already registered with the ResultController by this
		// point.
		SetActive( false );

	}

	/// <summary>
	/// Every step reads the ResultController singleton's BattleResult, so that result has to be in
	/// place before this call.
	/// </summary>
	public void SetUp()
	{
		Setup_Complete();
		Setup_Suppression();
		Setup_Time();
		Setup_Occucount();
		Setup_Issue();
		Setup_Point();
	}


	// COMPLETE 勝敗
	void Setup_Complete()
	{
		if (_Complete == null)
		{
			return;
		}

		// Disconnection, Recessive, Lose, Surrender and ERROR show "lose"; Dominant, Win and
		// PERFECT show "win"; anything else, including INVALID or an unlisted code, falls to
		// "draw". Only the chosen child is switched on, and the others keep whatever state the
		// prefab gave them.
		switch ((ResultReason)SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.result)
		{
			case ResultReason.Disconnection:
			case ResultReason.Recessive:
			case ResultReason.Lose:
			case ResultReason.Surrender:
			case ResultReason.ERROR:
				_Complete.FindChild("lose").gameObject.SetActive( true );
				break;
			case ResultReason.Dominant:

			case ResultReason.Win:

			case ResultReason.PERFECT:
				_Complete.FindChild("win").gameObject.SetActive( true );
				break;
			default:	// 引き分け
				_Complete.FindChild("draw").gameObject.SetActive( true );
				break;
		}

	}

	// 制圧度
	void Setup_Suppression()
	{
		if (_Label_Suppression == null)
		{
			return;
		}
	}

	// TIME
	void Setup_Time()
	{
		if (_Label_Time == null)
		{
			return;
		}

		// remainingTime is taken as seconds; for example 125.7 gives min 2 and sec 5, shown as
		// "02:05".
		float time = SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.remainingTime;
		int min = Mathf.FloorToInt(time / 60F);
		int sec = Mathf.FloorToInt(time % 60F);

		_Label_Time.text = StringExtension.Replacement("{0:00}:{1:00}", min, sec);
	}

	// 拠点占領回数
	void Setup_Occucount()
	{
		if (_Occucount == null)
		{
			return;
		}

		//--- 自軍占有拠点
		var ownTeam = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;
		// Only for an Empire player are the left and right logos set to the red and blue sprites;
		// for any other team the prefab's sprites stay.
		if (ownTeam == ChrDefine.UnitTeam.Empire)
		{
			var logoObj = _Occucount.FindDeepest("l_logo", 20, false);
			if (logoObj != null)
			{
				var sprite = logoObj.GetComponent<UISprite>();
				if (sprite != null)
				{
					sprite.spriteName = "game_occu_red_logo";
				}
			}

			logoObj = _Occucount.FindDeepest("r_logo", 20, false);
			if (logoObj != null)
			{
				var sprite = logoObj.GetComponent<UISprite>();
				if (sprite != null)
				{
					sprite.spriteName = "game_occu_blue_logo";
				}
			}
		}

		// buildMax is the number of base icons each side gets, as returned for UnitTeam.None.
		var buildMax = SystemBase<BuildPointController>.Instance.GetBuildPointCountWithOutGeneral(ChrDefine.UnitTeam.None);
		var playerSprites = new System.Collections.Generic.List<UISprite>();
		var enemySprites = new System.Collections.Generic.List<UISprite>();

		Transform psTra = _Occucount.transform.Find("player/playericon");
		if (psTra != null)
		{
			// The single "icon" child serves as the template and stays as the first entry, and
			// buildMax - 1 copies are added, so with buildMax 5 each list ends with 5 sprites.
			Transform iconTra = psTra.FindChild("icon");

			if (iconTra != null)
			{
				playerSprites.Add(iconTra.GetComponent<UISprite>());
				for (int index = 0; index < buildMax - 1; index++)
				{
					var go = GameObject.Instantiate(iconTra.gameObject) as GameObject;
					go.SetParent(psTra, false);
					playerSprites.Add(go.GetComponent<UISprite>());
				}

				// Lays out the freshly added copies inside the grid.
				psTra.GetComponent<UIGrid>().Reposition();
			}
		}

		Transform esTra = _Occucount.transform.Find("enemy/enemyicon");
		if (esTra != null)
		{
			Transform iconTra = esTra.FindChild("icon");

			if (iconTra != null)
			{
				enemySprites.Add(iconTra.GetComponent<UISprite>());
				for (int index = 0; index < buildMax - 1; index++)
				{
					var go = GameObject.Instantiate(iconTra.gameObject) as GameObject;
					go.SetParent(esTra, false);
					enemySprites.Add(go.GetComponent<UISprite>());
				}

				esTra.GetComponent<UIGrid>().Reposition();
			}
		}

		// remainingBase_1 is read as the Republic side's count and remainingBase_2 as the other
		// side's, so the two swap with the player's team. Icons are marked from the front: with
		// buildMax 5 and 3 bases remaining, the first two icons become "game_occu_icon".
		if(ownTeam == ChrDefine.UnitTeam.Republic)
		{
			//IF青
			var libCount = buildMax - SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.remainingBase_1;
			for (int index = 0; index < libCount; index++)
			{
				playerSprites[index].spriteName = "game_occu_icon";
			}

			libCount = buildMax - SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.remainingBase_2;
			for (int index = 0; index < libCount; index++)
			{
				enemySprites[index].spriteName = "game_occu_icon";
			}
		}
		else{
			//IF赤
			var libCount = buildMax - SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.remainingBase_2;
			for (int index = 0; index < libCount; index++)
			{
				playerSprites[index].spriteName = "game_occu_icon";
			}

			libCount = buildMax - SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.remainingBase_1;
			for (int index = 0; index < libCount; index++)
			{
				enemySprites[index].spriteName = "game_occu_icon";
			}
		}
	}

	// 撃破数
	void Setup_Issue()
	{

		if (_Issue == null)
		{
			return;
		}

		// In both arrays, index 0 holds the enemy side and index 1 the player side; the ten small
		// icon slots are found by child names "01" to "10".
		Transform[] transformArray = new Transform[ 2];
		UILabel[] labelArray = new UILabel[ 2];

		Transform[] enemyIconArray = new Transform[ 10];
		Transform[] playerIconArray = new Transform[ 10];

		{
			Transform enemy = _Issue.FindChild("enemy");

			if (enemy != null)
			{
				transformArray[0] = enemy.FindChild("deco_big_icon");

				Transform label = enemy.FindChild("Label_num");

				if (label != null)
				{
					labelArray[0] = label.GetComponent<UILabel>();
				}

				Transform iconRoot = enemy.FindChild("deco_icon");

				if (iconRoot != null)
				{
					Transform icon = null;

					for (int i = 0, max = enemyIconArray.Length; i < max; ++i)
					{
						icon = iconRoot.FindChild(string.Format("{0:00}", (i + 1)));

						enemyIconArray[i] = icon;
					}
				}
			}
		}

		{
			Transform player = _Issue.FindChild("player");

			if (player != null)
			{
				transformArray[1] = player.FindChild("deco_big_icon");

				Transform label = player.FindChild("Label_num");

				if (label != null)
				{
					labelArray[1] = label.GetComponent<UILabel>();
				}

				Transform iconRoot = player.FindChild("deco_icon");

				if (iconRoot != null)
				{
					Transform icon = null;

					for (int i = 0, max = playerIconArray.Length; i < max; ++i)
					{
						icon = iconRoot.FindChild(string.Format("{0:00}", (i + 1)));
						
						playerIconArray[i] = icon;
					}
				}
			}
		}


		ChrDefine.UnitTeam own = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;

		int num = 0;

		for (int i = 0, max = 2; i < max; ++i)
		{
			if (i == 0)
			{
				// score_1 is read as the Republic side's count. A Republic player therefore gets
				// score_2 at index 0 (enemy) and score_1 at index 1 (player), and any other team
				// gets the reverse.
				num = (own == ChrDefine.UnitTeam.Republic) ? SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.score_2 : SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.score_1;
			}
			else
			{
				num = (own == ChrDefine.UnitTeam.Republic) ? SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.score_1 : SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.score_2;
			}

			transformArray[i].gameObject.SetActive(true);
			labelArray[i].gameObject.SetActive(true);

			labelArray[i].text = num.ToString();


			// All ten small icons on each side are hidden, leaving only the big icon and the
			// number label showing.
			for (int j = 0; j < 10; ++j)
			{
				if (i == 1)
				{
					playerIconArray[j].gameObject.SetActive(false);
				}
				else
				{
					enemyIconArray[j].gameObject.SetActive(false);
				}
			}
		}

	}

	// LP
	void Setup_Point()
	{
		if( _LeaguePoint != null )
		{
			// LP
			int lp = SingletonByMonoBehaviour<ResultController>.Instance.BattleResult.leaguePointDiff;
			
			// Values of zero or more get a leading plus, so 12 becomes "+12" and 0 becomes "+0"; a
			// negative value keeps its own minus, as in "-5".
			_LeaguePoint.text = string.Format("{0}{1}", lp >= 0 ? "+" : string.Empty, lp );
		}
	}

	//コールバック登録したい場合は継承して使用して　MonoBehaviourを継承したくない場合
	void Awake()
	{
		// Without a BattleUIManager, UIObject is not set here and the view is never registered.
		if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
		{
			return;
		}

		UIObject = gameObject;

		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
	}

	void OnClick()
	{
		// Any click advances the ResultController without checking any state here.
		SingletonByMonoBehaviour<ResultController>.Instance.NextStep();
	}
}
