//==============================================================
/// <summary>
/// クラス名 : LabTelmerioDetail
///
/// 概　要 :ラボゾイド詳細クラス
/// 
///
/// </summary>
//==============================================================

using System;
using UnityEngine;

/// <summary>
/// Panel showing one monster's name, type, role, cost, level and stats. Assigning JoinData or Level
/// re-renders the labels and re-evaluates the level-up button.
/// </summary>
public class LabTelmerioDetail : MonoBehaviour
{
	
	[SerializeField]
	UIButton _LevelButton = null;
	[SerializeField]
	MonsterJoin _CurrentTelmerioData;
	[SerializeField]
	int _LevelValue;	//ユーザー仮
	[SerializeField]
	UILabel _Name = null;
	[SerializeField]
	UILabel _TypeName = null;
	[SerializeField]
	UILabel _Level = null;
	[SerializeField]
	UILabel _HitPoint = null;
	[SerializeField]
	UILabel _Energy = null;
	[SerializeField]
	UILabel _AttributeName = null;
	[SerializeField]
	UISprite _AttributeIcon = null;
	[SerializeField]
	UILabel _AttackValue = null;
	[SerializeField]
	UILabel _DefenseValue = null;
	[SerializeField]
	UILabel _MovingSpeed = null;
	[SerializeField]
	UILabel _SearchValue = null;
	[SerializeField]
	UILabel _EquipCost = null;
	[SerializeField]
	bool    _LevelUpBottonLock = false;
	
	
	/// <summary>
	/// The setter copies trn.level into _LevelValue, so assigning data resets any separately set
	/// level. Assigning the instance already held skips the label refresh, but the button is still
	/// re-evaluated.
	/// </summary>
	public MonsterJoin JoinData
	{
		get
		{
			return _CurrentTelmerioData;
		}
		set
		{
			if( value.trn != null)
			{
				_LevelValue = value.trn.level;
			}
			UpdateTelmerioUI( value );
			UpdateButtonUI();
		}
	}
	
	public int Level
	{
		get
		{
			if (_CurrentTelmerioData == null || _CurrentTelmerioData.trn == null) {
				return _LevelValue;
			}

			// Example: _LevelValue 10 with trn.level 12 gives 12; _LevelValue 15 gives 15.
			return Math.Max (_LevelValue, _CurrentTelmerioData.trn.level);
		}
		set
		{
			_LevelValue = value;
			// Passing null re-renders the current data at the new level, or does nothing if no
			// data is held.
			UpdateTelmerioUI( null );
			UpdateButtonUI();
		}
	}

	public bool LevelUpBottonLock
	{
		set
		{
			_LevelUpBottonLock = value;
			// Setting true disables the button at once. Setting false re-enables nothing until the
			// next UpdateButtonUI.
			if( _LevelUpBottonLock && _LevelButton != null )
			{
				_LevelButton.isEnabled = false;
			}
		}
	}

	protected virtual void UpdateTelmerioUI( MonsterJoin telmerio )
	{
		// A null argument, or one without mst, re-renders the held data. The held instance itself
		// returns early. Any other argument becomes the held data.
		if (telmerio == null || telmerio.mst == null) {
			if (_CurrentTelmerioData == null) {
				return;
			}
		}
		else {
			if( telmerio == _CurrentTelmerioData )
			{
				return;
			}
			_CurrentTelmerioData = telmerio;
		}

		_Name.text = _CurrentTelmerioData.mst.disp_name;
		_TypeName.text = _CurrentTelmerioData.mst.type_name;
		_AttributeName.text = UtilityGame.GetChrRollText(_CurrentTelmerioData.mst.main_roll);
		_AttributeIcon.spriteName = "icon_{0}_00".Replacement(_CurrentTelmerioData.mst.main_roll.ToString().ToLower());
		
		_EquipCost.text = _CurrentTelmerioData.mst.cost.ToString();
		var playerLevel = MstPlayerLevelGetter.GetPlayerLevel(ParameterUserProfile.OwnerProfile.level);

		if(playerLevel != null)
		{
			// The shown maximum is the smaller of the player cap and the monster's level_max. For
			// example, cap 50 and level_max 60 give "Level/50". Without a player-level entry, the
			// level label keeps its old text.
			var maxLevel = (playerLevel.maxLevelCap <= _CurrentTelmerioData.mst.level_max ? playerLevel.maxLevelCap : _CurrentTelmerioData.mst.level_max);

			_Level.text = "{0}/{1}".Replacement(this.Level.ToString(), maxLevel.ToString());
		}
		// All stats are computed with this.Level, so a raised Level changes them too.
		_HitPoint.text = StatusCalculation.CalcTrnStatus( StatusCalculation.StatusKind.HP, _CurrentTelmerioData.mst, _CurrentTelmerioData.trn, this.Level ).ToString();
		_Energy.text = StatusCalculation.CalcTrnStatus( StatusCalculation.StatusKind.EN, _CurrentTelmerioData.mst, _CurrentTelmerioData.trn, this.Level ).ToString();

		_AttackValue.text = StatusCalculation.CalcTrnStatus( StatusCalculation.StatusKind.Attack, _CurrentTelmerioData.mst, _CurrentTelmerioData.trn, this.Level ).ToString();
		_DefenseValue.text = StatusCalculation.CalcTrnStatus( StatusCalculation.StatusKind.Defense, _CurrentTelmerioData.mst, _CurrentTelmerioData.trn, this.Level ).ToString();
		_MovingSpeed.text = StatusCalculation.CalcTrnStatusF( StatusCalculation.StatusKind.Speed, _CurrentTelmerioData.mst, _CurrentTelmerioData.trn, this.Level ).ToString();
		_SearchValue.text = StatusCalculation.CalcTrnStatusF( StatusCalculation.StatusKind.Search, _CurrentTelmerioData.mst, _CurrentTelmerioData.trn, this.Level ).ToString();
	}

