/*
 * Tracks idle-time statistics for a battle. UpdateControlTime measures the real time since its
 * previous call, keeps the largest gap rounded up, and counts gaps at or above a threshold;
 * returns from application pause are counted as well. Start attaches a loader whose callback
 * stores the threshold; until it arrives the threshold is 99999999, so a gap counts only if it is
 * at least that many seconds. The static accessors and methods do nothing or return 0 when no
 * instance exists. SendViolationData takes one last measurement and then adds the sender
 * component, while ResetStats restarts the clock and zeroes the counters but keeps the threshold.
 */
using UnityEngine;

public class BattleViolationStats : SingletonByMonoBehaviour<BattleViolationStats>
{
	/// <summary>
	/// Starts at 0, so without ResetStats the first measured gap runs from application startup.
	/// </summary>
	private float _LastControlTime = 0f;
	private MyUtility.CryptInt _MaxStandingTime = new MyUtility.CryptInt(0);
	private MyUtility.CryptInt _StandingViolationCount = new MyUtility.CryptInt(0);
	private MyUtility.CryptInt _SuspendCount = new MyUtility.CryptInt(0);
	private int _StangingViolationTime = 99999999;

	public static int MaxStandingTime
	{
		get
		{
			if(SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
			{
				return 0;
			}
			return SingletonByMonoBehaviour<BattleViolationStats>.Instance._MaxStandingTime.Param;
		}
	}

	public static int StandingViolationCount
	{
		get
		{
			if(SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
			{
				return 0;
			}
			return SingletonByMonoBehaviour<BattleViolationStats>.Instance._StandingViolationCount.Param;
		}
	}


	public static int SuspendCount
	{
		get
		{
			if (SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
			{
				return 0;
			}
			return SingletonByMonoBehaviour<BattleViolationStats>.Instance._SuspendCount.Param;
		}
	}

	public static int StangingViolationTime
	{
		get
		{
			if (SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
			{
				return 0;
			}
			return SingletonByMonoBehaviour<BattleViolationStats>.Instance._StangingViolationTime;
		}
	}


	private void Start()
	{
		LoadJsons_BattleViolation loader = gameObject.ReAddingComponent<LoadJsons_BattleViolation>();
		loader.OnLoaded = SetInadvertentData;
	}

	private void OnApplicationPause(bool pause)
	{
		if(pause == false)
		{
			// Only a resume (pause == false) is counted, not the pause itself.
			_SuspendCount.Param ++;
		}
	}

	/// <summary>
	/// A null result leaves the previous threshold in place.
	/// </summary>
	private void SetInadvertentData(BattleViolationData data)
	{
		if(data == null)
		{
			return;
		}

		_StangingViolationTime = data.StangingViolationTime;
	}

	/// <summary>
	/// コントロール値の更新
	/// </summary>
	public static void UpdateControlTime()
	{
		if(SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
		{
			return;
		}

		float diffTime = Time.realtimeSinceStartup - SingletonByMonoBehaviour<BattleViolationStats>.Instance._LastControlTime;

		// The stamp is moved before the checks, so every call starts a new gap whether or not it
		// is counted.
		SingletonByMonoBehaviour<BattleViolationStats>.Instance._LastControlTime =  Time.realtimeSinceStartup;

		if (SingletonByMonoBehaviour<BattleViolationStats>.Instance._MaxStandingTime.Param < diffTime)
		{
			// Example: last stamp 10.0 and now 13.4 give a gap of 3.4; with a stored max of 3, 3 <
			// 3.4 sets it to CeilToInt(3.4) = 4. Because the max is rounded up, a later gap of 3.8
			// leaves it at 4.
			SingletonByMonoBehaviour<BattleViolationStats>.Instance._MaxStandingTime.Param = Mathf.CeilToInt(diffTime);
		}

		// Inclusive comparison: with a threshold of 3, a gap of exactly 3.0 is counted.
		if (SingletonByMonoBehaviour<BattleViolationStats>.Instance._StangingViolationTime <= diffTime)
		{
			SingletonByMonoBehaviour<BattleViolationStats>.Instance._StandingViolationCount.Param++;
		}
	}

	/// <summary>
	/// 戦闘終了時に呼ばれ、計測した不審な行為を報告する。
	/// </summary>
	public static void SendViolationData()
	{
		if(SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
		{
			return;
		}

		// 最終報告
		UpdateControlTime();

		// 報告
		SingletonByMonoBehaviour<BattleViolationStats>.Instance.ReAddingComponent<LoadJsons_SendViolationStats>();
	}

	// スタック情報のリセット
	public static void ResetStats()
	{
		if(SingletonByMonoBehaviour<BattleViolationStats>.HasInstance() == false)
		{
			return;
		}

		// Restarting the stamp here keeps time spent before the reset out of the first measured
		// gap.
		SingletonByMonoBehaviour<BattleViolationStats>.Instance._LastControlTime = Time.realtimeSinceStartup;
		SingletonByMonoBehaviour<BattleViolationStats>.Instance._MaxStandingTime.Param = 0;
		SingletonByMonoBehaviour<BattleViolationStats>.Instance._StandingViolationCount.Param = 0;
		SingletonByMonoBehaviour<BattleViolationStats>.Instance._SuspendCount.Param = 0;
	}
}
