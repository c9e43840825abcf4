/*
 * Each frame, shows the remaining time from TimeController as minutes and seconds, switching to a
 * colour-tagged format near the end.
 */
using UnityEngine;




public class UIViewByTimer : UIViewBase
{

	UILabel _TimeLable;

	//シンプル、UILabel表示間違いがあるので プレハブ上で設定したい場合も あり
	private readonly string _TimeFormat = "{0:00}:{1:00}";
	private readonly string _FewTimeFormat = "[B60000]{0:00}:{1:00}[-]";


	public override void Initilaze()
	{
		_TimeLable = UIObject.GetComponent<UILabel>();
	}

	public override void UpdateUI()
	{
		float time = SingletonByMonoBehaviour<TimeController>.Instance.RemainingTime;
		
		int min = Mathf.FloorToInt(time / 60F);
		int sec = Mathf.FloorToInt(time % 60F);

		// At 60 seconds or less the colour-tagged format is used, so 60.0 already shows as a
		// coloured "01:00" and 59.4 as "00:59".
		if (time <= 60F)
		{
			_TimeLable.text = StringExtension.Replacement(_FewTimeFormat, min, sec);
			
		}
		else
		{
			_TimeLable.text = StringExtension.Replacement(_TimeFormat, min, sec);
		}
	}

	//コールバック登録したい場合は継承して使用して　MonoBehaviourを継承したくない場合
	void Awake()
	{
		if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
		{
			return;
		}
		
		// The label object is found by name up to depth 10; Initilaze later reads its UILabel.
		UIObject = gameObject.FindDeepest( "Label_time",10, false);

		
		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
	}
}
