/*
 * On destroy, puts the Lobby instance's mission type back to normal, clears MissionTypeFree and
 * MissionLinkFrom, then runs the base OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
public class Lobby_MissionList : Lobby_Basic<Lobby_MissionList>
{
	public MissionList missionlist;
	public List<UIToggle> toggleButtons = new List<UIToggle>();
	protected override void OnDestroy ()
	{
		// The reset is skipped when no Lobby instance remains.
		if(LocationEntityBase<Lobby>.getInstance())
		{
			LocationEntityBase<Lobby>.getInstance().missiontype		= MissionDetail.MissionType.normal;
			LocationEntityBase<Lobby>.getInstance().MissionTypeFree	= false;
			LocationEntityBase<Lobby>.getInstance().MissionLinkFrom	= null;
		}
		base.OnDestroy ();
	}
}
