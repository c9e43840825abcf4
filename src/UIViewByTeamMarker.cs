/*
 * Floats a team-coloured marker over a character. Assigning Target attaches the view to the
 * character, marks it in use and picks "marker_blue" for Republic or "marker_red" otherwise.
 * UpdateUI hides the marker for destroyed targets and for targets flagged STEALTH_HACKING or
 * WARP_DISABLE. The exception is a player in STEALTH_HACKING, who still sees such a target unless
 * it is WARP_DISABLE. All markers share one prefab, found under QuestMainMenu.
 */
using UnityEngine;

public class UIViewByTeamMarker : UIViewBase
{
	private CharacterCore _Target;
	public CharacterCore Target
	{
		get
		{
			return _Target;
		}
		
		set
		{
			_Target = value;
			
			// Assigning null clears the target but leaves Parent, NotUsed and the sprite as they
			// were.
			if (_Target == null)
			{
				return;
			}
			
			Parent = _Target.gameObject;
			
			NotUsed = false;
			
			UISprite sprite = UIObject.FindDeep("marker", false).GetComponent<UISprite>();
			
			sprite.spriteName = (_Target.OwnTeam == ChrDefine.UnitTeam.Republic) ? "marker_blue" : "marker_red";
		}
	}
	
	public override void UpdateUI()
	{
		if (Target == null || !SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() || SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null)
		{
			return;
		}
		
		if (Target.CheckChrFlag(CharacterCore.CharacterFlag.DESTROYED))
		{
			SetActive(false);
		}
		else if (Target.CheckChrFlag(CharacterCore.CharacterFlag.STEALTH_HACKING | CharacterCore.CharacterFlag.WARP_DISABLE))
		{
			if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(CharacterCore.CharacterFlag.STEALTH_HACKING) && !Target.CheckChrFlag(CharacterCore.CharacterFlag.WARP_DISABLE) )
			{
				SetActive(true);
			}
			else
			{
				SetActive(false);
			}
		}
		else
		{
			SetActive(true);
		}
	}

	/// <summary>
	/// Static and shared by every marker; the search runs only while it is still null.
	/// </summary>
	private static GameObject _BasePrefab;
	public override GameObject GetPrefab()
	{
		if (_BasePrefab == null)
		{
			_BasePrefab = QuestMainMenu.getInstance().gameObject.FindDeepest(":TeamMarker", 10, false);
		}
		return _BasePrefab;
	}
	
	public void SetScale(Vector3 scale)
	{
		UIObject.transform.localScale = scale;
	}
	
	void Awake()
	{
		AllowHiddenByDistance = false;
		AllowCreatePrefab = true;
		Priority = 50;
	}
}
