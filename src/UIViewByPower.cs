/*
 * Shows ScoreEmpire on the left, ScoreRepublic on the right and a slider set to the Republic
 * share. Awake registers the view with BattleUIManager when one exists.
 */
using UnityEngine;

public class UIViewByPower : UIViewBase
{
	private UILabel _RightLable;
	private UILabel _LeftLabel;
	private UISlider _PowerSlider;

	/// <summary>
	/// Format that pads to at least two digits, so 7 reads 07.
	/// </summary>
	private readonly string _ScoreFormat = "{0:00}";

	public override void Initilaze()
	{
		_RightLable = UIObject.GetComponentFromTarget<UILabel>("Label_right");
		_LeftLabel = UIObject.GetComponentFromTarget<UILabel>("Label_left");
		_PowerSlider = UIObject.GetComponentFromTarget<UISlider>("power_gauge");
	}

	public override void UpdateUI()
	{
		int AllScore = BattleSystemManager.Instance.ScoreEmpire + BattleSystemManager.Instance.ScoreRepublic;
		int R_Score = BattleSystemManager.Instance.ScoreRepublic;
		int E_Score = BattleSystemManager.Instance.ScoreEmpire;
		_RightLable.text = _ScoreFormat.Replacement(R_Score);
		_LeftLabel.text = _ScoreFormat.Replacement(E_Score);
		// Both sides at zero centres the slider at 0.5. Otherwise R 30 and E 10 give 30 / 40 =
		// 0.75.
		if (R_Score == 0 && E_Score == 0)
		{
			_PowerSlider.value = 0.5f;
		}
		else if (R_Score == 0)
		{
			_PowerSlider.value = 0;
		}
		else if (E_Score == 0)
		{
			_PowerSlider.value = 1;
		}
		else
		{
			// Share of the ScoreRepublic side, matching the ends used for a zero side above.
			_PowerSlider.value = ((float)R_Score/AllScore);
		}
	}

	void Awake()
	{
		if (!BattleUIManager.HasInstance())
		{
			return;
		}
		// Returns before registering when no BattleUIManager exists, leaving UIObject unset.
		UIObject = gameObject;
		BattleUIManager.Instance.RegisterUI(this);
	}
}
