/*
 * Page controller whose members and behaviour match OtherCatalog_Telmerio_B. Its state machine
 * moves from STATE_LOAD_ASSAT to STATE_SET_OBJECT on the first update, because IsLoadEnd is always
 * true. It reaches STATE_WAIT_USER only when OnCombineCampaign repositions the grid. The static
 * Instance is claimed in OnEnable if empty, overwritten in startControll and cleared in
 * destroyControll.
 */
using UnityEngine;
using System.Collections.Generic;

public class OtherCatalog_UpMaterial : UIControllBase
{
	public static OtherCatalog_UpMaterial Instance { get; private set; }

	public UISprite bgBase { get; private set; }

	//ページコントロールの状態
	private enum STATE_enum
	{
		STATE_LOAD_ASSAT,		//ロード中
		STATE_SET_OBJECT,		//オブジェクトをセット
		STATE_WAIT_USER,		//ユーザーの入力待ち
		
		STATE_END,				//お終い
	}

	//現在の状態
	private STATE_enum m_state = STATE_enum.STATE_LOAD_ASSAT;

	//グリッド
	private UIGrid		m_GridObj;

	//	ロード終了
	public bool IsLoadEnd
	{
		get
		{
			return (true);
		}
	}

	//	コンポーネントを接続
	private void Attach_Grid( VALVORIASendMessageTelegram arg )
	{
		Debug.Log("Attach_Grid");
		// The grid is found among the children of the message argument's GameObject;
		// OnCombineCampaign depends on this having run.
		m_GridObj = arg.gameObject.GetComponentInChildren<UIGrid>();
	}

	//	リフレッシュ
	private void OnEnable()
	{
		//状態を再設定
		m_state		= STATE_enum.STATE_LOAD_ASSAT;

		if( Instance == null )
		{
			Instance = this;
		}
	}

	//	マトリクスを再計算
	private void OnCombineCampaign( List<userTitleList> value )
	{
		//	再配置
		m_GridObj.Reposition();

		// STATE_WAIT_USER is reached only through this method; updateControll itself never sets
		// it.
		m_state = STATE_enum.STATE_WAIT_USER;
	}


	//	覚醒
	protected override void awakeControll()
	{
		bgBase	 = getWidget<UISprite>("bg_base");
	}

	//	開始
	protected override void startControll()
	{
		Instance = this;
	}

	//	更新
	protected override void updateControll()
	{
		switch( m_state )
		{
		case STATE_enum.STATE_LOAD_ASSAT:
		{
			if( IsLoadEnd )
			{
				m_state = STATE_enum.STATE_SET_OBJECT;
			}
			break;
		}
		case STATE_enum.STATE_SET_OBJECT:
		{
			break;
		}
		case STATE_enum.STATE_WAIT_USER:
		{
			break;
		}
		default:
		{
			break;
		}
		}
	}

	//	キャンセル時の処理
	protected override void destroyControll()
	{
		Instance = null;
	}

}
