/*
 * Plays one container opening animation and its sounds, on the prefab chosen by
 * GachaResult.GachaAnimStart. SetReceiver must run before the open starts: it stores the receiver
 * and picks the sound timing list by containerType. After AninStart_OPEN, each Update advances a
 * timer and plays due sounds by calling the listed method names through SendMessage. Once the
 * effect animator has left the state captured at open and played it to 1.2 of its length, the
 * receiver is told once through GachaAnimEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaResultAnim : MonoBehaviour
{ 
	/// <summary>
	/// One timed sound: the seconds after the open starts, and the name of a method on this object
	/// to call.
	/// </summary>
	public class SE_TABLE
	{
		public float m_timing;
		public string m_funcName;
		public SE_TABLE(float v1, string v2)
		{
			m_timing = v1;
			m_funcName = v2;
		}
	}
    private GachaResult gachaResult;

	public List<SE_TABLE> m_SeTable;
	/// <summary>
	/// Position of the next sound to play in m_SeTable; reset to 0 by AninStart_OPEN.
	/// </summary>
	public int m_SeTableIndex;

	/// <summary>
	/// Indexed directly by containerType, so entry 0 is empty and entries 1 to 6 match types 1 to
	/// 6. Entries are checked in list order, at most one per frame, so they are listed in rising
	/// time.
	/// </summary>
	public readonly List<SE_TABLE>[] m_SeTableList = new List<SE_TABLE>[] {
		new List<SE_TABLE>(),
		new List<SE_TABLE>() { new SE_TABLE( 1.5f,"SE_Container_A01" ) , new SE_TABLE( 2.5f,"SE_Container_A02") },
		new List<SE_TABLE>() { new SE_TABLE( 1.5f,"SE_Container_A01" ) , new SE_TABLE( 2.5f,"SE_Container_A02") },
		new List<SE_TABLE>(){ new SE_TABLE( 0.5f,"SE_Container_B01" ) , new SE_TABLE( 1.8f,"SE_Container_B02"), new SE_TABLE( 3.0f,"SE_Container_B03"),new SE_TABLE( 4.0f,"SE_Container_GAS")},
		new List<SE_TABLE>(){ new SE_TABLE( 0.5f,"SE_Container_B01" ) , new SE_TABLE( 1.8f,"SE_Container_B02"), new SE_TABLE( 3.0f,"SE_Container_B03"),new SE_TABLE( 4.0f,"SE_Container_GAS")},
		new List<SE_TABLE>(){ new SE_TABLE( 0.0f,"SE_Container_C01" ) , new SE_TABLE( 0.5f,"SE_Container_C02"), new SE_TABLE( 1.75f,"SE_Container_C03"),new SE_TABLE( 2.75f,"SE_Container_C04")},
		new List<SE_TABLE>(){ new SE_TABLE( 0.5f,"SE_Container_D01" ) , new SE_TABLE( 0.7f,"SE_Container_GAS"), new SE_TABLE( 1.0f,"SE_Container_D02"),new SE_TABLE( 2.0f,"SE_Container_D03"),new SE_TABLE( 2.5f,"SE_Container_D04")}
	};
	
	public void SetReceiver(GachaResult root, GachaSettingData _gachaMainSetting)
	{
        gachaResult = root;
		m_SeTable = m_SeTableList[_gachaMainSetting.containerType];
	}

	internal void AnimStart()
	{
		UnityEngine.Debug.Log("AnimStart");
		AninStart_OPEN();
	}
	/// <summary>
	/// Passes the value to the animator's "unlock" float before the open starts.
	/// </summary>
	internal void AnimNumSet(float num)
	{
		Debug.Log("AnimNumSet :{0}", new object[]{num});
		AninStart_NumSet(num);
	}
	
	#region variable
	/// <summary>
	/// エフェクトのアニメーター
	/// </summary>
	Animator m_Effect_Animator
	{
		get{return m_Effect_Animatorpri;}
		set{m_Effect_Animatorpri=value;}
	}
	Animator m_Effect_Animatorpri=null;
		
	/// <summary>
	/// アニメーションが終了しているか
	/// </summary>
	public bool m_AnimEnd
	{
		get{return m_AnimEndPri;}
		private set{m_AnimEndPri=value;}
	}
	bool m_AnimEndPri=false;
	
	/// <summary>
	/// 開くアニメーションを開始したか
	/// </summary>
	public bool m_AnimOpen
	{
		get{return m_AnimOpenPri;}
		private set{m_AnimOpenPri=value;}
	}
	bool m_AnimOpenPri=false;
	
	float m_AnimTimer=0.0f;
	
	/// <summary>
	/// アニメーションの開始フラグ
	/// </summary>
	bool m_AnimStart=false;		
	
	/// <summary>
	/// アニメーション状態情報
	/// </summary>
	public AnimatorStateInfo m_Anim
	{
		get{return m_AnimPri;}
		private set{m_AnimPri=value;}
	}
	AnimatorStateInfo m_AnimPri;	
	#endregion
	
	#region function

	void Awake()
	{
		m_Effect_Animator = gameObject.GetComponentInChildren<Animator>();	// エフェクトの取得
		// This state is replaced by the one captured when the open starts, which is the one Update
		// compares against.
		m_Anim=m_Effect_Animator.GetCurrentAnimatorStateInfo(0);
	}
	
	void Update()
	{
		SE_Table();
		
		if(!m_AnimStart)
		{
			return;
		}
		
		// Ends the drama once the animator is in a different state than at open time and that
		// state has played to 1.2 of its length.
		AnimatorStateInfo anim = m_Anim;		//退避
		if(anim.fullPathHash != m_Effect_Animator.GetCurrentAnimatorStateInfo(0).fullPathHash)
		{
			if(m_Effect_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >=1.2f)
			{
				OnDramaSkip();
			}
		}
	}
	void SE_Table()
	{
		if(!m_AnimStart)
		{
			return;
		}
		// Stops once every sound in the list has played.
		if(m_SeTable.Count <=m_SeTableIndex)
		{
			return;
		}
		m_AnimTimer+=Time.deltaTime;
		// At most one sound fires per frame; with entries at 0.0 and 0.5 and a first frame of 0.6
		// s, the first plays then and the second on the next frame.
		if(m_SeTable[m_SeTableIndex].m_timing <=m_AnimTimer)
		{
			SendMessage(m_SeTable[m_SeTableIndex].m_funcName);
			m_SeTableIndex++;
		}
	}
	
	/// <summary>
	/// ドラマをスキップされたときの終了判定
	/// </summary>
	void OnDramaSkip()
	{
		OnDramaEnd();
	}
	/// <summary>
	/// ドラマが終了アニメーション終了したときの終了判定
	/// </summary>
	void OnDramaEnd()
	{
		// Update keeps reaching this every frame after the end, so the flag lets the receiver hear
		// of it only once.
		if(!m_AnimEnd)
		{
			gachaResult.GachaAnimEnd();								// レシーバーにアニメが終了したことをしらせる
			m_AnimEnd=true;
		}
	}
	
	public void AninStart_OPEN()
	{
		// Ignored once started, so the timer and sound index reset only on the first open.
		if(m_AnimStart)
		{
			return;
		}
		m_Effect_Animator.SetBool("open",true);				// アニメーション開始
		m_AnimOpen=true;
		m_Anim=m_Effect_Animator.GetCurrentAnimatorStateInfo(0);	// 状態情報
		m_AnimStart=true;										// アニメーション開始
		m_AnimTimer = 0.0f;
		m_SeTableIndex = 0;
	}
	
	
	
	public void AninStart_NumSet(float num)
	{
		if(m_AnimStart)
		{
			return;
		}
		// Values above 1 are clamped to 1 and lower ones pass through; the call does nothing after
		// the open has started.
		if(num>1.0f)
		{
			num = 1.0f;
		}
		m_Effect_Animator.SetFloat("unlock",num);				// アニメーション開始
	}
	
	public void	Destroy()
	{
		// Destroys the whole container object, not just this component.
		Destroy(this.gameObject);
	}
	#endregion
	
	#region SE
	/// <summary>
	/// Each SE method is called by name from the sound tables through SendMessage, so renaming one
	/// breaks the table entries that use it.
	/// </summary>
	public void SE_Container_GAS()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_GAS_BLOW", "SE_Default");
	}
	
	public void SE_Container_A01()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_A01_SD2", "SE_Default");
	}
	
	public void SE_Container_A02()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_A02_SD2", "SE_Default");
	}
	
	public void SE_Container_A03()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_A03_SD2", "SE_Default");
	}
	
	public void SE_Container_A04()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_A04_SD2", "SE_Default");
	}
	
	public void SE_Container_B01()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_B01_SD2", "SE_Default");
	}
	
	public void SE_Container_B02()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_B02_SD2", "SE_Default");
	}
	
	public void SE_Container_B03()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_B03_SD2", "SE_Default");
	}
	
	public void SE_Container_B04()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_B04_SD2", "SE_Default");
	}
	
	public void SE_Container_C01()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_C01_SD2", "SE_Default");
	}
	
	public void SE_Container_C02()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_C02_SD2", "SE_Default");
	}
	
	public void SE_Container_C03()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_C03_SD2", "SE_Default");
	}
	
	public void SE_Container_C04()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_C04_SD2", "SE_Default");
	}
	
	public void SE_Container_D01()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_D01_SD2", "SE_Default");
	}
	
	public void SE_Container_D02()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_D02_SD2", "SE_Default");
	}
	
	public void SE_Container_D03()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_D03_SD2", "SE_Default");
	}
	
	public void SE_Container_D04()
	{
		SystemBase<AudioManager2>.Instance.ReqSE("CONTAINER_D04_SD2", "SE_Default");
	}
	#endregion
}
