

/// <summary>
/// Banner names; BattleTurnController plays them by ToString, so renaming changes the string
/// played.
/// </summary>
public abstract class TelopDefines {
	public enum Telop{
		None = 0,
		GameStart,
		GameOver,
		Player,
		Enemy,
		VSInfo,
		// waveobj
		WaveScreen,
		Nextwave,
		Boss,
		Keyenemy,
	}
}