	protected virtual void OnClickLevelupButton()
	{

	}

	protected virtual void Initialize( GameObject obj )
	{
		// Get ref
		_Name = obj.FindComponent<UILabel>( "zoid_name" );
		_Level = obj.FindComponent<UILabel>( "Lv./num" );
		_TypeName = obj.FindComponent<UILabel>( "type_name" );
		_AttributeName = obj.FindComponent<UILabel>( "attribute_icon" );
		_AttributeIcon = obj.FindComponent<UISprite>( "attribute_icon/icon" );
		_EquipCost = obj.FindComponent<UILabel>( "cost/num" );
		
		_HitPoint = obj.FindComponent<UILabel>( "HP/num" );
		_Energy = obj.FindComponent<UILabel>( "EN/num" );
		_AttackValue = obj.FindComponent<UILabel>( "attack/num" );
		_DefenseValue = obj.FindComponent<UILabel>( "defense/num" );
		_MovingSpeed = obj.FindComponent<UILabel>( "moving_speed/num" );
		_SearchValue = obj.FindComponent<UILabel>( "search/num" );
		// The level-up button is optional; the other labels are used without null checks.
		_LevelButton = obj.FindComponent<UIButton>( "btn_level_up" );
		if (_LevelButton != null)
		{
			EventDelegate.Add(_LevelButton.onClick, OnClickLevelupButton);
		}
	}

	/// <summary>
	/// Unlike UpdateButtonUI, this does not check for a missing button.
	/// </summary>
	protected void IsEnabledButton(bool enable)
	{
		_LevelButton.isEnabled = enable;
	}
	
	void UpdateButtonUI()
	{
		if( _LevelButton == null )
		{
			return;
		}

		// The button is enabled only if trn exists, _LevelValue differs from trn.level, trn is
		// below LevelMax, the cost fits in rarePoint, and no lock is set.
		if (_CurrentTelmerioData == null || _CurrentTelmerioData.trn == null || _LevelValue == _CurrentTelmerioData.trn.level) {
			_LevelButton.isEnabled = false;
			return;
		}

		//レベルMAXなら次のレベルボタンを押せない
		if (_CurrentTelmerioData.trn.level >= _CurrentTelmerioData.trn.LevelMax) {
			_LevelButton.isEnabled = false;
			return;
		}
		
		// The cost is computed for this.Level, not for trn.level.
		int needResource = UtilityGame.CalcNeedResourceForTelmerioLevelUp( _CurrentTelmerioData, this.Level );
		if( needResource > ParameterUserProfile.OwnerProfile.rarePoint )
		{
			_LevelButton.isEnabled = false;
			return;
		}
		if( _LevelUpBottonLock )
		{
			_LevelButton.isEnabled = false;
			return;
		}
		
		_LevelButton.isEnabled = true;
	}

	/// <summary>
	/// The base class looks under "detail_window". LabTelmerioAttachmentDetail overrides this to
	/// use its own object.
	/// </summary>
	protected virtual void Awake()
	{
		GameObject content = this.FindGameObject("detail_window");
		Initialize (content);
	}

	/// <summary>
	/// Clears only the held data; the labels keep their text.
	/// </summary>
	public void Reset() {
		_CurrentTelmerioData = null;
	}
	/// <summary>
	/// Re-assigning through JoinData also copies trn.level back into _LevelValue, so a separately
	/// set level is lost.
	/// </summary>
	public void Reload() {
		MonsterJoin save = _CurrentTelmerioData;
		// Reset bypasses the same-instance check in UpdateTelmerioUI, so all labels are refreshed.
		Reset();
		JoinData = save;
	}
}
