/*
 * A sequence step that shows or hides the "conversation_frame" found under "UI_layout_visual_win".
 * It uses the element's alpha, finishes at once and does nothing on close.
 */
using System.Collections;

using UnityEngine;

public class SequenceHundleWindow : ISequenceHundle
{
	public SequenceHundleWindow(MonoBehaviour from, UriElement item)
		: base(from, item)
	{}

	public override ISequenceHundle postVALVORIA(ILoadPrefabsDecorator valvoria)
	{
		return this;
	}

	//スキップ
	public override void close () {
	
	}

	//動作終了したか
	public override bool isFinish()
	{
		return true;
	}

	public override IEnumerator View()
	{
		GameObject obj = GameObject.Find("UI_layout_visual_win");

		if (obj != null) {
			var window = obj.FindDeep("conversation_frame", true);

			if (window != null){
				// An alpha above zero shows the frame, and zero or below hides it. If either
				// object is not found, nothing changes.
				if (element.alpha > 0){
					window.SetActive(true);
				} else {
					window.SetActive(false);
				}
			}
		}

		yield break;
	}
}
