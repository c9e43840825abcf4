using UnityEngine;

/// <summary>
/// Added to prefab links; once the linked prefab is in, gives the default font to its labels
/// that have none, as the loader does for the labels it builds itself.
/// </summary>
public class VALVORIAPostAction_SetFont : MonoBehaviour
{
	void Start()
	{
		foreach (UILabel l in GetComponentsInChildren<UILabel>(true))
		{
			if (l.ambigiousFont == null)
			{
				l.ambigiousFont = LoaderSetting.instance.getDefaultFont;
			}
		}
	}
}
