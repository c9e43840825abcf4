using UnityEngine;

[System.Serializable]
public class ParameterCameraSetting : MonoBehaviour
{
	public VALVORIASendMessageTelegram telegram;

#if UNITY_EDITOR
	[ContextMenu("SetFil")]
	public void SetFil()
	{
		Camera cam = gameObject.GetComponent<Camera>();
		cam.orthographicSize = float.Parse(telegram.Parameter, System.Globalization.CultureInfo.InvariantCulture);
	}
#endif
	/// <summary>
	/// 報告された文字列から自身へ値を設定する
	/// </summary>
	public void Attach(VALVORIASendMessageTelegram args)
	{
		telegram = args;
		Camera cam = gameObject.GetComponent<Camera>();

		if (args.Parameter != null)
		{
			cam.orthographicSize = float.Parse(args.Parameter, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
