/*
 * Draws a toggleable debug overlay with Unity's immediate-mode GUI. OnGUI draws a button on every
 * GUI pass that opens or closes a draggable window, and GUILayout.Window then calls WindowCallback
 * to draw the section toggles. Each checked section reads live state from the game's singletons
 * and Photon, so nothing is cached between passes. The PhotonStats toggle also switches Photon's
 * traffic counting on and off to match. When any control changes, the window height is reset so
 * the layout can shrink to fit.
 */
using System;
using System.Linq;

using UnityEngine;

using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// バトルデバック用
/// </summary>
public class BattleDebugWindow : MonoBehaviour
{
    /// <summary>
    /// Keeps the window's position and size between passes; OnGUI stores the rect returned by
    /// GUILayout.Window, which is how drags persist.
    /// </summary>
    [SerializeField]
    private Rect    _WindowRect = new Rect(0, 0, 100, 100);
    /// <summary>
    /// The fixed height that DrawLabel applies to every label it places.
    /// </summary>
    [SerializeField]
    private int     _LabelHeight = 20;

    /// <summary>
    /// ウィンドウID
    /// </summary>
    private int     _WindowId = 100001;
    
    /// <summary>
    /// One flag per section; each section is drawn inside the window only while its flag is true.
    /// </summary>
    private bool    _PlayerStatus;
    private bool    _PlayerDamageLog;
    private bool    _BattleStatus;
    private bool    _PhotonStatus;
    private bool    _PhotonStats;

    /// <summary>
    /// デバックウィンドウ出現時のFLG
    /// </summary>
    private bool    _OnDebugWindow = false;

    #region BattleDebugWindow:MonoBehaviour
    void OnGUI()
    {
        // Draws nothing until a BattleSystemManager exists, since the sections read from it.
        if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance()) {
            return;
        }

        bool flg = false;

        // Button returns true only for the click itself, so each click flips the window open or
        // closed exactly once.
        flg = GUILayout.Button("Debugメニュー");
        if (flg) {
            _OnDebugWindow = !_OnDebugWindow;
        }

        //デバックウィンドウが開かれていなければ、
        if (!_OnDebugWindow) {
            return;
        }

