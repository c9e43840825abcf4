/// <summary>
/// GeneralNode.cs
/// ゼネラルノードクラス
/// </summary>
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゼネラルノード追加クラス
/// </summary>
public class GeneralNode : MonoBehaviour
{
	/// <summary>
	/// プロパティ
	/// </summary>
	public ChrDefine.UnitTeam TeamTag { get; set; }
	/// <summary>
	/// LaneID comes from the second field of the SetParam string. OnClick_Call copies it to the
	/// build point.
	/// </summary>
	public int LaneID { get; set; }

	/// <summary>
	/// セット処理
	/// </summary>
	/// <param name="args"></param>
	public void SetParam(VALVORIASendMessageTelegram args)
	{
		// The parameter must be comma separated, for example "X,3": the first part is parsed as
		// the team enum and the second as the lane. A missing second part or a non-numeric lane
		// throws.
		var Param = args.Parameter.ToString().Split(',');
		TeamTag = MyRefretion.parseEnum<ChrDefine.UnitTeam>(Param[0]);
		LaneID = Int32.Parse(Param[1]);
	}

	/// <summary>
	/// クリック処理
	/// </summary>
	public void OnClick_Call()
	{
		BuildPoint BP = (BuildPoint)(SingletonByMonoBehaviour<GeneralRootController>.Instance.GeneralBuildPoint);
		// With no general build point registered, the click does nothing. The element, the
		// animation and the marker all stay unchanged.
		if (BP == null)
		{
			return;
		}
		BP.LaneID = LaneID;
		BP.ExecuteBuild(0, -999, false, BattleDefine.GENERAL_PRODUCT_INTERVAL);																							// ゼネラル兵士の生成要求


		//ゼネラルパワーを消失させる
		SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HaveGeneralElement = false;

		// The out animation runs in a coroutine so the caller returns at once. The node's own
		// marker closes only after that delay.
		StartCoroutine(OutAnimCoroutine());
		//呼び出しボタンのマーカー閉じる
		SingletonByMonoBehaviour<GeneralRootController>.Instance.ShowSelectOtherNavigationMarker(this, false);
	}

	void Start()
	{
		this.gameObject.SetLayerRecursively(Define._layer_Field);
	}

	//アウトアニメーションのコルーチン
	IEnumerator OutAnimCoroutine()
	{
		WaitForEndOfFrame Wait = new WaitForEndOfFrame();
		//アニメーター取得
		Animator anim = GetComponentInChildren<Animator>();
		if (anim != null) anim.SetTrigger("OUT");
		
		float time = 0f;
		while (true)
		{
			// Time is summed from the battle delta rather than real time, so the one-second wait
			// follows battle time.
			if (time > 1f) break;
			time += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			yield return Wait;
		}
		//呼び出しボタンのマーカー閉じる
		SingletonByMonoBehaviour<GeneralRootController>.Instance.ShowSelectNavigationMarker(this, false);
		yield break;

	}

}
