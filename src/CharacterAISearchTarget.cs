/*
 * Chooses what this character attacks by writing MasterPlayerCore.AttackTarget each frame.
 * SearchTelmerio runs first and looks for the nearest hostile player within a fixed range of 10.
 * SearchBase then looks for the nearest hostile base within SearchRad, but only while no player is
 * locked. The two bool fields record which kind of target is held, and while one is held the
 * character turns to face it. A new player lock clears the base lock, so players take priority
 * over bases.
 */
using UnityEngine;

public class CharacterAISearchTarget : CharacterAIBase
{
	private const uint LostTargetFlags		= 2490886u;
	private const uint SearchExcludeFlags	= 2228742u;
	private const uint WallFlag				= 262144u;
	private const uint InvalidBaseFlags		= 2097158u;

	/*----------------------------------------------------
		public methods
	----------------------------------------------------*/
	public override void UpdateMain()
	{
		SearchTelmerio();
		SearchBase();
	}

	private void SearchTelmerio()
	{
		if(mTargetPlayer)
		{
			//目標にしてた相手が死んどったら探す
			if(MasterPlayerCore.AttackTarget.CheckChrFlag(LostTargetFlags) 
			   && !MasterPlayerCore.CheckChrFlag(LostTargetFlags))
			{
				mTargetPlayer = false;
				MasterPlayerCore.AttackTarget = null;
			}

			// 戦闘対象がレンジ外なら
			if(!FindRangeInTargetController.IsTargetInRange(transform.position, MasterPlayerCore.AttackTarget, 10.0f))
			{
				mTargetPlayer = false;
				MasterPlayerCore.AttackTarget = null;
			}

			if(mTargetPlayer)
			{
				transform.LookAt(MasterPlayerCore.AttackTarget.transform);
				// Zeroing X and Z after LookAt keeps only the yaw, so a height difference never
				// tilts the character.
				transform.SetEulerAnglesX(0);
				transform.SetEulerAnglesZ(0);
			}
		}
		else
		{
			// Returns true for a candidate carrying SearchExcludeFlags, and for a WallFlag
			// candidate unless this character also has WallFlag.
			System.Func<CharacterCore, bool> FuncDiscoveryCheck = (CharacterCore player)=>
			{
				// ターゲットが死亡している場合は対象外。
				if (player.CheckChrFlag(SearchExcludeFlags))	{	return true;	}
				if (player.CheckChrFlag(WallFlag))
				{
					if (MasterPlayerCore.CheckChrFlag(WallFlag))	{ return false; }
					return true;
				}
				return false;
			};
			// Position and Range are set before the search, because FindNearestTargetInRange is
			// given neither as an argument.
			FindRangeInTargetController.Position = transform.position;
			FindRangeInTargetController.Range = 10.0f;

			CharacterCore target = null;
			if (FindRangeInTargetController.FindNearestTargetInRange(
				ref target,
				SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(MasterPlayerCore.HostileTeam),FuncDiscoveryCheck))
			{
				// 射程範囲内なので敵を設定
				MasterPlayerCore.AttackTarget = target;

				if (target != null)
				{
					// 検知したフラグを設定
					mTargetPlayer = true;
					mTargetBase = false;
				}
			}
		}
	}

	private void SearchBase()
	{
		//ゾイドが見つかっていたら探さない
		if(mTargetPlayer)	{	return ;}

		if(mTargetBase)
		{
			if(!MasterPlayerCore.AttackTarget.IsDeath)
			{
				transform.LookAt(MasterPlayerCore.AttackTarget.transform);
				transform.SetEulerAnglesX(0);
				transform.SetEulerAnglesZ(0);
			}
			else
			{
				mTargetBase = false;
				MasterPlayerCore.AttackTarget = null;
			}
		}
		else
		{
			FindRangeInTargetController.Position = transform.position;
			FindRangeInTargetController.Range = MasterPlayerCore.SearchRad;
			
			BaseCommon target = null;
			if (FindRangeInTargetController.FindNearestTargetInRange(
				ref target,
				SystemBase<BaseController>.Instance.GetBaseList(MasterPlayerCore.HostileTeam)))
			{
				// 射程範囲内なので敵を設定
				MasterPlayerCore.AttackTarget = target;

				// Even a found base is rejected when it is null or has InvalidBaseFlags, which
				// leaves the character with no target.
				if (target == null 
					|| MasterPlayerCore.AttackTarget.CheckChrFlag(InvalidBaseFlags))
				{
					mTargetBase = false;
					MasterPlayerCore.AttackTarget = null;
				}
				else 
				{
					// 検知したフラグを設定
					mTargetBase = true;
				}
			}
		}
		
	}
	
	/*----------------------------------------------------
		private variables
	----------------------------------------------------*/
	[SerializeField]
	private bool			mTargetPlayer;				// プレイヤー探知
	[SerializeField]
	private bool			mTargetBase;				// 拠点探知
}
