using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Location holding the owner's profile: it loads LoadJsons_OwnerProfile at boot and reloads it
/// on request. LoadJsons_OwnerProfile copies the achievements and the owned items here.
/// </summary>
public class OwnerProfileManager : Lobby_Basic<OwnerProfileManager>
{
	/// <summary>
	/// What a reload asks the server for: everything, or the profile without the achievements or
	/// without the item list (the copies kept here then stay as they are).
	/// </summary>
	public enum reloadtype
	{
		allreload,
		ownerprofile_noachive,
		ownerprofile_noitem,
	}

	/// <summary>Master id of the repair item (the one APEvent_Lobby spends as recover_itemid).</summary>
	public static int recovery_itemid = 1;
	/// <summary>Master id of the item that recovers event battle points.</summary>
	public static int bp_recovery_itemid = 2;

	/// <summary>Achievement codes the owner has reached.</summary>
	public string[] achieveStates;
	/// <summary>Items the owner has.</summary>
	public List<GetItemUserData> userItemList;

	/// <summary>
	/// The owner's items, or null before the location and its profile exist.
	/// </summary>
	public static List<GetItemUserData> itemList
	{
		get { return getInstance() ? getInstance().userItemList : null; }
	}

	/// <summary>Owned repair items, or null when none are held.</summary>
	public GetItemUserData UserRecoveryItem { get { return findItem(recovery_itemid); } }

	/// <summary>Owned battle point recovery items, or null when none are held.</summary>
	public GetItemUserData UserBPRecoveryItem { get { return findItem(bp_recovery_itemid); } }

	GetItemUserData findItem(int mstId)
	{
		return userItemList == null ? null : userItemList.Find(c => c.mstId == mstId && c.num > 0);
	}

	#region Load
	protected override ILoadStreamUserCollection<OwnerProfileManager> getLSUserCollectionClass()
	{
		return collection as ILoadStreamUserCollection<OwnerProfileManager>;
	}

	private object _collection = null;
	private object collection
	{
		get
		{
			return _collection ??
				   (_collection = new LSUser_OwnerProfileManager<OwnerProfileManager>() { gameObject = getInstance().gameObject });
		}
	}

	/// <summary>
	/// True once the profile loader on this location has finished (also when there is none).
	/// </summary>
	public bool isFinishReload()
	{
		LoadJsons_OwnerProfile loader = GetComponent<LoadJsons_OwnerProfile>();
		return loader == null || loader.isLoaded();
	}

	/// <summary>
	/// Reloads the profile with a fresh loader. The mission-clear notice of this load waits until
	/// LoadJsons_OwnerProfile.ReleaseFlag (the next banner list load). Poll isFinishReload.
	/// </summary>
	public static void Reload(reloadtype type)
	{
		Reload(type, false);
	}

	/// <summary>
	/// Reloads everything and lets the mission-clear notice of this load show at once.
	/// </summary>
	public static void ReloadWithMissionFlagSet()
	{
		Reload(reloadtype.allreload, true);
	}

	static void Reload(reloadtype type, bool missionFlag)
	{
		if (!getInstance())
			return;

		LoadJsons_OwnerProfile loader = getInstance().gameObject.ReAddingComponent<LoadJsons_OwnerProfile>();
		loader.achieve_state_off = (type == reloadtype.ownerprofile_noachive);
		loader.item_list_off = (type == reloadtype.ownerprofile_noitem);
		loader.mission_flag = missionFlag;
	}
	#endregion
}

public class LSUser_OwnerProfileManager<T> : ILoadStreamUserCollection<T>
{
	/// <summary>
	/// The owner's profile is the one loader of this location.
	/// </summary>
	public override Type[] List()
	{
		return new Type[]
		{
			typeof(LoadJsons_OwnerProfile),
		};
	}
}
