/*
 * Collects lane move nodes from the scene's general root and the player team's navigation markers,
 * then drives the markers used to pick a lane when building at a build point. Initialize must run
 * first: it fills _MoveNodeList, sorts the team's GeneralNavigation roots by LaneID and pairs each
 * with a marker object at the same index in _NavigationObjects. The Show methods toggle those
 * markers and record GeneralBuildPos from GeneralBuildPoint. Update hides them again once the
 * player goes offline or leaves BUILD_LOCK_RANGE of that position. A lane chosen in CheckPCInput
 * goes through SelectNavigationMark, which builds at the current build point.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 汎用的に各種ノードの保持、制御を行うマネージャ
/// </summary>
public class GeneralRootController : SingletonByMonoBehaviour<GeneralRootController>
{

	#region serialize variables

	// 検出可能なルート情報
	[SerializeField] GameObject _GeneralRoot;

	// このクラスで保持している各ナビゲーションルートの配列
	[SerializeField] GeneralNavigation[] _NavigationRoots;
	
	/// <summary>
	/// Index-aligned with _NavigationRoots: entry i is GetChild(0) of root i, so both arrays share
	/// length and lane order.
	/// </summary>
	[SerializeField] GameObject[] _NavigationObjects;

	// 初期化
	[SerializeField] bool _IsInitialized;

	// 移動用ノード情報を格納するリスト
	[SerializeField] List<MyNodeRoot> _MoveNodeList = new List<MyNodeRoot>();

	#endregion


	#region	public exmember

	public bool HasGeneralRoot	{ get { return !(_MoveNodeList.Count==0); }}

	public int Count			{ get { return _MoveNodeList.Count; }}

	public Vector3 GeneralBuildPos	{ get; set; }

	public BuildPoint GeneralBuildPoint	{ get; set; }

	// ナビゲーション表示中かどうか
	public bool IsNavigationShow
	{
		get
		{
			// Null entries are skipped and an empty array yields false, so this reports whether at
			// least one marker is itself active.
			for(int i =0;i < _NavigationObjects.Length;i++)
			{
				// なんかの拍子でキャッシュとれなかった場合
				if (_NavigationObjects [i] == null)
					continue;

				// 表示中ならtrue
				if (_NavigationObjects [i].gameObject.activeSelf)
					return true;
			}

			// 最後まで表示しているナビゲーションルートがなかった場合はfalse
			return false;
		}
	}

	public bool HasNavigation 	{ get { return !(_NavigationObjects.Length==0); }}

	public MyNodeRoot GetMoveNodeRoot (int index)
	{
		// Out-of-range indices, negatives included, return null instead of throwing.
		if (index < 0 || _MoveNodeList.Count <= index)
			return null;

		return _MoveNodeList[index];
	}

	#endregion

	//───────────────────
	// 初期化

	public void Initialize()
	{
		// Cleared first so Update skips its checks while the lists are rebuilt; it is set true
		// again only at the end.
		_IsInitialized = false;

		// 一応移動先を初期化しておく
		GeneralBuildPos = Vector3.zero;
		
		// 各種リストを初期化
		_MoveNodeList.Clear();

		// 検出対象のオブジェクトから検索
		_GeneralRoot = GameObject.Find(BattleDefine.GENERAL_ROOT); 

		// 検出対象としてつけたオブジェクトがnullでなければ
		if (_GeneralRoot != null)
		{
			// 内部の移動ポイントノードを捜査し、リストにつめこみ格納
			MyNodeRoot[] move_nodes = _GeneralRoot.GetComponentsInChildren<MyNodeRoot>();
			
			foreach (var nodes in move_nodes)
			{
				nodes.GetChildNode();
				_MoveNodeList.Add(nodes);
			}
		}

		// GeneralNavigationコンポーネント取得
		GeneralNavigation[] navs = GetComponentsInChildren<GeneralNavigation>();

		// チーム情報からプレイヤーのチームと同じものを登録
		var nav_list = new List<GeneralNavigation>();
		// Markers are filtered by the player's own team, so the arrays hold only that team's
		// lanes, inactive ones included.
		var my_team = ObjectPlayer.Instance.PlayableChar.OwnTeam;
		
		for (int i = 0; i < navs.Length; i++)
		{
			// なんかの拍子でのキャッシュ取得エラー
			if (navs [i] == null)
				continue;
			
			// ここにはActiveじゃなくても入る
			if (navs [i].TeamTag != my_team)
				continue;
			
			nav_list.Add (navs [i]);
		}

		// 演出のためレーンID若い順に配列に格納する
		_NavigationRoots = nav_list.ToArray();

		// レーンID若い順にソートする
		_NavigationRoots = _NavigationRoots.OrderBy(c=>c.LaneID).ToArray();

		// _NavigationRootsから_NavigationObjcetsを作る
		// _NavigationObjcetsでObjcetにアタッチしてその子供を引っ張ってくる
		_NavigationObjects = _NavigationRoots.Select(o=>o.GetChild(0)).ToArray();

		// ナビゲーションオブジェクトの表表示状態を一斉に行う
		ShowSelectNavigationMarkerAll (false);

		_IsInitialized = true;
	}

	//───────────────────
	// ナビゲーションオブジェクトの表示

	// 一斉表示を行う
	public void ShowSelectNavigationMarkerAll (bool active)
	{
		// Null entries are skipped; with active true this also reads GeneralBuildPoint, so a build
		// point must be set before showing all markers.
		for (int i = 0; i < _NavigationObjects.Length; i++)
		{
			// なんかの拍子でのキャッシュ取得エラー
			if (_NavigationObjects [i] == null)
				continue;
			
			_NavigationObjects[i].SetActive (active);
		}

		// trueの時はGeneralBuildPosに情報を入れる どっちかというと、越境ブロックに対する入力か
		if (active) 
			GeneralBuildPos = GeneralBuildPoint.transform.position;
	}

	/// 非表示になっている拠点に対して入力をすると、
	/// 設置可能ナビゲーションルートを表示し、
	/// ユーザーにわかりやすく表示するメソッド
	public void ShowSelectNavigationMarker ()
	{
		// Without a build point nothing is shown and GeneralBuildPos keeps its old value. For each
		// marker i, entry i + 1 of the player team's base list is checked, and the marker is shown
		// only while that slot is null. Afterwards the build point's position is stored for
		// Update's range check and the information dialog is opened.
		if (GeneralBuildPoint == null)
			return;

		// キャッシュ取れていなかったりしないかどうか調べながら表示オブジェクトを制御する
		for (int i = 0; i < _NavigationObjects.Length; i++) 
		{
			// なんかの拍子でのキャッシュ取得エラー
			if (_NavigationObjects [i] == null)
				continue;
			
			// 自分の陣営の師弟拠点を取得
			var all_units = SystemBase<BaseController>.Instance.GetBaseList (ObjectPlayer.Instance.PlayableChar.OwnTeam);
			
			// === ナビゲーション 表示条件 =================
			// 
			// 拠点は、　まだ存在していない
			if (all_units [i + 1] != null)
				continue;
			// 
			// ==============================================
			
			// 条件を満たしたら表示状態を有効にする
			_NavigationObjects [i].SetActive (true);
		}
		
		// 現在対象としている越境ブロックのポジション情報をGeneralBuildPosに格納
		GeneralBuildPos = GeneralBuildPoint.transform.position;
		
		// ダイアログUIを表示させるために取得
		var dialog = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation> ();
		
		// 拠点が建てられないというメッセージを流系
		dialog.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform,"SelectGeneralRoot");
		
		// 表示状態に
		dialog.SetActive (true);
	}

	/// <summary>
	/// With active false, ShowSelectNavigationMarkerAll does not read GeneralBuildPoint, so
	/// clearing it first is fine.
	/// </summary>
	public void ReleaseNavigationMarkerInfo()
	{
		GeneralBuildPoint = null;

		ShowSelectNavigationMarkerAll (false);
	}

	/// <summary>
	/// たまに使うメソッドだからと思ってリファクタリングしました。
	/// 自分以外のオブジェクトの表示切り替えに使えます。
	/// </summary>
	public void ShowSelectOtherNavigationMarker(Component node,bool active)
	{
		// Toggles every marker except the one equal to node's first child; the two-argument
		// ShowSelectNavigationMarker does the inverse and toggles only that one.
		var node_object = node.GetChild(0);
		
		// キャッシュ取れていなかったりしないかどうか調べながら表示オブジェクトを制御する
		for (int i = 0; i < _NavigationObjects.Length; i++) 
		{
			// なんかの拍子でのキャッシュ取得エラー
			if (_NavigationObjects [i] == null)
				continue;
			
			// Object.Equalsにより、SetActiveするのは、
			// 拠点設置可能ルート以外
			if (_NavigationObjects[i].Equals (node_object))
				continue;

			_NavigationObjects [i].SetActive (active);
		}

	}

	public void ShowSelectNavigationMarker(Component node,bool active)
	{
		var node_object = node.GetChild(0);

		// キャッシュ取れていなかったりしないかどうか調べながら表示オブジェクトを制御する
		for (int i = 0; i < _NavigationObjects.Length; i++) 
		{
			// なんかの拍子でのキャッシュ取得エラー
			if (_NavigationObjects [i] == null)
				continue;

			// Object.Equalsにより、SetActiveするのは、
			// 拠点設置可能ルート
			if (!_NavigationObjects[i].Equals (node_object))
				continue;
				
			_NavigationObjects [i].SetActive (active);
		}

	}

	#region Mono

	/// <summary>
	/// While any marker is shown, losing the connection during an online session or moving out of
	/// range releases both the markers and the build point.
	/// </summary>
	void Update()
	{
		if (!BattleProcessController.IsBattleMain)
			return;
		
		if (!_IsInitialized)
			return;

		if (_NavigationObjects == null || _NavigationRoots == null)
			return;

		// ナビゲーション可能な状態なら
		if (IsNavigationShow) 
		{
			// オフライン状態を検知したら無効に
			if (PhotonController.IsOnline && Application.internetReachability == NetworkReachability.NotReachable) 
			{
				// 表示ガードは殺しておかないと、ベースが落ちた時にゴミが残る
				ReleaseNavigationMarkerInfo ();
			
				return;
			}
			
			// These are shared statics, so other users of FindRangeInTargetController see the
			// player's position and BUILD_LOCK_RANGE afterwards. IsPositionInRange compares
			// squared distances strictly, so a point exactly at the range, or any range of zero or
			// less, counts as out of range.
			FindRangeInTargetController.Position = ObjectPlayer.Instance.PlayableChar.transform.position;
			FindRangeInTargetController.Range = BattleDefine.BUILD_LOCK_RANGE;
			
			// 表示判定の解除
			if (!FindRangeInTargetController.IsPositionInRange(GeneralBuildPos))
			{
				// ここはチームチェックを入れてない　-> 表示状態にしたままだとみれてしまうので
				ReleaseNavigationMarkerInfo ();
				
				return;
			}

		}

	}


	#endregion

	/// <summary>
	/// PC版だけ
	/// 
	/// PGメモ
	/// Aプッシュで左
	/// Xプッシュで前
	/// Bプッシュで右
	/// </summary>
	void CheckPCInput()
	{
		// 存在確認
		if (!ObjectPlayer.HasInstance ())
			return;

		// GeneralL, GeneralF and GeneralR select lanes 1, 2 and 3; on each device only the first
		// key found pressed in that order counts.
		if (!PCInputManager.HasInstance ())
			return;
		
		// 後でIndexにするかも
		int selectLane = -1;

		// 自分のチーム情報を持ってくる
		var team = ObjectPlayer.Instance.PlayableChar.OwnTeam;

		// 押された入力コンフィグを調べて格納
		
		// キーボードの場合
		if (PCInputManager.Instance.GetKeyDown (KeyConfigName.GeneralL, false)) selectLane = 1;
		else if (PCInputManager.Instance.GetKeyDown (KeyConfigName.GeneralF, false)) selectLane = 2;
		else if (PCInputManager.Instance.GetKeyDown (KeyConfigName.GeneralR, false)) selectLane = 3;
		
		// パッドの場合
		if(PCInputManager.Instance.IsConnectPad ())
		{
			// Pad input is read after the keyboard, so a pad press in the same frame overrides the
			// keyboard choice.
			if (PCInputManager.Instance.GetKeyDown (KeyConfigName.GeneralL, true)) selectLane = 1;
			else if (PCInputManager.Instance.GetKeyDown (KeyConfigName.GeneralF, true)) selectLane = 2;
			else if (PCInputManager.Instance.GetKeyDown (KeyConfigName.GeneralR, true)) selectLane = 3;
		}

		// 入力確認を取り、選択したレーンを格納する
		if (selectLane >= 0) 
		{
			// チームがエンパイアに入っていたら
			if (ObjectPlayer.Instance.IsTeam (ChrDefine.UnitTeam.Empire)) 
			{
				// For the Empire team lanes 1 and 3 swap, so pressing GeneralL gives lane 3; lane
				// 2 stays.
				if(selectLane == 1) selectLane = 3;
				else if(selectLane == 3) selectLane = 1;
			}

			SelectNavigationMark(selectLane);
		}


	}

	/// <summary>
	/// 選択したナビゲーションルートを検出したレーンIDで区別しそのオブジェクトに対して
	/// アクティブ情報を渡している
	/// </summary>
	/// <param name="laneId">Lane identifier.</param>
	void SelectNavigationMark(int laneId)
	{
		// バグ発生条件なのでオフライン状態を検知したら無効に
		if (PhotonController.IsOnline && Application.internetReachability == NetworkReachability.NotReachable) 
		{
			return;
		}

		// レーンブロック送信でのみ使われる
		// きちんと拠点があるかを判定してこなかったので追記
		if (!IsActiveNavObject (laneId - 1)) 
			return;

		// ナビゲーションオブジェクトのレーンIDを元に、
		// カスタムコンポーネントのロジックを実行する
		if (_NavigationRoots [laneId - 1] != null) 
			_NavigationRoots [laneId - 1].SelectedNavigationMarker ();

		// 汎用弾切れ
		if (!ObjectPlayer.Instance.PlayableChar.HaveGeneralElement)
			return;

		// Reached only when the marker at laneId - 1 is active and the player still has a general
		// element. SelectedNavigationMarker on that lane's root runs before the element check, so
		// it fires even when no build follows.
		var buildPoint = SingletonByMonoBehaviour<GeneralRootController>.Instance.GeneralBuildPoint;

		// フィールド上の拠点か
		if (buildPoint == null)
			return;
		
		// レーンIDを合わせる
		buildPoint.LaneID = laneId;

		// 拠点建築実行するよ
		buildPoint.ExecuteBuild (0, -999, false, LoadJsons_BattleDefineData.Data.LargeTelmerioBirthTime);

		// The element is consumed after ExecuteBuild, so each element allows one build through
		// this path.
		ObjectPlayer.Instance.PlayableChar.HaveGeneralElement = false;
	}

	/// <summary>
	/// Returns false for a null array, an index at or past the length, or a null entry; otherwise
	/// the marker's own activeSelf.
	/// </summary>
	public bool IsActiveNavObject(int index)
	{
		if (_NavigationObjects == null)
			return false;

		if (_NavigationObjects.Length <= index)
			return false;

		if (_NavigationObjects [index] == null)
			return false;

		return _NavigationObjects [index].activeSelf;
	}


}
