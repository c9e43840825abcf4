/*
 * Base class for per-character AI. Awake caches the PlayerCore on the same GameObject and logs an
 * error if it is missing. Update calls the overridable UpdateMain only while that core exists and
 * IsDeath is false.
 */
using UnityEngine;

public class CharacterAIBase : MonoBehaviour
{
	public PlayerCore MasterPlayerCore
	{
		get{ return mMasterPlayerCore; }
		set{ mMasterPlayerCore = value; }
	}

	public virtual void UpdateMain(){}

	void Awake()
	{
		mMasterPlayerCore = gameObject.GetComponent<PlayerCore>();
		if (mMasterPlayerCore == null)
		{
			Debug.LogError("not found playercore...");
		}
	}

	void Update()
	{
		if (mMasterPlayerCore == null)
		{
			return;
		}
		
		// 死亡中なら
		if (mMasterPlayerCore.IsDeath)
		{
			return;
		}
		
		UpdateMain();
	}
	
	/*----------------------------------------------------
		private variables
	----------------------------------------------------*/
	private PlayerCore		mMasterPlayerCore;
}
