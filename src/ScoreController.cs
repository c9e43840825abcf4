/*
 * Keeps one character's battle score: zoid and soldier kills, deaths, damage dealt, and time spent
 * supporting zoids and soldiers. Each value is held in a MyUtility crypt wrapper and read or
 * written through a plain int or float property. Start and Reset set every counter to zero. Each
 * Add and Update method does nothing once BattleScoreManager reports a finish reason, so the score
 * stops changing when the battle ends.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
	/// <summary>
	/// The crypt wrappers hold the actual values, and the public properties below read and write
	/// them through Param.
	/// </summary>
	MyUtility.CryptInt m_KillZoidCount = new MyUtility.CryptInt(0);
	MyUtility.CryptInt m_KillSoldierCount = new MyUtility.CryptInt(0);
	MyUtility.CryptInt m_DeathCount = new MyUtility.CryptInt(0);
	MyUtility.CryptInt m_GiveDamage = new MyUtility.CryptInt(0);
	MyUtility.CryptFloat m_SupportZoidTime = new MyUtility.CryptFloat(0.0f);
	MyUtility.CryptFloat m_SupportSoldierTime = new MyUtility.CryptFloat(0.0f);

	// アクセサ
	public int KillZoidCount { get{ return this.m_KillZoidCount.Param; } set{ this.m_KillZoidCount.Param = value; } }
	public int KillSoldierCount { get{ return this.m_KillSoldierCount.Param; } set{ this.m_KillSoldierCount.Param = value; } }
	public int DeathCount { get{ return this.m_DeathCount.Param; } set{ this.m_DeathCount.Param = value; } }
	public int GiveDamage { get{ return this.m_GiveDamage.Param; } set{ this.m_GiveDamage.Param = value; } }
	public float SupportZoidTime { get{ return this.m_SupportZoidTime.Param; } set{ this.m_SupportZoidTime.Param = value; } }
	public float SupportSoldierTime { get{ return this.m_SupportSoldierTime.Param; } set{ this.m_SupportSoldierTime.Param = value; } }

	// Use this for initialization
	void Start ()
	{
		this.Reset();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	/* ***********************************************
	 * public
	 * *********************************************** */
	public void Reset()
	{
		this.KillZoidCount = 0;
		this.KillSoldierCount = 0;
		this.DeathCount = 0;
		this.GiveDamage = 0;
		this.SupportZoidTime = 0f;
		this.SupportSoldierTime = 0f;
	}

	public void AddKillZoidCount()
	{
		// Any finish reason other than None means the battle has ended, so later kills, deaths,
		// damage and support time are not counted.
		if( BattleScoreManager.Instance.FinishReason != LoadJsons_EndBattle.FinishReason.None )
		{
			return;
		}

		this.KillZoidCount++;
	}

	public void AddKillSoldierCount()
	{
		if( BattleScoreManager.Instance.FinishReason != LoadJsons_EndBattle.FinishReason.None )
		{
			return;
		}

		this.KillSoldierCount++;
	}

	public void AddDeathCount()
	{
		if( BattleScoreManager.Instance.FinishReason != LoadJsons_EndBattle.FinishReason.None )
		{
			return;
		}

		this.DeathCount++;
	}

	public void AddGiveDamage( int damage )
	{
		if( BattleScoreManager.Instance.FinishReason != LoadJsons_EndBattle.FinishReason.None )
		{
			return;
		}

		// The damage is added exactly as given, with no clamping.
		this.GiveDamage += damage;
	}

	public void UpdateSupportZoidTime()
	{
		if( BattleScoreManager.Instance.FinishReason != LoadJsons_EndBattle.FinishReason.None )
		{
			return;
		}

		// Each call adds one battle delta time. The total is therefore the sum of the battle
		// deltas over every call made before the battle finished.
		this.SupportZoidTime += TimeController.Instance.GetBattleDeltaTime();
	}

	public void UpdateSupportSoldierTime()
	{
		if( BattleScoreManager.Instance.FinishReason != LoadJsons_EndBattle.FinishReason.None )
		{
			return;
		}

		this.SupportSoldierTime += TimeController.Instance.GetBattleDeltaTime();
	}
}
