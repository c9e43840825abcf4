/// <summary>
/// バトルデバック情報
/// </summary>
class BattleDebugGUI : Singleton<BattleDebugGUI>
{
    /// <summary>
    /// Ping bookkeeping: a fixed interval constant, plus a per-instance timer and last ping value
    /// that both start at zero.
    /// </summary>
    public static readonly float    PING_INTERVAL_TIME  = 15.0f;

    private float                   _PingInterval       = 0.0f;

    private int                     _PingValue          = 0;

    /// <summary>
    /// 最後のダメージログ
    /// </summary>
    public string                   lastDamageLog       = null;
}
