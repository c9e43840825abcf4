/// <summary>
/// Kinds of data synchronized over Photon, numbered from 0 in order, so inserting an entry
/// renumbers those after it.
/// </summary>
public enum PhotonSyncDataType
{
    PhotonSyncData,
    MatchingRoomSync,
    BattleProcess,
    BattleConfig,
    BattleMemberData,
    MemberProgress,
    PlayerSync,
    BaseSync,
    BasePointSync,
    UnitSync,
    TurretSync,
    GameTime,
    GeneralElement,
    ChatStampSync,
    CoopMode,
    RetryBufferEnd,
    SpawnSync,
    VictoryPointSync,
}
