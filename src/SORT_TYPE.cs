/// <summary>
/// Sort passes of the unit lists: by id, then by rarity.
/// </summary>
public enum SORT_TYPE
{
	SORT_ID = 0,
	SORT_RARE = 1,
}
