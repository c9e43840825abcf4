/// <summary>
/// 同期データの種別. Every battle object sends its state as "type|uniqueId|..." with the number of
/// one of these types first, and the receiver casts it back, so both ends share this numbering.
/// </summary>
public class PhotonSyncObject
{
	/// <summary>
	/// Numbered from 0; add new types only at the end so existing numbers stay.
	/// </summary>
	public enum SyncDataType
	{
		// 位置・移動
		Position,
		MoveStop,
		Step,
		VirtualPad,
		SetDownPos,
		MeleePull,
		SyncPosAndState,
		ChangeState,

		// 戦闘
		Damage,
		Death,
		Down,
		Recovery,
		RecoveryFB,
		ExecuteFullBurst,
		ExecuteEnchant,
		UseRecoveryItem,
		SetTarget,
		SetTargetUnit,

		// 武器
		Weapon,
		WeaponParameter,
		Weapon_LvUp,
		Weapon_Supply,

		// 基地・ユニット
		CreateCharacter,
		CreateUnit,
		DestroyUnit,
		ForceDestroyUnit,
		UnitCreateUnitCore,
		UnitCharPanelCopy,
		UnitForceSendHP,
		BaseCreateUnit_New,
		Deploy,
		SelectedNode,
		GeneralStatus,
		ReserveForceSyncUnit,
		ExecuteReserveForce,

		// プレイヤー
		RespawnBaseMaster,
		ReturnBaseMaster,
		Retry,
		DisConnectPlayer,
	}
}
