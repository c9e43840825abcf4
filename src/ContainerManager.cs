/*
 * Owns the lobby's battle container boxes and starts container gacha loads. Awake starts a
 * coroutine that waits for the static RootObj, attaches a ContainerBox to each numbered container
 * object it finds, and then waits for the owner profile to fill the first four slots. Update
 * drives every box's countdown. Reload and DebugSetContainer apply fresh data through
 * SetContainerData. ContainerOpen is also the entry point used by SupportContainerBox.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ContainerManager : SingletonByMonoBehaviour<ContainerManager> 
{
	public enum ContainerType
	{
		Support = 0,
		Battle = 2,
	}

	[SerializeField]
	List<ContainerBox>	_ContainerList;

	[SerializeField]
	int _ContainerNum;
	public int ContainerCount
	{
		get{return _ContainerNum;}
	}

	/// <summary>
	/// Returns false while any box is UnLocking, so only one box can count down at a time. An empty
	/// list returns true.
	/// </summary>
	public bool AllowUnLocking
	{
		get
		{
			//開け終わるまではrectifyしない
			foreach(var target in _ContainerList)
			{
				if(target.IsUnLocking)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// コンテナを開ける
	/// </summary>
	/// <param name="number"></param>
	public void ContainerOpen(ContainerType type,int number)
	{
		// Each open gets a LoadJsons_GachaMain through ReAddingComponent. Support sets only
		// gacha_type (0). Battle sets gacha_type 2 and also passes the box number as
		// container_num.
		LoadJsons_GachaMain load = this.gameObject.ReAddingComponent<LoadJsons_GachaMain>();
		switch(type)
		{
		case ContainerType.Support:
			load.gacha_type = (int)type;
			break;
		case ContainerType.Battle:
			load.gacha_type = (int)type;
			load.container_num = number;
			break;
		}
	}

	[SerializeField]
	static GameObject _RootObj;
	public static GameObject RootObj
	{
		set
		{
			_RootObj = value;
		}
	}

	IEnumerator InitializeUI()
	{
		int containerCount = 1;
		// RootObj is set from outside, and the search below cannot start without it, so the
		// coroutine waits frame by frame.
		while(_RootObj == null)
		{
			yield return 0;
		}

		while(true)
		{
			// The search looks for container_01, container_02 and so on, and stops at the first
			// missing number. List position 0 therefore holds the box with Index 1.
			var container = _RootObj.FindGameObject (string.Format("container_{0:00}",containerCount));

			if(container == null)
			{
				break;
			}

			var box = container.AddComponent<ContainerBox>();
			box.Index = containerCount;
			_ContainerList.Add(box);
			containerCount++;
		}

		while(ParameterUserProfile.OwnerProfile == null)
		{
			yield return 0;
		}
		var bc = ParameterUserProfile.OwnerProfile.battleContainer;
		// Only slots 0 to 3 are filled, even if more container objects were found.
		SetContainerData(0,bc.battleContainerStatus_1,bc.battleContainer_1,bc.unlockTargetNum,bc.unlockRemainingTime );
		SetContainerData(1,bc.battleContainerStatus_2,bc.battleContainer_2,bc.unlockTargetNum,bc.unlockRemainingTime );
		SetContainerData(2,bc.battleContainerStatus_3,bc.battleContainer_3,bc.unlockTargetNum,bc.unlockRemainingTime );
		SetContainerData(3,bc.battleContainerStatus_4,bc.battleContainer_4,bc.unlockTargetNum,bc.unlockRemainingTime );
	}

	protected override void Awake()
	{
		base.Awake ();
		_ContainerList = new List<ContainerBox>();
		this.gameObject.GetComponentSafe<SupportContainerBox>();
		StartCoroutine(InitializeUI());
	}
		

	void Update()
	{
		foreach(var target in _ContainerList)
		{
			target.UpdateContainer();
		}
	}

	public void DebugSetContainer(SetBattleContainerResult ret)
	{
		SetContainerData(0,ret.battle_container_status_1,ret.battle_container_1,ret.unlock_target_num,ret.unlock_remaining_time );
		SetContainerData(1,ret.battle_container_status_2,ret.battle_container_2,ret.unlock_target_num,ret.unlock_remaining_time );
		SetContainerData(2,ret.battle_container_status_3,ret.battle_container_3,ret.unlock_target_num,ret.unlock_remaining_time );
		SetContainerData(3,ret.battle_container_status_4,ret.battle_container_4,ret.unlock_target_num,ret.unlock_remaining_time );
	}

    IEnumerator ReloadContainer()
    {
		// The coroutine runs on BackGroundFrame's object and waits until the owner profile reload
		// has finished before reading battleContainer.
		while (!LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload())
        {
            yield return 0;
        } 
      	BattleContainerData bc = ParameterUserProfile.OwnerProfile.battleContainer;
        SetContainerData(0, bc.battleContainerStatus_1, bc.battleContainer_1, bc.unlockTargetNum, bc.unlockRemainingTime);
        SetContainerData(1, bc.battleContainerStatus_2, bc.battleContainer_2, bc.unlockTargetNum, bc.unlockRemainingTime);
        SetContainerData(2, bc.battleContainerStatus_3, bc.battleContainer_3, bc.unlockTargetNum, bc.unlockRemainingTime);
        SetContainerData(3, bc.battleContainerStatus_4, bc.battleContainer_4, bc.unlockTargetNum, bc.unlockRemainingTime);

        // This removes the progress entry that Reload added, which ends the lobby's wait.
        LocationEntityBase<Lobby>.getInstance().RemoveProgressList(this.gameObject);
    }
    public void Reload()
    {
        LocationEntityBase<Lobby>.getInstance().AddProgressList(this.gameObject);
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(ReloadContainer());
    }

	void SetContainerData(int index,int state,int id,int target,int time)
	{
		// An id of 0 leaves the slot untouched, as does an index past the list. unlockTargetNum is
		// 1-based: with a target of 2, index 1 gets the server time. Other slots with state 1
		// become openable (time 0), and the rest lock with 60 seconds, shown as "1分".
		if(id == 0){return;}
		if(_ContainerList.Count <= index){return;}
		if(target == (index+1))
		{
			_ContainerList[index].SetContainer(id,time);
		}
		else if(state == 1)
		{
			_ContainerList[index].SetContainer(id,0);
		}
		else
		{
			_ContainerList[index].SetContainer(id,60);
		}
	}
}
