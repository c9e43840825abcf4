/// <summary>
/// Three axis-button states with fixed values: None 0, Positive 1, Negative 2.
/// </summary>
public enum AxisButtonType
{
	None = 0,
	Positive = 1,
	Negative = 2,
}
