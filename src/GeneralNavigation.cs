/*
 * Marks a lane where a general can be called for a team. A click sends the marker's lane to the
 * shared build point and starts the build. It then clears the player's held general element and
 * plays the marker's out animation before the marker is hidden. SelectedNavigationMarker runs only
 * the hiding part.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

public class GeneralNavigation : MonoBehaviour
{
	[SerializeField]
	private ChrDefine.UnitTeam _Team;

	public ChrDefine.UnitTeam TeamTag
	{
		get { return _Team; }
		set { _Team = value; }
	}

	/// <summary>
	/// レーンID.
	/// </summary>
	public int LaneID { get; set; }

	#region LPD関連
	/// <summary>
	/// LPDに記述された引数分解.
	/// </summary>
	/// <param name="args"></param>
	public void SetParam(VALVORIASendMessageTelegram args)
	{
		// Expects two comma-separated fields, team then lane ID. A missing second field throws on
		// the index, and a non-numeric lane throws in int.Parse.
		var param = args.Parameter.ToString().Split(',');
		TeamTag = param[0].parseEnum<ChrDefine.UnitTeam>();
		LaneID = int.Parse(param[1]);
	}
	#endregion

	#region サイトイベント
	/// <summary>呼び出し地点にオブジェクト設定＆呼出し</summary>
	public void OnClick_Call()
	{
		// The click is ignored while online with no network reachability.
		if (PhotonController.IsOnline && Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		var buildPoint = SingletonByMonoBehaviour<GeneralRootController>.Instance.GeneralBuildPoint;
		if (buildPoint == null)
		{
			return;
		}
		// The lane is assigned before ExecuteBuild so the build uses this marker's lane.
		buildPoint.LaneID = LaneID;
		buildPoint.ExecuteBuild(0, -999, false, LoadJsons_BattleDefineData.Data.LargeTelmerioBirthTime);

		SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HaveGeneralElement = false;

		StartCoroutine(OutAnimCoroutine());

		SingletonByMonoBehaviour<GeneralRootController>.Instance.ShowSelectOtherNavigationMarker(this, false);
	}
	#endregion
	// Use this for initialization
	void Start()
	{
		// コリジョンフィールドレイヤーへ移動
		this.gameObject.SetLayerRecursively(Define._layer_Field);
	}

	private IEnumerator OutAnimCoroutine()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// 何秒か待つ
		Animator anim = GetComponentInChildren<Animator>();
		if (anim != null)
		{
			anim.SetTrigger("OUT");
		}
		float time = 0.0f;
		// Waits until more than one second of battle time has passed, adding the delta once per
		// end of frame, before the marker is hidden.
		while (true)
		{
			if (time > 1.0f)
			{
				break;
			}
			time += TimeController.Instance.GetBattleDeltaTime();
			yield return wait;
		}
		SingletonByMonoBehaviour<GeneralRootController>.Instance.ShowSelectNavigationMarker(this, false);
	}

	/// <summary>
	/// 他プレイヤーが呼び出したマーカー
	/// </summary>
	public void SelectedNavigationMarker()
	{
		StartCoroutine(OutAnimCoroutine());

		SingletonByMonoBehaviour<GeneralRootController>.Instance.ShowSelectOtherNavigationMarker(this, false);
	}
}
