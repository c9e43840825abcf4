/// <summary>
/// Locations numbered from 0, with home first and three shops last.
/// </summary>
public enum LocationKind
{
	home = 0,
	container,
	collection00,
	lab,
	battle00,
	battle01,
	battle02,
	shop00,
	shop01,
	shop02,
}
