/// <summary>
/// メダル表示UIクラス
/// </summary>
public class UIViewByMedal : UIViewBase
{
	UILabel _Lable;
	int ViewCount = 0;

	public override void Initilaze()
	{
		_Lable = this.UIObject.GetComponent<UILabel>();
		_Lable.text = "0";
	}

	public override void UpdateUI()
	{
		// The label is rewritten only when BattleScoreManager's Medal count differs from the
		// cached ViewCount.
		if (SingletonByMonoBehaviour<BattleScoreManager>.Instance.Medal == ViewCount) return;
		ViewCount = SingletonByMonoBehaviour<BattleScoreManager>.Instance.Medal;
		_Lable.text = ViewCount.ToString();
	}

	#region MonoBehaviour delegate

	void Awake()
	{
		// Without a BattleUIManager it returns silently, leaving UIObject unset and the view
		// unregistered.
		if (SingletonByMonoBehaviour<BattleUIManager>.HasInstance() == false) return;

		this.UIObject = this.gameObject.FindDeepest("Label_count");
		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
	}
	#endregion
}
