/// <summary>
/// Blank lines don't reset numbering: Attack1 is 0 and Stamp5 is 22.
/// </summary>
public enum KeyConfigName
{
	Attack1 = 0,
	Attack2,
	Attack3,
	Repair,
	Return,

	MoveF,
	MoveB,
	MoveR,
	MoveL,

	Burst,
	Build,

	GeneralR,
	GeneralF,
	GeneralL,

	StampView,
	StampScroll,
	StampSelect,
	StampSend,

	Stamp1,
	Stamp2,
	Stamp3,
	Stamp4,
	Stamp5,

	// Added after Stamp5, so the numbers above stay as they are.
	MapZoomOut,
	GeneralB,
	MenuOpen,
}
