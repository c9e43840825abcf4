/*
 * Caches the notice/Label UILabel on Awake and, on every enable, shows the owner profile's pending
 * friend request count in it.
 */
using UnityEngine;

public class FriendNoticeController : SystemBase<FriendNoticeController> 
{
	UILabel mNoticeNum;

	void Awake()
	{
		var trans = transform.Find("notice/Label");
		
		if(trans != null)
		{
			mNoticeNum = trans.GetComponent<UILabel>();
		}
	}

	void OnEnable()
	{
		if(mNoticeNum != null)
		{
			mNoticeNum.text = string.Format("{0}",ParameterUserProfile.OwnerProfile.requestFriendsNum);
		}
	}

}
