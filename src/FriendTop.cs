/*
 * Screen controller that hooks into the UIControllBase lifecycle but does no work in any hook.
 */
using UnityEngine;

/// <summary>
/// フレンドトップ画面
/// </summary>

public class FriendTop : UIControllBase
{
	protected override void awakeControll()
	{

	}

	protected override void startControll()
	{

	}

	protected override void updateControll()
	{

	}

	protected override void destroyControll()
	{

	}
}
