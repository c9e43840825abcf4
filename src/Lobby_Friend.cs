/*
 * Friend menu lobby view that holds the twitter_message set by the invite page's tweet handler.
 */
using UnityEngine;

public class Lobby_Friend : Lobby_Basic<Lobby_Friend>
{

	public string twitter_message;

	override public void setMessageTable()
	{
	}

}
