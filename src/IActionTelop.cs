/// <summary>
/// テロップ. Something that shows a named banner (a TelopDefines.Telop name) when a turn changes.
/// </summary>
public interface IActionTelop
{
	void Play(string telopName);
}
