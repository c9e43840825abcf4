using UnityEngine;
/// <summary>
/// マルチでAIモードの時に使用。Nodはランダムポイントから移動してくるシステムとしても使われます
/// </summary>
public class MyNode : MonoBehaviour
{
	/// <summary>以前のNode.</summary>
	[SerializeField]
	public string previd;
	/// <summary>自分のNode.</summary>
	[SerializeField]
	public string id;
	/// <summary>これからのNode.</summary>
	[SerializeField]
	public string nextid;

	/// <summary>
	/// プレハブで作ったNodeの座標はワールド座標なので、
	/// 自分のワールド座標を保存しておく。
	/// </summary>
	public Vector3 mposition;

	#region LPD関連
	/// <summary>
	/// LPDに記述された引数分解.
	/// </summary>
	/// <param name="args"></param>
	public void SetParam(VALVORIASendMessageTelegram args)
	{
		// Expects three comma-separated fields: previd, id, nextid.
		var param = args.Parameter.ToString().Split(',');
		previd = param[0];
		id = param[1];
		nextid = param[2];
	}
	#endregion
	// Use this for initialization
	void Start()
	{
		// Captured once at Start. Later moves are not reflected in GetPosition.
		mposition = this.transform.position;
	}

	/// <summary>
	/// どのポイントから来ても移動できるようにUnitControllerに移動方向を渡すために参照される。
	/// </summary>
	/// <value>保存したワールド座標。</value>
	public Vector3 GetPosition
	{
		get
		{
			return mposition;
		}
	}
}
