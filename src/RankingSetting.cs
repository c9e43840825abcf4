/*
 * Builds a scrolling ranking list in two views, the top ranking and the ranking around the owner,
 * from two server requests loaded one after the other. Awake caches the grid, scroll view, two
 * header texts and four hidden row templates, then starts the load coroutine. OnEnable restarts
 * the coroutine only when no handle is held, and OnDisable stops it and clears the handle. When
 * both lists arrive, the coroutine draws the current view and sets mLoaded. Until then, the Show
 * methods only record the chosen view, which the coroutine later draws. An aggregating status or a
 * null list shows a dialog whose OK returns to the battle event info state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RankingSetting : SingletonByMonoBehaviour<RankingSetting>
{
	private enum ViewType
	{
		Top,
		Near
	}

	private GameObject mGrid;

	private UIScrollView mScrollView;

	/// <summary>
	/// Starts as Top, the enum's default value, so the first draw after loading shows the top
	/// ranking unless ShowRanking_Near was called earlier.
	/// </summary>
	private RankingSetting.ViewType mNowViewType;

	/// <summary>
	/// Row templates from item_01 to item_04: indexes 0 to 2 are used for ranks 1 to 3, and index 3
	/// for every other rank.
	/// </summary>
	private GameObject[] mRankingObjOriginal = new GameObject[4];

	/// <summary>
	/// Header texts are read from the two button labels in Awake and copied into label_title when a
	/// view is drawn.
	/// </summary>
	private string mLabelTop = string.Empty;

	private string mLabelNear = string.Empty;

	private List<RankingUserData> mRankingInfo_Top20;

	private List<RankingUserData> mRankingInfo_Near;

	/// <summary>
	/// Set only after both requests succeed and the first draw is done; it gates redrawing in the
	/// Show methods.
	/// </summary>
	private bool mLoaded;

	private Coroutine mLoadCoroutine;

	protected override void Awake()
	{
		base.Awake();
		GameObject gameObject = base.transform.FindDeepest("scroll_view");
		if (gameObject != null)
		{
			this.mGrid = gameObject.FindDeepest("grid");
		}
		Transform transform = base.transform.Find("left_area/null/grid/btn01/label_item_01");
		if (transform != null)
		{
			UILabel component = transform.GetComponent<UILabel>();
			if (component != null)
			{
				this.mLabelTop = component.text;
			}
		}
		transform = base.transform.Find("left_area/null/grid/btn02/label_item_01");
		if (transform != null)
		{
			UILabel component2 = transform.GetComponent<UILabel>();
			if (component2 != null)
			{
				this.mLabelNear = component2.text;
			}
		}
		this.mScrollView = gameObject.GetComponent<UIScrollView>();
		for (int i = 0; i < 4; i++)
		{
			// i + 1 with the D2 format gives the names item_01 through item_04.
			gameObject = base.transform.FindDeepest(string.Format("item_{0:D2}", i + 1));
			if (gameObject != null)
			{
				transform = gameObject.transform.Find("player");
				if (transform != null && transform.GetActive())
				{
					// Templates and their owner marker are hidden here; only the copies are shown,
					// and the marker is switched on again only on the owner's row.
					transform.SetActive(false);
				}
				gameObject.SetActive(false);
				this.mRankingObjOriginal[i] = gameObject;
			}
		}
		// Awake sets mLoadCoroutine here, so the OnEnable that follows on the same activation sees
		// a handle and starts no second load.
		this.LoadRankingInfo();
	}

	public void ShowRanking_Top20()
	{
		// Because the view starts as Top, calling this before any switch does nothing; the load
		// coroutine draws that first view itself.
		if (this.mNowViewType == RankingSetting.ViewType.Top)
		{
			return;
		}
		this.mNowViewType = RankingSetting.ViewType.Top;
		// Before loading finishes, only the choice is stored; the coroutine draws mNowViewType
		// when it completes.
		if (!this.mLoaded)
		{
			return;
		}
		this.CreateRankingObject(this.mNowViewType);
	}

	public void ShowRanking_Near()
	{
		if (this.mNowViewType == RankingSetting.ViewType.Near)
		{
			return;
		}
		this.mNowViewType = RankingSetting.ViewType.Near;
		if (!this.mLoaded)
		{
			return;
		}
		this.CreateRankingObject(this.mNowViewType);
	}

	private void CreateRankingObject(RankingSetting.ViewType _view)
	{
		UIGrid component = this.mGrid.GetComponent<UIGrid>();
		// Destroy takes effect only at the end of the frame, so the old rows are also detached
		// from the grid so that the Reposition calls below lay out only the new rows.
		if (component != null && Enumerable.Any<Transform>(component.GetChildList()))
		{
			List<GameObject> oldRows = new List<GameObject>();
			component.ExecuteChildren(delegate(GameObject obj)
			{
				UnityEngine.Object.Destroy(obj);
				oldRows.Add(obj);
			}, false);
			foreach (GameObject oldRow in oldRows)
			{
				oldRow.transform.parent = null;
			}
		}
		List<RankingUserData> list = (_view != RankingSetting.ViewType.Top) ? this.mRankingInfo_Near : this.mRankingInfo_Top20;
		ILoadJsonUserDefault<MstMonster> instance = ILoadJsonUserDefault<MstMonster>.GetInstance();
		ILoadJsonUserDefault<MstTitle> instance2 = ILoadJsonUserDefault<MstTitle>.GetInstance();
		GameObject gameObject = base.transform.FindDeepest("label_title");
		if (gameObject != null)
		{
			UILabel component2 = gameObject.GetComponent<UILabel>();
			if (component2 != null)
			{
				component2.text = ((_view != RankingSetting.ViewType.Top) ? this.mLabelNear : this.mLabelTop);
			}
		}
		// The title is already set before this point, and the dialog's OK both closes the dialog
		// and leaves for the battle event info state.
		if (list == null)
		{
			Action action = delegate
			{
				DialogController.setActive(false, null);
				APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_BattleEventInfo), true);
			};
			this.Show_AggregatingDialog(action);
			return;
		}
		// num is the template index for the current row; num2 is the list index of the owner's row
		// and stays -1 if the owner is absent.
		int num = 0;
		int num2 = -1;
		for (int i = 0; i < list.Count; i++)
		{
			RankingUserData rankingUserData = list[i];
			num = rankingUserData.rank;
			// Example: rank 2 becomes template 1, and rank 7 becomes template 3.
			if (num <= 3)
			{
				num--;
			}
			else
			{
				num = 3;
			}
			GameObject gameObject2 = this.mRankingObjOriginal[num].Create(this.mGrid);
			GameObject gameObject3 = gameObject2.FindDeepest("icon_Telmerio", 5, false);
			if (gameObject3 != null)
			{
				UISprite component3 = gameObject3.GetComponent<UISprite>();
				if (component3 != null)
				{
					MstMonster mstMonster = instance.Get(rankingUserData.inventoryId.ToString());
					if (mstMonster != null)
					{
						// The atlas is chosen from the monster's numeric index. If the master
						// entry is missing, the template's sprite is left unchanged.
						component3.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas(int.Parse(mstMonster.index)), string.Empty);
						component3.spriteName = mstMonster.icon_name;
					}
				}
			}
			GameObject gameObject4 = gameObject2.FindDeepest("Degree");
			if (gameObject4 != null)
			{
				UISprite component4 = gameObject4.GetComponent<UISprite>();
				if (component4 != null)
				{
					MstTitle mstTitle = instance2.Get(rankingUserData.titleId.ToString());
					if (mstTitle != null)
					{
						component4.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(mstTitle.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
						component4.spriteName = mstTitle.img;
					}
					else
					{
						// A row whose title id has no master entry hides its title sprite.
						gameObject4.SetActive(false);
					}
				}
			}
			GameObject gameObject5 = gameObject2.FindDeepest("label_name");
			if (gameObject5 != null)
			{
				UILabel component5 = gameObject5.GetComponent<UILabel>();
				if (component5 != null)
				{
					component5.text = rankingUserData.name;
				}
			}
			GameObject gameObject6 = gameObject2.FindDeepest("label_num_pt");
			if (gameObject6 != null)
			{
				UILabel component6 = gameObject6.GetComponent<UILabel>();
				if (component6 != null)
				{
					component6.text = rankingUserData.point.ToString();
				}
			}
			GameObject gameObject7 = gameObject2.FindDeepest("label_rank_num");
			if (gameObject7 != null)
			{
				UILabel component7 = gameObject7.GetComponent<UILabel>();
				if (component7 != null)
				{
					component7.text = rankingUserData.rank.ToString();
				}
			}
			// The owner's row is matched by game user id; its index drives the scroll position for
			// the Near view.
			if (rankingUserData.gameuserId == ParameterUserProfile.OwnerProfile.gameuserId)
			{
				num2 = i;
				GameObject gameObject8 = gameObject2.FindDeepest("player", 10, true);
				if (gameObject8 != null)
				{
					gameObject8.SetActive(true);
				}
			}
			if (component != null)
			{
				component.Reposition();
			}
		}
		if (this.mScrollView != null)
		{
			this.mScrollView.ResetPosition();
		}
		// Top always starts at the top. For Near, an owner in the first three rows, or one not
		// found (-1), gives the top, and an owner at index 18 or later gives the bottom.
		if (_view == RankingSetting.ViewType.Top)
		{
			this.mScrollView.verticalScrollBar.value = 0f;
		}
		else if (num2 <= 2)
		{
			this.mScrollView.verticalScrollBar.value = 0f;
		}
		else if (num2 >= 18)
		{
			this.mScrollView.verticalScrollBar.value = 1f;
		}
		else
		{
			// Linear mapping between those ends. Example: 26 rows give a step of 0.9 / 20 = 0.045,
			// so owner index 10 gives 7 × 0.045 + 0.1 = 0.415.
			float num3 = 0.9f / (float)(list.Count - 6);
			this.mScrollView.verticalScrollBar.value = (float)(num2 - 3) * num3 + 0.1f;
		}
	}

	private void LoadRankingInfo()
	{
		if (this.mLoaded)
		{
			return;
		}
		this.mLoadCoroutine = base.StartCoroutine(this.LoadRankingInfoCoroutine());
	}

	/// <summary>
	/// The top request (Mode 0) runs first and the near request (Mode 1) second. Each is polled
	/// once per frame until it reports that it has loaded.
	/// </summary>
	private IEnumerator LoadRankingInfoCoroutine()
	{
		LoadJsons_GetRankingList loadJsonGRL_Top = base.gameObject.ReAddingComponent<LoadJsons_GetRankingList>();
		loadJsonGRL_Top.Mode = 0;
		while (!loadJsonGRL_Top.isLoaded())
		{
			yield return 0;
		}
		// Status 2000002 shows the aggregating dialog and ends the coroutine without requesting
		// the near list or setting mLoaded.
		if (loadJsonGRL_Top.data_status == 2000002)
		{
			Action cb = delegate
			{
				APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_BattleEventInfo), true);
				DialogController.setActive(false, null);
			};
			this.Show_AggregatingDialog(cb);
		}
		else
		{
			// An empty top result is stored as null, which CreateRankingObject turns into the
			// dialog.
			Dictionary<string, RankingData> dataTop = loadJsonGRL_Top.GetAll();
			this.mRankingInfo_Top20 = dataTop.Any<KeyValuePair<string, RankingData>>() ? dataTop.First<KeyValuePair<string, RankingData>>().Value.rankingUserDataList : null;
			LoadJsons_GetRankingList loadJsonGRL_Near = base.gameObject.ReAddingComponent<LoadJsons_GetRankingList>();
			loadJsonGRL_Near.Mode = 1;
			while (!loadJsonGRL_Near.isLoaded())
			{
				yield return 0;
			}
			Dictionary<string, RankingData> data = loadJsonGRL_Near.GetAll();
			// Only the first entry of each result is used; an empty near result is stored as null,
			// which leads to the dialog when that view is drawn.
			if (!data.Any<KeyValuePair<string, RankingData>>())
			{
				this.mRankingInfo_Near = null;
			}
			else
			{
				this.mRankingInfo_Near = data.First<KeyValuePair<string, RankingData>>().Value.rankingUserDataList;
			}
			// The draw happens before mLoaded is set, using whichever view was chosen while
			// loading.
			this.CreateRankingObject(this.mNowViewType);
			this.mLoaded = true;
		}
		yield break;
	}

	private void Show_AggregatingDialog(Action _callback)
	{
		// The message is split on commas. Parts 0 and 1 are passed to DialogController.setActive,
		// and part 2 is the OK selector's text, so the message needs at least three parts.
		string[] array = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "RankingEvent.Aggregating", new object[0]).Split(new char[]
		{
			','
		});
		Dictionary<DialogController.selector, DialogController.Customize> dictionary = new Dictionary<DialogController.selector, DialogController.Customize>();
		DialogController.Customize customize = new DialogController.Customize();
		customize.text = array[2];
		customize.action = delegate
		{
			_callback();
		};
		dictionary.Add(DialogController.selector.ok, customize);
		Dictionary<DialogController.selector, DialogController.Customize> customizeSelectors = dictionary;
		DialogController.setActive(array[0], array[1], customizeSelectors);
	}

	/// <summary>
	/// Starts a fresh load on every enable unless one is already running, without the mLoaded check
	/// that LoadRankingInfo makes.
	/// </summary>
	private void OnEnable()
	{
		if (this.mLoadCoroutine == null)
		{
			this.mLoadCoroutine = base.StartCoroutine(this.LoadRankingInfoCoroutine());
		}
	}

	/// <summary>
	/// Clearing the handle lets the next OnEnable start a new load. This includes a load that
	/// already finished, because the handle is kept after the coroutine completes.
	/// </summary>
	private void OnDisable()
	{
		if (this.mLoadCoroutine != null)
		{
			base.StopCoroutine(this.mLoadCoroutine);
			this.mLoadCoroutine = null;
		}
	}
}
