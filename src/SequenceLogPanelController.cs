using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The message log of a story scene. Every text step adds its line to messagecollection; opening
/// the log writes all lines so far into logmessage. The controller sits on the scene's log window,
/// so the log starts empty with each scene.
/// </summary>
public class SequenceLogPanelController : MonoBehaviour
{
	static SequenceLogPanelController instance = null;

	public List<SequenceMessageBox> messagecollection = new List<SequenceMessageBox>();
	public UILabel logmessage;

	/// <summary>
	/// The controller of the current scene, put on the registered log window.
	/// </summary>
	public static SequenceLogPanelController getInstance()
	{
		if (instance == null)
		{
			GameObject window = ISequenceHundle.getCharacter(ISequenceHundle.chara_categ.logwindow);
			instance = window.GetComponent<SequenceLogPanelController>();
			if (instance == null)
			{
				instance = window.AddComponent<SequenceLogPanelController>();
			}
		}
		return instance;
	}

	/// <summary>
	/// Opens (true) or closes (false) the log; callback runs after.
	/// </summary>
	public static void setActive(bool bl, Action callback)
	{
		var controller = getInstance();
		if (bl && controller.logmessage != null)
		{
			StringBuilder sb = new StringBuilder();
			foreach (var box in controller.messagecollection)
			{
				sb.Append(box.user).Append("\n").Append(box.message).Append("\n\n");
			}
			controller.logmessage.text = sb.ToString();
		}
		controller.gameObject.SetActive(bl);
		if (callback != null)
		{
			callback();
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
