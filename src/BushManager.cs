/*
 * Keeps a per-character count of overlapping bush triggers and applies the player's view inside a
 * bush. Awake sizes the count list and attaches a BushController to every child renderer. Those
 * controllers call the Telmerio hit and release methods, which report only the 0-to-1 and
 * back-to-0 transitions. While the player's character is inside, the camera vignette is
 * strengthened and all bush renderers are switched off. Update undoes or reapplies this around
 * pauses in the main battle phase and at battle end.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;


public class BushManager : SingletonByMonoBehaviour<BushManager>
{
	/// <summary>
	/// Found lazily on the main camera by either screen method. The first lookup also stores the
	/// camera's own intensity in _Vignetting so release can restore it: an intensity of 0.2 becomes
	/// 0.8 inside a bush and returns to 0.2 on release.
	/// </summary>
	private UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration _ImageEffects;

	private float _Vignetting;
	private List<Renderer> _RendererList;

	private static readonly float _PlayerHitVignetting = 0.8f;
	[SerializeField]
	private bool _IsPlayerHitWithBush;
	/// <summary>
	/// Marks that the bush view was lifted for a pause, so Update can reapply it once the main
	/// battle phase returns.
	/// </summary>
	[SerializeField]
	private bool _OldIsPlayerhitWithBush;

	/// <summary>
	/// プレイヤーの機体とヒットしているかどうかのプロパティ
	/// </summary>
	public bool IsPlayerHitWithBush {
		get {
			return _IsPlayerHitWithBush;
		}
	}

	/// <summary>
	/// 草との当たり判定時の画面処理	
	/// </summary>
	public void PlayerHitWithBush()
	{
		if( FieldInterface.getInstance() == null )
		{
			return;
		}
		if( FieldInterface.getInstance().MainCamera == null )
		{
			return;
		}

		if( _ImageEffects == null )
		{
			_ImageEffects = FieldInterface.getInstance().MainCamera.GetComponent< VignetteAndChromaticAberration >();
			_Vignetting = _ImageEffects.intensity;
		}
		
		_ImageEffects.intensity = _PlayerHitVignetting;
		_ImageEffects.paleness = 0.3f;

		for( int i = 0; i < _RendererList.Count; ++i )
		{
			if( _RendererList[ i ] == null )
			{
				continue;
			}
			_RendererList[ i ].enabled = false;
		}
	}

	/// <summary>
	/// 草との当たり判定・リリース時の画面処理	
	/// </summary>
	public void PlayerReleaseWithBush()
	{
		if( FieldInterface.getInstance() == null )
		{
			return;
		}
		if( FieldInterface.getInstance().MainCamera == null )
		{
			return;
		}

		if( _ImageEffects == null )
		{
			_ImageEffects = FieldInterface.getInstance().MainCamera.GetComponent< VignetteAndChromaticAberration >();
			_Vignetting = _ImageEffects.intensity;
		}
		
		_ImageEffects.intensity = _Vignetting;
		_ImageEffects.paleness = 0f;

		for( int i = 0; i < _RendererList.Count; ++i )
		{
			if( _RendererList[ i ] == null )
			{
				continue;
			}
			_RendererList[ i ].enabled = true;
		}
	}

	/// <summary>
	/// プレイヤーへの通信時にリリースを呼ぶようにする
	/// </summary>
	public void ReleaseWithBush( PlayerCore _core )
	{
		// Forces the count to zero whatever the overlap, unlike TelmerioReleaseWithBush.
		TelmerioReleaseWithBushByReturn( (int)_core.UniqueID );

		_core.ClrChrFlag( ChrDefine.Flag.HideMask );

		if( _core.IsPlayer == true )
		{
			PlayerReleaseWithBush();
			// 自機に更新されている場合、他機を更新する
			PlayerCore[] PCArray = ObjectPlayer.Instance.GetPlayerList();
			for( int i = 0; i < PCArray.Length; ++i )
			{
				if( PCArray[ i ] == null )
				{
					continue;
				}
				if( PCArray[ i ].CheckChrFlag( ChrDefine.Flag.DeathMask ) == true )
				{
					continue;
				}
				if( PCArray[ i ].UniqueID == _core.UniqueID )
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
			_core.CreateShadowEffect();
			_core.Show();
		}
	}

	/// <summary>
	/// 草との当たり判定
	/// </summary>
	public bool TelmerioHitWithBush( int id )
	{
		// Ids at or past the list size are ignored and report false. Example: entering two
		// overlapping bushes counts 1 then 2, returning true then false, so only the first entry
		// hides the character.
		if( _BushHitCount.Count <= id )
		{
			return false;
		}

		_BushHitCount[ id ]++;

		if( _BushHitCount[ id ] == 1 )
		{
			if( id == (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID )
			{
				_IsPlayerHitWithBush = true;
			}			
			return true;
		}
		return false;
	}

	/// <summary>
	/// 草から離れた通知
	/// </summary>
	/// <param name="id">Identifier.</param>
	public bool TelmerioReleaseWithBush( int id )
	{
		// Out-of-range ids report true so callers still unhide. Counts go from 2 to 1 (false),
		// then 1 to 0 (true). An extra exit at 0 drops to -1, is clamped back to 0 and reports
		// true again.
		if( _BushHitCount.Count <= id )
		{
			return true;
		}
		_BushHitCount[ id ]--;
		if( _BushHitCount[ id ] <= 0 )
		{
			_BushHitCount[ id ] = 0;
			if( id == (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID )
			{
				_IsPlayerHitWithBush = false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// 草から離れた通知
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void TelmerioReleaseWithBushByReturn( int id )
	{
		if( _BushHitCount.Count <= id )
		{
			return;
		}
		// The count was just set to zero, so the check below always passes and clears the player
		// flag when the id is the playable character's.
		_BushHitCount[ id ] = 0;
		if( _BushHitCount[ id ] <= 0 )
		{
			if( id == (int)SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID )
			{
				_IsPlayerHitWithBush = false;
			}
		}
	}

	/// <summary>
	/// 対象ユーザーの当たり判定数を取得
	/// </summary>
	public int GetBushHitCount( int id )
	{
		if( _BushHitCount.Count <= id )
		{
			return 0;
		}
		return _BushHitCount[ id ];
	}

	// ユーザー毎に草との当たり判定数を格納するリスト
	[SerializeField]
	List<int> _BushHitCount = new List<int>();

	protected override void Awake ()
	{
		base.Awake();

		_RendererList = new List<Renderer>();
		Renderer[] temp_RendererArray = this.gameObject.GetComponentsInChildren<Renderer>();
		GameObjectExtension.SetLayerRecursively( this.gameObject, "Layer3D" );	//レイヤーを設定
		for( int i = 0; i < temp_RendererArray.Length; ++i )
		{
			temp_RendererArray[ i ].gameObject.AddComponent<BushController>();
			_RendererList.Add( temp_RendererArray[ i ] );
		}

		// One slot per possible character id, so UniqueID values must stay below
		// BattleDefine._maximum_player_number to be counted.
		for( int i = 0; i < BattleDefine._maximum_player_number; ++i )		//使用ゾイドの数
		{
			_BushHitCount.Add( 0 );
		}
	}

	protected void Update()
	{
		// After battle end, the view is restored every frame while the player is still counted as
		// inside.
		if( BattleSystemManager.IsBattleFinish == true )
		{
			if( _IsPlayerHitWithBush == true )
			{
				PlayerReleaseWithBush();
			}
			return;
		}
		if( BattleProcessController.IsBattleMain == false )
		{
			// The old flag makes the restore run once per pause instead of every frame.
			if( _IsPlayerHitWithBush == true
				&& _OldIsPlayerhitWithBush == false )
			{
				_OldIsPlayerhitWithBush = true;
				PlayerReleaseWithBush();
			}
			return;
		}
		// On the first main-phase frame after such a pause, the bush view is reapplied only if the
		// player is still inside.
		if( _OldIsPlayerhitWithBush == true )
		{
			_OldIsPlayerhitWithBush = false;
			if( _IsPlayerHitWithBush == false )
			{
				return;
			}
			PlayerHitWithBush();
		}
	}
}