        //デバック情報画面
        _WindowRect = GUILayout.Window(_WindowId, _WindowRect, WindowCallback, "BattleDebug");
    }

    /// <summary>
    /// てきとーにラベルを配置
    /// </summary>
    void DrawLabel(string text)
    {
        // Gives labels a uniform height; sections that call GUILayout.Label directly use the
        // default height instead.
        GUILayout.Label(text, GUILayout.Height(_LabelHeight));
    }

    /// <summary>
    /// デバック情報画面（ドラッグもできる）
    /// </summary>
    /// <param name="windowId"></param>
    void WindowCallback(int windowId)
    {
        // The toggles are laid out in rows of two, two and one.
        GUILayout.BeginHorizontal();
            _PlayerStatus     = GUILayout.Toggle(_PlayerStatus, "PlayerStatus");
            _PlayerDamageLog  = GUILayout.Toggle(_PlayerDamageLog, "DamageLog");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            _BattleStatus     = GUILayout.Toggle(_BattleStatus, "BattleStatus");
            _PhotonStatus     = GUILayout.Toggle(_PhotonStatus, "PhotonStatus");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
            _PhotonStats      = GUILayout.Toggle(_PhotonStats, "PhotonStats");
        GUILayout.EndHorizontal();

        if (_PlayerStatus) {
            DrawPlayerStatus();
        }

        if (_PlayerDamageLog) {
            DrawPlayerDamageLog();
        }

        if (_BattleStatus) {
            DrawBattleStatus();
        }

        if (_PhotonStatus) {
            DrawPhotonStatus();
        }

        if (_PhotonStats) {
            // Traffic counting is enabled only while the PhotonStats section is shown and switched
            // off when it is hidden, so the counters run only while displayed.
            if (!PhotonNetwork.networkingPeer.TrafficStatsEnabled) {
                PhotonNetwork.networkingPeer.TrafficStatsEnabled    = true;
            }
            DrawPhotonStats();
        } else if (PhotonNetwork.networkingPeer.TrafficStatsEnabled) {
            PhotonNetwork.networkingPeer.TrafficStatsEnabled    = false;
        }

        //Layoutのサイズを更新
        if (GUI.changed) {
            // Any control change resets the height to 100 so the layout recomputes a fitting
            // height instead of keeping an earlier, larger one.
            _WindowRect.height = 100.0f;
        }

        //ドラッグ可能にする
        GUI.DragWindow();
    }

    /// <summary>
    /// プレイヤーのステータスを描画
    /// </summary>
    void DrawPlayerStatus()
    {
        // Skipped when there is no player singleton or no controllable character yet.
        if (!SingletonByMonoBehaviour<ObjectPlayer>.HasInstance() ||
            SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null
        ) {
            return;
        }

        DrawLabel("PlayerStatus:");
        GUILayout.BeginVertical(GUI.skin.box);
            // Every line reads the character afresh on each GUI pass, so the values are live.
            DrawLabel("HP:{0}/{1}".Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HitPoint.ToString(), SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.MaxHitPoint.ToString()));
            DrawLabel("EN:{0}/{1}".Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Energy.ToString(),   SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.MaxEnergy.ToString()));

            DrawLabel("Attack:{0}"        .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Attack.ToString()));
            DrawLabel("Defines:{0}"       .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Defense.ToString()));
            DrawLabel("Speed:{0}"         .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Speed.ToString()));
            DrawLabel("DownResistance:{0}/{1}".Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.DownResistance, SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.MaxDownResistance));

            DrawLabel("SearchRadUnit:{0}" .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.SearchRad));
            DrawLabel("SearchRadTelmerio:{0}".Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.SearchRadTelmerio));
            DrawLabel("TelmerioRate:{0}"     .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.TelmerioDamage));
            DrawLabel("SoldierDamage:{0}" .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.SoldierDamage));
            DrawLabel("BaseDamage:{0}"    .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.BaseDamage));
            DrawLabel("FB:{0}"            .Replacement(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.FullBurstPoint));
            DrawLabel("RollLv:" +        SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Roll.Level);
        GUILayout.EndVertical();
    }

    /// <summary>
    /// プレイヤーのダメージログを描画
    /// </summary>
    void DrawPlayerDamageLog()
    {
        // Skipped when the debug singleton does not exist.
        if (Singleton<BattleDebugGUI>.GetInstance() == null) {
            return;
        }

        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.Label("Last Damage Log:");
        // The log is one string with '|' separators, and each segment gets its own label; "a|b"
        // shows as two lines.
        if (Singleton<BattleDebugGUI>.GetInstance().lastDamageLog.IsNullOrEmpty()) {
            DrawLabel("Non Log");
        } else {
            string[] str = Singleton<BattleDebugGUI>.GetInstance().lastDamageLog.Split('|');
            for (int i = 0; i < str.Length; ++i)
            {
                DrawLabel(str[i]);
            }
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// バトルの状態を描画
    /// </summary>
    void DrawBattleStatus()
    {
        // Requires both the battle process and the player singletons; the matching and score lines
        // below are added only when those singletons exist.
        if (!SingletonByMonoBehaviour<BattleProcessController>.HasInstance() ||
            !SingletonByMonoBehaviour<ObjectPlayer>          .HasInstance()
        ) {
            return;
        }

        //敵味方の人数を取得
        Int32 cntEmp = 0;
        Int32 cntRep = 0;
        PlayerCore[] playerAry;

        // Counts only players whose GameObject is active in the hierarchy; a null list leaves that
        // team's count at 0.
        playerAry = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(ChrDefine.UnitTeam.Empire);
        if (playerAry != null) {
            cntEmp = playerAry.Where(p => p.gameObject.activeInHierarchy).Count();
        }
        playerAry = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(ChrDefine.UnitTeam.Republic);
        if (playerAry != null) {
            cntRep = playerAry.Where(p => p.gameObject.activeInHierarchy).Count();
        }

        GUILayout.BeginVertical();
            if (SingletonByMonoBehaviour<MatchingRoomController>.HasInstance()) {
                GUILayout.Label("MatchingTime:{0}".Replacement(SingletonByMonoBehaviour<MatchingRoomController>.Instance.MatcingElapsed));
            }
            GUILayout.Label("BattleProcess:{0}".Replacement(SingletonByMonoBehaviour<BattleProcessController>.Instance.Step));
            GUILayout.Label("MemberProcess:{0}".Replacement(SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.Progress));
            if (SingletonByMonoBehaviour<BattleScoreManager>.HasInstance()) {
                GUILayout.Label("TotalSpec:{0}".Replacement(SingletonByMonoBehaviour<BattleScoreManager>.Instance.TotalBattleStrength));
            }

            GUILayout.Label("ID:{0}".Replacement(SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId) + "|");
            // Shows the database member count followed by the active Empire and Republic counts in
            // parentheses.
            GUILayout.Label("PNum:{0}({1}:{2})".Replacement(SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.BattleMemberCount, cntEmp, cntRep) + "人|");
        GUILayout.EndVertical();
    }

    /// <summary>
    /// PhotonNetwork情報を描画
    /// </summary>
    void DrawPhotonStatus()
    {
        // Shown only while online, since every line reads connection state.
        if (!PhotonController.IsOnline) {
            return;
        }

        GUILayout.BeginVertical();
            // The {0:000} placeholders request three-digit zero padding, so 45 shows as 045.
            GUILayout.Label("RTT:[{0:000},{1:000},{2:000}]|".Replacement(PhotonController.Instance.RTT, PhotonController.Instance.RTTMax, PhotonController.Instance.RTTMin));
            GUILayout.Label("RTTNow:{0:000}|".Replacement(PhotonNetwork.GetPing()));
            GUILayout.Label("Host:" + (PhotonController.IsHost ? "True" : "False"));
            GUILayout.Label("State:{0}".Replacement(PhotonNetwork.connectionStateDetailed.ToString()) + "|");
            GUILayout.Label("RMNum:{0}".Replacement(PhotonController.MemberCount) + "人");
            // Shows BattleConfig's rule ID, or -1 when no BattleConfig exists.
            GUILayout.Label("RoomId:" + (SingletonByMonoBehaviour<BattleConfig>.HasInstance() ? SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId : -1));

            // Room details need both a matching controller and a joined room.
            if (SingletonByMonoBehaviour<MatchingRoomController>.HasInstance() && PhotonNetwork.room != null) {
                GUILayout.Label("RoomName:{0}".Replacement(PhotonNetwork.room.name));
                GUILayout.Label("TeamId:{0}".Replacement(SingletonByMonoBehaviour<MatchingRoomController>.Instance._RoomInfo.teamId));
                GUILayout.Label("DialogMessage:{0}".Replacement(SingletonByMonoBehaviour<MatchingRoomController>.Instance._MatchingDialogKeyword));
            }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// PhotonNetwork情報のトラフィック状態を描画
    /// </summary>
    void DrawPhotonStats()
    {
        GUILayout.BeginVertical();
        // Shows cumulative packet and command byte totals from the peer's traffic stats, incoming
        // then outgoing.
        if (PhotonNetwork.networkingPeer != null && PhotonNetwork.networkingPeer.TrafficStatsIncoming != null) {
            GUILayout.Label("In:Packet:{0}".Replacement(PhotonNetwork.networkingPeer.TrafficStatsIncoming.TotalPacketBytes ) +
                                  " Command:{0}".Replacement(PhotonNetwork.networkingPeer.TrafficStatsIncoming.TotalCommandBytes));
            GUILayout.Label("Out:Packet:{0}".Replacement(PhotonNetwork.networkingPeer.TrafficStatsOutgoing.TotalPacketBytes) +
                                  " Command:{0}".Replacement(PhotonNetwork.networkingPeer.TrafficStatsOutgoing.TotalCommandBytes));
        }
        GUILayout.EndVertical();
    }
    #endregion
}
