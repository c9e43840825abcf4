/*
 * Tracks elapsed seconds against an interval, either counting up to fire periodically or counting
 * down as a timer. Each call advances by one frame's delta, from TimeController's battle delta
 * when UseGameTime is true (the default), or Time.deltaTime otherwise.
 */
using UnityEngine;

[System.Serializable]
public class IntervalController
{
  [SerializeField]
  float mElapsed;
  [SerializeField]
  float mInterval;
  bool _GameTime = true;

  public float Elapsed { get { return mElapsed; }}
  public bool UseGameTime { get { return _GameTime; } set { _GameTime = value; } }

  public IntervalController() {}
  public IntervalController(float interval) { mInterval = interval; }

  public float Interval { set { mInterval = value; } }

  public bool UpdateTime(bool autoReset = true)
  {
    if (_GameTime) mElapsed += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
    else mElapsed += Time.deltaTime;

    if (mElapsed >= mInterval)
    {
      // Keeps the overshoot, e.g. interval 1 and elapsed 1.3 leave 0.3, but only when autoReset is
      // false.
      mElapsed -= mInterval;
      if (autoReset) UpdateReset();
      return true;
    }
    return false;
  }
  public bool CountDownTime(bool autoReset = false)
  {
    // Elapsed starts at 0, so call CountDownReset before counting down.
    if (mElapsed <= 0) return false;

    if (_GameTime) mElapsed -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
    else mElapsed -= Time.deltaTime;

    if (mElapsed <= 0)
    {
      mElapsed = 0;
      if (autoReset) CountDownReset();
      return true;
    }
    return false;
  }
  public void CountDownReset() { mElapsed = mInterval; }
  public void UpdateReset() { mElapsed = 0; }
  public void AddElapsed(float seconds) { mElapsed += seconds; }
}
