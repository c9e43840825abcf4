/*
 * Builds a scrolling text summary of gacha results in a popup. On initialisation it finds the
 * scene's GachaResult, registers itself there, stops its animation and clears the notice label.
 * AddText appends one line per result, choosing a format by result type. AninStart_IN and
 * AninStart_OUT show or hide the popup and set the IN and OUT animator flags, and SetReceiver can
 * replace the GachaResult reference and hook a skip touch.
 */
using UnityEngine;
using System;

public class GachaResultDetail:UIControllBase 
{

	/// <summary>
	/// 結果表示のレシーバ
	/// </summary>
	private GachaResult gachaResult = null;
	
	/// <summary>
	/// スキップタッチ
	/// </summary>
	private UITouchResponse				gachaAnimSkip	= null;

	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator m_Animator = null;

	private UILabel m_DetailLabel_01;

	protected override void awakeControll()
	{
		m_Animator = this.gameObject.GetComponentInChildren<Animator>();
		// Expects a GachaResult in the scene; if none is found the next line throws.
		gachaResult = GameObject.FindObjectOfType<GachaResult>();
		gachaResult.SetGachaResultDetail( this ); // GachaResultに登録する
		m_Animator.SetBool( "STOP", true ); // アニメを止める
		m_DetailLabel_01 = GameObjectExtension.FindGameObject(this.gameObject, "popup_window/scroll_view/Label_notice" ).GetComponent<UILabel>();
		// Cleared here so that later AddText calls build the summary up from nothing.
		m_DetailLabel_01.text = string.Empty;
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

    /// <summary>
    /// ドラマまたはセットのスキップ
    /// </summary>
    private void OnDramaSkip()
    {
      OnDramaEnd();
    }

  /// <summary>
  /// ドラマのスキップコールバック
  /// </summary>
  private void OnDramaEnd() 
  {
  }

    public void SetReceiver(GachaResult root, UITouchResponse skipTouch )
    {
      gachaResult = root;
      gachaAnimSkip = skipTouch;
	    
      if (gachaAnimSkip != null) {
        // A touch on the skip area then calls OnDramaSkip.
        gachaAnimSkip.SetTouchAction(new System.Action(OnDramaSkip));
	    }
    }

    /// <summary>
    /// ビューのセットをする
    /// </summary>
    /// <param name="flag">表示の真偽</param>
    public void SetView( bool flag ){
	    Debug.Log( "SetView : " + flag );
	    NGUITools.SetActive(gameObject, flag);
    }

    /// <summary>
    /// アニメスタート
    /// </summary>
    public void AninStart_IN()
    {
		Debug.Log( "AninStart_IN" );
		// Plays the IN state before activating the view, then leaves IN true and OUT false.
		m_Animator.Play( "IN" );
		SetView( true );
		m_Animator.SetBool( "IN", true );
		m_Animator.SetBool( "OUT", false );
    }

    /// <summary>
    /// アニメスタート　アウト
    /// </summary>
    internal void AninStart_OUT()
    {
		Debug.Log( "AninStart_OUT" );
		// Hides the view first; the flags then read IN false, OUT true.
		SetView( false );
		m_Animator.SetBool( "IN", false );
		m_Animator.SetBool( "OUT", true );
    
    }

	/// <summary>
	/// テキスト追加
	/// </summary>
	/// <param name="addData"></param>
	internal void AddText( GachaResult.ResultData addData )
	{
		// Gold and any unlisted type share the point format, which has no space before ×: name
		// "Gold" with count 500 gives "Gold× 500" and a newline.
		switch( addData.m_type )
		{
			case GachaResult.RESULT_TYPE.TYPE_POINT: AddText_Point( addData ); break;
			case GachaResult.RESULT_TYPE.TYPE_GOLD: AddText_Point( addData ); break;
			case GachaResult.RESULT_TYPE.TYPE_EQUIP: AddText_Equip ( addData ); break;
			case GachaResult.RESULT_TYPE.TYPE_MATERIAL: AddText_Material ( addData ); break;
			case GachaResult.RESULT_TYPE.TYPE_POLOT: AddTextPilot ( addData ); break;
			case GachaResult.RESULT_TYPE.TYPE_TELMERIO: AddTextTelmerio( addData ); break;
			case GachaResult.RESULT_TYPE.TYPE_ITEM: AddTextItem( addData ); break;
			default: AddText_Point( addData ); break;
		}
	}

	/// <summary>
	/// パイロット
	/// </summary>
	/// <param name="addData"></param>
	private void AddTextPilot( GachaResult.ResultData addData )
	{
		string addText = string.Empty;
		// The localised text is split on commas and needs at least four parts whenever a flag is
		// set: part 3 is a prefix, and parts 0, 1 and 2 are the sale, synthesis and new notes. An
		// after-level of exactly 11 is passed as ★ instead of its number.
		string[] messages = Messages.get(Lobby.getInstance().transform, "GachaResultDetail.PilotResultText", addData.m_saleRarePoint, addData.m_beforeExLv, addData.m_afterExLv == 11 ? "★" : addData.m_afterExLv.ToString()).Split(',');
		if ( addData.m_isSale ) {
			addText	= "\n" + messages[3] + messages[0];
		}
		if ( addData.m_isSynthesis ) {
			addText	= "\n" + messages[3] + messages[1];
		}
		// Each check overwrites addText, so when several flags are set the last true one wins:
		// sale and new together give only the new note.
		if ( addData.m_isNew ) {
			addText	= "\n" + messages[3] + messages[2];
		}
		// With no flags set, name "A" and count 2 give "A × 2" and a newline.
		m_DetailLabel_01.text += addData.m_name + " × " + addData.m_count + addText + "\n";
	}

	/// <summary>
	/// 装備品
	/// </summary>
	/// <param name="addData"></param>
	private void AddText_Equip( GachaResult.ResultData addData )
	{
		string addText = string.Empty;
		// Same scheme as the pilot text, but the after-level is always passed as a number.
		string[] messages = Messages.get(Lobby.getInstance().transform, "GachaResultDetail.ResultText", addData.m_saleRarePoint, addData.m_beforeExLv, addData.m_afterExLv).Split(',');
		if ( addData.m_isSale ) {
			addText	= "\n" + messages[3] + messages[0];
		}
		if ( addData.m_isSynthesis ) {
			addText	= "\n" + messages[3] + messages[1];
		}
		if ( addData.m_isNew ) {
			addText	= "\n" + messages[3] + messages[2];
		}
		m_DetailLabel_01.text += addData.m_name + " × " + addData.m_count + addText + "\n";
	}

	/// <summary>
	/// 素材
	/// </summary>
	/// <param name="addData"></param>
	private void AddText_Material( GachaResult.ResultData addData )
	{
		// Material, monster and item lines carry only the name and the count.
		m_DetailLabel_01.text += addData.m_name + " × " + addData.m_count + "\n";
	}

	/// <summary>
	/// ポイント
	/// </summary>
	/// <param name="addData"></param>
	private void AddText_Point( GachaResult.ResultData addData )
	{
		m_DetailLabel_01.text += addData.m_name + "× " + addData.m_count + "\n";
	}

	/// <summary>
	/// ゾイド
	/// </summary>
	/// <param name="addData"></param>
	private void AddTextTelmerio( GachaResult.ResultData addData )
	{
		m_DetailLabel_01.text += addData.m_name + " × " + addData.m_count + "\n";
	}

	/// <summary>
	/// アイテム
	/// </summary>
	/// <param name="addData"></param>
	private void AddTextItem( GachaResult.ResultData addData )
	{
		m_DetailLabel_01.text += addData.m_name + " × " + addData.m_count + "\n";
	}
}
