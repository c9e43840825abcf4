/*
 * Hides and reveals characters as they move through bush triggers, and routes presses on a hidden
 * player character. Enter and exit first ask BushManager whether the character's overlap count
 * crossed between zero and one, so only the first entry and the last exit set or clear HideMask.
 * When the player's own character changes state, every other living hidden character is revealed
 * or hidden again. Another character is hidden on entry only while the player is outside all
 * bushes.
 */
using System;
using UnityEngine;

public class BushController : MonoBehaviour
{
	public BushController()
	{

	}
	public void OnTriggerExit( Collider other )
	{
		PlayerCore core = other.gameObject.GetComponent< PlayerCore >();
		if( core == null )
		{
			return;
		}

		// An id outside the count list is treated as fully released, so the flag is still cleared.
		if( BushManager.Instance.TelmerioReleaseWithBush( (int)core.UniqueID ) == false )
		{
			return;
		}

		core.ClrChrFlag( ChrDefine.Flag.HideMask );

		if( core.IsPlayer == true )
		{
			BushManager.Instance.PlayerReleaseWithBush();
			// 自機に更新されている場合、他機を更新する
			PlayerCore[] PCArray = ObjectPlayer.Instance.GetPlayerList();
			for( int i = 0; i < PCArray.Length; ++i )
			{
				if( PCArray[ i ].CheckChrFlag( ChrDefine.Flag.DeathMask ) == true )
				{
					continue;
				}
				if( PCArray[ i ].UniqueID == core.UniqueID )
				{
					continue;
				}
				if( PCArray[ i ].CheckChrFlag( ChrDefine.Flag.HideMask ) == true )
				{
					if( PCArray[ i ].IsShow == true )
					{
						PCArray[ i ].DestroyShadowEffect();		//シャドウ消して
						PCArray[ i ].Hide();			//違うチームなら非表示にして
					}
				}
			}
		}
		else
		{
			core.CreateShadowEffect();
			core.Show();
		}
	}


	public void OnTriggerEnter( Collider other )
	{

		PlayerCore core = other.gameObject.GetComponent< PlayerCore >();
		if( core == null )
		{
			return;
		}

		if( BushManager.Instance.TelmerioHitWithBush( (int)core.UniqueID ) == false )
		{
			return;
		}
		core.SetChrFlag( ChrDefine.Flag.HideMask );

		if( core.IsPlayer == true )
		{
			BushManager.Instance.PlayerHitWithBush();
			// 自機に更新されている場合、他機を更新する
			PlayerCore[] PCArray = ObjectPlayer.Instance.GetPlayerList();
			for( int i = 0; i < PCArray.Length; ++i )
			{
				if( PCArray[ i ].CheckChrFlag( ChrDefine.Flag.DeathMask ) == true )
				{
					continue;
				}
				if( PCArray[ i ].UniqueID == core.UniqueID )
				{
					continue;
				}

				if( PCArray[ i ].CheckChrFlag( ChrDefine.Flag.HideMask ) == true )
				{
					if( PCArray[ i ].IsShow == false )
					{
						PCArray[ i ].CreateShadowEffect();		//シャドウを付けて
						PCArray[ i ].Show();		//表示
					}
				}
			}
		}
		else
		{
			//自機が草むらにいるかどうかを判定
			if( ObjectPlayer.Instance.PlayableChar.CheckChrFlag( ChrDefine.Flag.HideMask ) == true )
			{
				return;
			}
			core.DestroyShadowEffect();		//シャドウ消して
			core.Hide();		//非表示
		}
	}

	/// <summary>
	/// Casts through every collider under the pointer, and the first PlayerCore in the hit array
	/// ends the search. Only the player's own character, and only while hidden, receives the press
	/// or release. A release that hits no PlayerCore is passed to the player's character with true.
	/// </summary>
	public void OnPress( bool _press )
	{
		if( BattleProcessController.IsBattleMain == false )
		{
			return;
		}
		Ray r = FieldInterface.getInstance().MainCamera.ScreenPointToRay( Input.mousePosition );
		RaycastHit[] rs = Physics.RaycastAll(r, Mathf.Infinity);

		for( int i = 0; i < rs.Length; i++ )
		{
			PlayerCore core = rs[i].collider.gameObject.GetComponent<PlayerCore>();
			if( core != null )
			{
				if( ObjectPlayer.Instance.PlayableChar.Equals( core ) )
				{
					if( core.CheckChrFlag( ChrDefine.Flag.HideMask ) == false )
					{
						return;
					}
					if( _press == true )
					{
						core.OnPressMethod();
					}
					else
					{
						core.OnReleseMethod( false );
					}
				}
				return;
			}
		}

		if( _press == false && ObjectPlayer.Instance.PlayableChar != null )
		{
			ObjectPlayer.Instance.PlayableChar.OnReleseMethod( true );
		}
	}
}
