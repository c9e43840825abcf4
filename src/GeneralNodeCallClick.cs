/// <summary>
/// GeneralNodeCallClick.cs
/// ゼネラルノードコールボタンスクリプト
/// </summary>
using UnityEngine;

/// <summary>
/// ゼネラルノードコールボタンのボタン挙動
/// </summary>
public class GeneralNodeCallClick : MonoBehaviour
{
	/// <summary>
	/// Forwards a click on this button to the GeneralNode on its parent. Without that parent or
	/// component, the click does nothing.
	/// </summary>
	void OnClick()
	{
		GameObject g = this.gameObject.GetParent();
		if (g != null)
		{
			GeneralNode script = g.GetComponent<GeneralNode>();
			if (script)
			{
				script.OnClick_Call();
			}
		}
	}
}
