/*
 * Keeps the battle's player characters in a fixed-size slot array, with _SelfIndex marking the
 * locally controlled one, and drives disconnect, retry and reconnect handling for them. Initialize
 * sizes the array and, when online, registers Photon callbacks; AddPlayer and RemovePlayer then
 * fill and clear slots. Incoming sync strings are parsed and routed to the PlayerCore with the
 * matching unique ID, while disconnect events hide that player and can settle the battle. The
 * local retry runs ExecuteRetry, then InitializeForRetry, whose coroutine restores state and
 * broadcasts Retry; ConnectionPlayer restores a returning player. The DISCONNECT character flag is
 * the shared state that CheckConnectionOwnTeam counts to decide a defeat.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ObjectPlayer : SingletonByMonoBehaviour<ObjectPlayer>
{
    /// <summary>
    /// Extra character flag set on the local player by the retry coroutine when its return ends
    /// without the DEAD or DAMAGED flags.
    /// </summary>
    private const uint RETURN_ALIVE_FLAG = 16384u;

    /// <summary>
    /// Slots are indexed so that InternalCall_DisconnectPlayer can use a Photon player index
    /// directly, so slot order must follow PhotonController's player order.
    /// </summary>
    [SerializeField] private PlayerCore[] _PlayerList = null;
    /// <summary>
    /// Stays -1 until AddPlayer receives a core whose IsPlayer is true; PlayableChar returns null
    /// for any index outside the array.
    /// </summary>
    [SerializeField] private int _SelfIndex = -1;
    /// <summary>
    /// Raised by AddPlayer and lowered by RemovePlayer and by remote disconnects, so it can differ
    /// from the array length.
    /// </summary>
    private int _PlayerCount = 0;
    private Action _OnRetryCallback = null;

    private static Action crt;

    public int Count { get { return _PlayerCount; } }

    /// <summary>
    /// Every caller in this class that changes the local player reads it through here, so a null
    /// result means the player list was never set up or the local core was never added.
    /// </summary>
    public PlayerCore PlayableChar
    {
        get
        {
            if (_PlayerList == null) return null;
            if (_SelfIndex < 0 || _PlayerList.Length <= _SelfIndex) return null;
            return _PlayerList[_SelfIndex];
        }
    }
    public Action OnRetry
    {
        // Returns a no-op when nothing is assigned, so ExecuteRetry can invoke OnRetry() without a
        // null check.
        get { return _OnRetryCallback ?? (() => { }); }
        set { _OnRetryCallback = value; }
    }

    protected override void Awake() { base.Awake(); }

    /// <summary>
    /// Expects parameters[1] to be a SyncDataType name and parameters[2] an unsigned ID; index 0 is
    /// not read. Parse errors and short arrays end up in the catch and are logged.
    /// </summary>
    private void InternalCall_ReceiveData(string[] parameters)
    {
        try
        {
            var type = MyRefretion.parseEnum<PhotonSyncObject.SyncDataType>(parameters[1]);
            uint UID = 0;
            UID = uint.Parse(parameters[2]);
            // For a DisConnectPlayer message the ID is used as a Photon player ID; if no Photon
            // player is found, it falls through and is routed like any other message to a core
            // with that unique ID.
            if (type == PhotonSyncObject.SyncDataType.DisConnectPlayer)
            {
                PhotonPlayer otherPlayer = PhotonController.Instance.GetPlayer((int)UID);
                if (otherPlayer != null)
                {
                    InternalCall_DisconnectPlayer(otherPlayer);
                    return;
                }
            }

            // Every other message is handed whole to the matching core, which reads its own
            // parameters; unknown IDs are dropped.
            var core = GetPlayerCore(UID);
            if (core != null) core.ReceiveSyncData(type, parameters);
        }
        catch (Exception ex) { PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, ex); }
    }

    private void InternalCall_DisconnectPlayer(PhotonPlayer otherPlayer)
    {
        // The Photon index doubles as the slot in _PlayerList, so -1 (not found) and indexes
        // beyond the array end the handler.
        int otherPhotonIndex = PhotonController.Instance.IndexOf(otherPlayer);
        if (otherPhotonIndex == -1) { return; }
        if (otherPhotonIndex >= _PlayerList.Length) { return; }
        PlayerCore otherPlayerCore = _PlayerList[otherPhotonIndex];

        // Together with the two checks below, this makes a repeated disconnect event for the same
        // player do nothing.
        if (otherPlayerCore == null) { return; }       // 切断済み
        if (otherPlayerCore == PlayableChar) { return; }   // 自分は登録しない(バグ防止)
        if (otherPlayerCore.CheckChrFlag(CharacterCore.CHRFLAG.DISCONNECT)) { return; } // 切断処理済み

        // The flag is set before anything else so that a later event stops at the check above and
        // so the team counts below see this player as gone.
        otherPlayerCore.SetChrFlag(CharacterCore.CHRFLAG.DISCONNECT);
        otherPlayerCore.Dispose();
        otherPlayerCore.TurnMoveTime = 0;   /* リセットする必要あり */
        otherPlayerCore.gameObject.SetActive(false); /* 切断したプレイヤー(PlayerCore)を非表示にする */

        // 抜けたという情報
        _PlayerCount--;
        // The notice shows the leaving member's nickname under the "TelmerioRetryFail" message
        // key, tagged with that player's team.
        var uiInformation = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByInformation>();
        var memberData = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberData((int)otherPlayerCore.UniqueID);
        string name = memberData.nickname;
        uiInformation.ShowTeam = otherPlayerCore.OwnTeam;
        uiInformation.MessageIndex = Messages.@get(QuestMainMenu.getInstance().transform, "TelmerioRetryFail", name);
        uiInformation.SetActive(true);

        // 協力戦でない場合、敵チームが全員切断したら決着
        if (BattleProcessController.IsBattleMain || BattleSystemManager.IsPause)
        {
            // Only in non-coop battles during the main phase or pause: when every hostile player
            // carries DISCONNECT (also true if none exist), the battle is settled with the
            // DisConnection reason. With two hostiles, one flagged and one not, the flag ends
            // false and the own-team check runs instead.
            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle)
            {
                bool disconnectionHostileTeam = true;
                foreach (var player in Instance.GetHostilePlayers())
                {
                    if (player.CheckChrFlag(CharacterCore.CHRFLAG.DISCONNECT)) { continue; }
                    disconnectionHostileTeam = false;
                }
                if (disconnectionHostileTeam)
                {
                    // If the battle is already finishing, returns without settling again and also
                    // skips the own-team check.
                    if (BattleProcessController.IsBattleFinish) { return; }
                    SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.DisConnection;
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();

                    return;
                }
            }
        }

        // Runs when the hostile-team check does not settle, including coop battles and phases
        // outside battle main or pause.
        CheckConnectionOwnTeam();
    }

    private void InternalCall_LeftRoom()
    {
        // Marks the local player as gone when this client leaves the room, then lets the team
        // count decide whether the battle is lost.
        if (PlayableChar == null) { return; }
        PlayableChar.SetChrFlag(CharacterCore.CHRFLAG.DISCONNECT);
        CheckConnectionOwnTeam();
    }

    /// <summary>
    /// Counts own-team members, local player included, that lack DISCONNECT. Three teammates with
    /// two flagged gives 1 and returns false; all three flagged gives 0, which settles the battle
    /// with DisConnection and returns true unless it is already finishing.
    /// </summary>
    public bool CheckConnectionOwnTeam()
    {
        // 部隊に誰もいなくなった場合は敗戦
        var ownPlayers = GetOwnPlayers();
        int aliveCount = ownPlayers.Length;
        foreach (var player in ownPlayers)
        {
            if (player.CheckChrFlag(CharacterCore.CHRFLAG.DISCONNECT)) { aliveCount--; }
        }

        if (aliveCount <= 0)
        {
            if (BattleProcessController.IsBattleFinish) { return false; }
            SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.DisConnection;
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs on PlayableChar, started by InitializeForRetry, so it stops if that object is disabled
    /// or destroyed. Three branches: battle already ended, returned unharmed, or downed.
    /// </summary>
    private IEnumerator InternalCall_InitializeForRetry()
    {
        // チームリトライ中に戦闘が終わった
        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsEndBattleToRetry)
        {
            // リトライしないでロビーへ
            BattleSystemManager.IsPause = true;  //情報画面表示中に進行ボタンを押したとき見えてはいけない戦闘情報を見せないように
            // The dialog jumps to its battle-end step and the coroutine ends with the pause still
            // set, so no state below is restored.
            SingletonByMonoBehaviour<RetryDialog>.Instance.Initialize(RetryDialog.RetryStep.BattleEnd);
            // The disconnect is forced only while online.
            if (PhotonController.IsOnline) PhotonController.Instance.DisconnectServer();   //切断を送る前に切断されてしまう可能性があるので強制切断
            yield break;
        }
        // 撃墜されずに帰還したら、モーション停止
        else if (!PlayableChar.CheckChrFlag(CharacterCore.CHRFLAG.DEAD | CharacterCore.CHRFLAG.DAMAGED))
        {
            // Stops all motions and then waits one frame at a time until PlayMotionTag reports
            // NONE.
            var motion = PlayableChar.Motion;
            motion.StopMotionAll();
            SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByReturnMaster>().Retry();
            while (motion.PlayMotionTag != MotionTag.NONE) { yield return 0; }
            // Flags are checked again because the player can be hit while the wait above yields
            // frames.
            if (!PlayableChar.CheckChrFlag(CharacterCore.CHRFLAG.DEAD | CharacterCore.CHRFLAG.DAMAGED))
            {
                PlayableChar.SetChrFlag(RETURN_ALIVE_FLAG);
            }
        }
        // 撃墜されていたら
        else
        {
            // A downed player is sent back to base through RespawnBasemaster after the return UI
            // is reset.
            SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByReturnMaster>().Retry();
            // 拠点へ緊急退避
            PlayableChar.RespawnBasemaster(false);
        }

        // リトライ中の再接続数をカウントする
        var dicReconnect = SingletonByMonoBehaviour<BattleSystemManager>.Instance.UserReconnectCounter;
        // Both this coroutine and ConnectionPlayer raise the per-nickname reconnect count, once
        // per retry.
        dicReconnect[PlayableChar.NickName]++;

        // ブッシュから開放する
        if (PlayableChar.CheckChrFlag(ChrDefine.EnumChrFlag.IN_BUSH))
        {
            // A player still inside a bush is released before being seen again.
            SingletonByMonoBehaviour<BushManager>.Instance.ReleaseWithBush(PlayableChar);
        }

        // リペアボタンを使用不可にする
        var dataRepair = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByRepairItem>();
        // The repair item stays unusable after a retry.
        dataRepair.CanUse = false;

        //リトライ成功の送信
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.PhotonSyncData,
            "{0}|{1}".Replacement((int)PhotonSyncObject.SyncDataType.Retry, PlayableChar.UniqueID));

        // 自由視点カメラ表示
        if (PlayableChar.OwnTeam == ChrDefine.UnitTeam.Republic)
        {
            // Republic uses the republic camera order; every other team value takes the empire
            // camera order.
            CameraEntity_TargetTelegram cameraTarget = new CameraEntity_TargetTelegram();
            cameraTarget.Set(CameraEntity_Default.CameraOrder.republic_cam.ToString(), FieldInterface.getInstance().m_camera_marker, true, false);
        }
        else
        {
            CameraEntity_TargetTelegram cameraTarget = new CameraEntity_TargetTelegram();
            cameraTarget.Set(CameraEntity_Default.CameraOrder.empire_cam.ToString(), FieldInterface.getInstance().m_camera_marker, true, false);
        }

        // 状態異常を解除し、パッシブスキルを再適用する
        PlayableChar.Status.RemoveEnchantAll();
        // Enchants are removed first and passive skills applied afterwards, so the passive effects
        // are not wiped by the removal.
        if (PlayableChar.PassiveSkillEnchant != null) { PlayableChar.PassiveSkillEnchant.ExecuteEnchant(); }


        // トゲを無効化する
        var gimmicks = FindObjectsOfType<FieldGimmickController>();
        // Every FieldGimmickController in the scene releases its collider hold on the returning
        // player.
        if (gimmicks.Any())
        {
            for (int i = 0; i < gimmicks.Length; i++)
            {
                gimmicks[i].TelmerioReleaseWithColliderByReturn(PlayableChar);
            }
        }

        // 移動を止める
        PlayableChar.SendPhotonSyncData(PhotonSyncObject.SyncDataType.MoveStop);

        // ロックオンの表示
        SingletonByMonoBehaviour<BattleUIManager>.Instance.Show_Target( BattleUIController.HideOption.SHOW_TARGET_INFO );

        // Rebuilds the full-burst effect when the flag survived but the particle is missing; the
        // effect name uses the first four characters of Name, so "ABCDxyz" gives
        // "EHC_FullBurst_ABCD".
        if (PlayableChar.CheckChrFlag(ChrDefine.EnumChrFlag.FULL_BURST_MAX) && PlayableChar.FullBurstParticle == null)
        {
            PlayableChar.FullBurstParticle = ParticleManager.View(PlayableChar.gameObject, "EHC_FullBurst_{0}".Replacement(PlayableChar.Name.Remove(4)));
            if (PlayableChar.FullBurstParticle != null)
            {
                PlayableChar.FullBurstParticle.UseAnimator = true;
                PlayableChar.FullBurstParticle.INAnimeName = "IN";
                SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(PlayableChar.gameObject, "BTL_ACTIVE_SKILL_MAX");
            }
        }

        // Only the two retry branches reach this line. The battle-end branch stops earlier and keeps the pause.
        BattleSystemManager.IsPause = false; // 一時止めを戻す
    }

    /// <summary>
    /// リトライを行う際の準備
    /// </summary>
    public void ExecuteRetry()
    {
        // Without a local player there is nothing to retry; the error is logged and no state is
        // changed.
        if (PlayableChar == null)
        {
            Debug.LogError("PlayableChar Null");
            return;
        }

        // 自分が降りたので切断フラグを立てる
        PlayableChar.SetChrFlag(CharacterCore.CHRFLAG.DISCONNECT);
        // The flag is set before the count, so a team made up of only the local player counts 0
        // alive and the battle settles at once with DisConnection.
        CheckConnectionOwnTeam();

        // ブーストを無効化
        PlayableChar.Roll.InvalidEnchant();

        // 誘導弾の場合は破棄する
        if (PlayableChar.CurrentWeapon != null) { PlayableChar.CurrentWeapon.Terminate(); }

        // NPC が移動しないように
        for (int i = 0; i < _PlayerList.Count(); ++i)
        {
            // Skips empty slots, the local player (IsPlayer) and any core whose mover is not a
            // PhotonMove; only remote movers are halted.
            if (_PlayerList[i] == null) { continue; }
            if (_PlayerList[i].IsPlayer) { continue; }
            var photonMover = _PlayerList[i].Mover as PhotonMove;
            if (photonMover == null) { continue; }
            photonMover.StopMoveMotion();
        }

        // ポーズ画面を重表示している可能性があるので、「戻る」と同じ処理をする
        SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByReturnMaster>().ResetRetry();


        /* リトライ画面を表示する */
        OnRetry();
        // The OnRetry callback runs before the dialog switches to its Connecting step.
        SingletonByMonoBehaviour<RetryDialog>.Instance.Initialize(RetryDialog.RetryStep.Connecting);
    }
    public void SuccessfulRetry()
    {
        // Re-checks the own team only; it does not clear any flags itself.
        CheckConnectionOwnTeam();
    }

    /// <summary>
    /// リトライ前の確保
    /// </summary>
    public void InitializeForRetry()
    {
        // Logs and stops when there is no local player, so the coroutine is never started without
        // one.
        if (PlayableChar == null)
        {
            Debug.LogException(new Exception("Player Object is Null"));
            return;
        }
        // The flag is cleared and the player reactivated before the coroutine starts, so it runs
        // on an active object and the team count no longer treats the player as gone.
        PlayableChar.ClrChrFlag(CharacterCore.CHRFLAG.DISCONNECT);
        PlayableChar.SetActive(true);

        PlayableChar.StartCoroutine(InternalCall_InitializeForRetry());
    }
    public void ConnectionPlayer(int UniqueId )
    {
        // 戻ってきたのでリトライ開始するかチェック&ステート復元
        PlayerCore reConnectCharacterCore = null;
        // Every occupied slot's current weapon is terminated and cleared, not only the returning
        // player's; the matching slot is recorded, and the last match wins.
        for ( int i = 0 ; i < _PlayerList.Count() ; ++i)  {
            if (_PlayerList[i] == null) { continue; }
            if (_PlayerList[i].CurrentWeapon != null)
            {
                _PlayerList[i].CurrentWeapon.Terminate();
                _PlayerList[i].CurrentWeapon = null;
            }
            if (_PlayerList[i].UniqueID == UniqueId)
            {
                reConnectCharacterCore = _PlayerList[i];
            }
        }


        // Ends when no slot has the ID or the player never dropped out, so a reconnect without a
        // prior DISCONNECT restores nothing.
        if (reConnectCharacterCore == null) { return; }

        // 降りていない時は通過する
        if (!reConnectCharacterCore.CheckChrFlag(CharacterCore.CHRFLAG.DISCONNECT)) { return; }

        // ブーストを使用可能に
        reConnectCharacterCore.Roll.OnEnable(); // 稀ブーストが残ってることがあるので、毎回 OnEnable

        // 移動を止める
        if (reConnectCharacterCore.Mover is PhotonMove)
        {
            // Only a PhotonMove mover is stopped; other mover types are left as they are.
            var photonMover = reConnectCharacterCore.Mover as PhotonMove;
            photonMover.StopMoveMotion();
        }

        // モーションを止める
        reConnectCharacterCore.Motion.StopMotionAll();

        // 切断フラグを消去する
        reConnectCharacterCore.ClrChrFlag(CharacterCore.CHRFLAG.DISCONNECT);

        // リトライ条件
        if (reConnectCharacterCore.CheckChrFlag(CharacterCore.CHRFLAG.DEAD) ||    // パーツ破損させたか
            reConnectCharacterCore.CheckChrFlag(CharacterCore.CHRFLAG.DAMAGED))              // 撃墜させたか
        {
            // A player flagged DEAD or DAMAGED comes back at full hit points with both flags
            // cleared.
            reConnectCharacterCore.HitPoint = reConnectCharacterCore.MaxHitPoint;
            if (reConnectCharacterCore.HitPoint >= reConnectCharacterCore.MaxHitPoint) { reConnectCharacterCore.HitPoint = reConnectCharacterCore.MaxHitPoint; }
            reConnectCharacterCore.ClrChrFlag(CharacterCore.CHRFLAG.DEAD);
            reConnectCharacterCore.ClrChrFlag(CharacterCore.CHRFLAG.DAMAGED);
        }

        // リトライされていることを黙示
        reConnectCharacterCore.SetChrFlag(CharacterCore.CHRFLAG.ISRETRY);

        // あなたは上記リトライ条件を満たしているので、リトライが可能です
        reConnectCharacterCore.gameObject.SetActive(true);

        // リトライ中は強制的にブッシュから開放する
        if (reConnectCharacterCore.CheckChrFlag(ChrDefine.EnumChrFlag.IN_BUSH))
        {
            SingletonByMonoBehaviour<BushManager>.Instance.ReleaseWithBush(reConnectCharacterCore);
        }

        // 稀状態異常を完全解除をする(帰還中に付与されてたらNG)
        reConnectCharacterCore.Status.RemoveEnchantAll();

        // パッシブスキルを再適用する
        if (reConnectCharacterCore.PassiveSkillEnchant != null)
        {
            reConnectCharacterCore.PassiveSkillEnchant.ExecuteEnchant();
        }

        // トゲを無効化する
        var gimmicks = FindObjectsOfType<FieldGimmickController>();
        if (gimmicks.Any())
        {
            for (int i = 0; i < gimmicks.Length; i++)
            {
                gimmicks[i].TelmerioReleaseWithColliderByReturn(reConnectCharacterCore);
            }
        }

        // 残像エフェクトを生成する
        reConnectCharacterCore.CreateShadowEffect();

        // A point value at or above FB_MAX_VALUE is clamped to it. The flag is set only if it was
        // missing, and the effect is shown only for players on the local player's team.
        if (reConnectCharacterCore.FullBurstPoint >= BattleDefine.FB_MAX_VALUE)
        {
            reConnectCharacterCore.FullBurstPoint = BattleDefine.FB_MAX_VALUE;
            if (!reConnectCharacterCore.CheckChrFlag(ChrDefine.EnumChrFlag.FULL_BURST_MAX))
            {
                reConnectCharacterCore.SetChrFlag(ChrDefine.EnumChrFlag.FULL_BURST_MAX);

                if (PlayableChar.OwnTeam == reConnectCharacterCore.OwnTeam
                    && reConnectCharacterCore.FullBurstParticle == null)
                {
                    reConnectCharacterCore.FullBurstParticle = ParticleManager.View(reConnectCharacterCore.gameObject, "EHC_FullBurst_{0}".Replacement(reConnectCharacterCore.Name.Remove(4)));
                    if (reConnectCharacterCore.FullBurstParticle != null)
                    {
                        reConnectCharacterCore.FullBurstParticle.UseAnimator = true;
                        reConnectCharacterCore.FullBurstParticle.INAnimeName = "IN";
                        SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(reConnectCharacterCore.gameObject, "BTL_ACTIVE_SKILL_MAX");
                    }
                }
            }
        }

        // リトライ中の再接続数をカウントする
        var dicReconnect = SingletonByMonoBehaviour<BattleSystemManager>.Instance.UserReconnectCounter;
        // Counts this reconnect under the player's nickname, mirroring the local retry coroutine.
        dicReconnect[reConnectCharacterCore.NickName]++;

        // リトライに成功したことを通知する
        var uiInformation = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByInformation>();
        // The notice uses the returning member's nickname with the "TelmerioRetrySuccess" message
        // key.
        var memberData = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberData((int)reConnectCharacterCore.UniqueID);
        string name = memberData.nickname;
        uiInformation.ShowTeam = reConnectCharacterCore.OwnTeam;
        uiInformation.MessageIndex = Messages.@get(QuestMainMenu.getInstance().transform, "TelmerioRetrySuccess", name);
        uiInformation.SetActive(true);
    }

    /// <summary>
    /// Replaces the slot array with an empty one of playerCount slots; _PlayerCount and _SelfIndex
    /// are left as they were.
    /// </summary>
    public void Initialize(int playerCount)
    {
        _PlayerList = new PlayerCore[playerCount];

        if (PhotonController.IsOnline)
        {
            // The three Photon hooks are registered only when online, so offline battles never get
            // sync data or disconnect events here.
            PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.PlayerSync, InternalCall_ReceiveData);
            PhotonController.Instance.OnPlayerDisconnect += InternalCall_DisconnectPlayer;
            PhotonController.Instance.OnPlayerLeftRoom += InternalCall_LeftRoom;
        }
    }

    /// <summary>
    /// Linear search for the first slot with the given unique ID; returns null when none matches or
    /// the array is unset.
    /// </summary>
    public PlayerCore GetPlayerCore(uint uniqueId) {
        if( _PlayerList != null )  {
            for (int i = 0; i < _PlayerList.Length; ++i) {
                if (_PlayerList[i] == null) { continue; }
                if( _PlayerList[i].UniqueID != uniqueId ) { continue; }
                return _PlayerList[i];
            }
        }
        return null;
    }
    public PlayerCore GetPlayerCore(string uniqueId)
    {
        PlayerCore result = null;
        try
        {
            // A string that does not parse as an unsigned integer is logged and yields null
            // instead of throwing.
            result = GetPlayerCore(uint.Parse(uniqueId));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return result;
    }

    /// <summary>
    /// Returns the slot index of the first matching core, searching a copy of the array, or -1 when
    /// not found or when the array is unset.
    /// </summary>
    public int IndexOf(uint uniqueId)
    {
        if( _PlayerList != null )  {
            var players = GetPlayerList();
            for (int i = 0; i < players.Length; ++i) {
                if (players[i] == null) { continue; }
                if( players[i].UniqueID != uniqueId ) { continue; }
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Indexes at or beyond the array length throw with the index in the message; the core becomes
    /// the local player when IsPlayer is true.
    /// </summary>
    public void AddPlayer(int index, PlayerCore core)
    {
        if (_PlayerList.Length <= index)
        {
            throw new IndexOutOfRangeException("_PlayerListの範囲外のインデックス値が指定されています。 Index:{0}".Replacement(index));
        }

        _PlayerList[index] = core;
        if (core.IsPlayer) { _SelfIndex = index; }
        _PlayerCount++;
    }

    /// <summary>
    /// Clears every slot whose core shares the given unique ID, lowering the count once per cleared
    /// slot.
    /// </summary>
    public void RemovePlayer(PlayerCore core)
    {
        for (int i = 0; i < _PlayerList.Length; ++i)    {
            if (_PlayerList[i] == null) { continue; }
            if( _PlayerList[i].UniqueID != core.UniqueID ) { continue; }
            _PlayerList[i] = null;
            _PlayerCount--;
        }
    }

    /// <summary>
    /// Returns null without a local player; otherwise the non-empty slots on the local player's
    /// team, itself included.
    /// </summary>
    public PlayerCore[] GetOwnPlayers()
    {
        if (PlayableChar == null) { return null; }
        return _PlayerList.Where((player) => { return player != null && player.OwnTeam == PlayableChar.OwnTeam; }).ToArray();
    }

    /// <summary>
    /// Same filter against the local player's HostileTeam; used by the disconnect handler to see
    /// whether the whole enemy side has left.
    /// </summary>
    public PlayerCore[] GetHostilePlayers()
    {
        if (PlayableChar == null) { return null; }
        return _PlayerList.Where((player) => { return player != null && player.OwnTeam == PlayableChar.HostileTeam; }).ToArray();
    }

    public PlayerCore[] GetPlayerList() { return _PlayerList.ToArray(); }

    /// <summary>
    /// Returns null for an unset or zero-length array, but an empty array when slots exist and none
    /// is on that team.
    /// </summary>
    public PlayerCore[] GetPlayerList(ChrDefine.UnitTeam team)
    {
        if (_PlayerList == null || _PlayerList.Count() == 0) { return null; }
        return _PlayerList.Where((player) => { return player != null && player.OwnTeam == team; }).ToArray();
    }

    public bool IsTeam( ChrDefine.UnitTeam team )
    {
        if (PlayableChar == null)
        {
            Debug.LogError("PlayableChar is null");
            return false;
        }

        return (PlayableChar.OwnTeam == team) ? true : false;
    }

    /// <summary>
    /// Static helper: false for a null character, a missing singleton or a missing local player,
    /// otherwise a team comparison.
    /// </summary>
    public static bool CheckOwnTeamOfPlayable(CharacterCore chara)
    {
        if (chara == null) { return false; }
        if (!HasInstance()) { return false; }
        if (Instance.PlayableChar == null) { return false; }
        if (Instance.PlayableChar.OwnTeam == chara.OwnTeam) { return true; }
        return false;
    }

    /// <summary>
    /// プレイヤー専用
    /// </summary>
    public void ExecuteDisposeOfPlayer()
    {
        // Disposes every core but keeps them in their slots and keeps their GameObjects.
        for (int i = 0; i < _PlayerList.Length; i++)
        {
            if (_PlayerList[i] == null) { continue; }
            _PlayerList[i].Dispose();
        }
    }
    /// <summary>
    /// After this the array is null, so the lookups return null or -1 and PlayableChar returns null
    /// until Initialize runs again.
    /// </summary>
    public void Dispose()
    {
        if (_PlayerList == null) { return; }
        for (int i = 0; i < _PlayerList.Length; i++)   {
            if (_PlayerList[i] == null) { continue; }
            _PlayerList[i].Dispose();
            _PlayerList[i].gameObject.RemoveSelf();
        }
        _PlayerList = null;
    }
}
