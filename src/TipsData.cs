using System;

/// <summary>
/// One tip for the loading dialog. type names the moment it is shown at (a typeCode name); the
/// map, part and quest ids narrow it to a quest, where an empty or non-positive id matches any.
/// </summary>
[Serializable]
public class TipsData : ISetting
{
	public enum typeCode
	{
		none,
		all,
		login,
		tutorial,
		battle_win,
		battle_lose,
		maxdownload,
	}

	public string type;
	public string text;
	public string mapId;
	public string partId;
	public string questId;

	/// <summary>
	/// type as a typeCode; a type that names no member gives none.
	/// </summary>
	public typeCode getTypeCode
	{
		get
		{
			if (string.IsNullOrEmpty(type) || !Enum.IsDefined(typeof(typeCode), type))
			{
				return typeCode.none;
			}
			return (typeCode)Enum.Parse(typeof(typeCode), type);
		}
	}
}
