/// <summary>
/// アイテム種別, as the icon atlas lookups take it. The numbers follow the prize categories.
/// </summary>
public static class EnumItemType
{
	public const int material = 7;
}
